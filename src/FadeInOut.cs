/*
 * Pulses this object's CanvasGroup alpha, stepping it 0.005 each frame and flipping the step's
 * direction whenever alpha is at or beyond 0 or 1.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour {

    CanvasGroup _canvasGroup;//UI上のパネル(のキャンバスグループ)

    int sign = 1;

    void Start () {
        //UI上のパネル(のキャンバスグループ)
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
    }

    void Update () {

        if(_canvasGroup.alpha >= 1f || _canvasGroup.alpha <= 0f){
            sign = sign * -1;
        }

        _canvasGroup.alpha = _canvasGroup.alpha - 0.005f * sign;
    }
}
