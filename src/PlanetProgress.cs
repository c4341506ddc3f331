/*
 * Shows the share of completed missions at a location as the width of a fill bar. Start empties
 * the fill, caches the full width and sets the localized label. Each UpdateProgress call tweens
 * from the last shown value to the new one, and disabling the object cancels a running tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetProgress : MonoBehaviour {
    public float secondsFadingIn, secondsFadingOut;
    public RectTransform _fill;
    public Text completedLabel;
    float max;
    /// <summary>
    /// Remembered so the next tween starts from where the bar currently is.
    /// </summary>
    float currentProgress = 0;

    void Start() {
        _fill.sizeDelta = new Vector2(0, _fill.sizeDelta.y);

        max = this.GetComponent<RectTransform>().sizeDelta.x;
        completedLabel.text = LocalizationManager.Instance.Translate("PLANETS/CHALLANGESCOMPLETE").ToUpper();
    }

    void OnDisable() {
        LeanTween.cancel(this.gameObject);
    }

    void OnEnable() {}

    public void UpdateProgress(Location location) {

        //Change progress UI
        int completed;
        int notCompleted;
        // Only the two out counts are used; the returned bool is ignored.
        bool dummy = MissionsManager.Instance.missionsCompletedAtLocation(location, out completed, out notCompleted);
        // completed + notCompleted counts all the missions at the location. For example, 2
        // completed and 4 open give 2 / 6 ≈ 0.33.
        float progress = (float)completed / (float)(completed + notCompleted);

        LeanTween.cancel(this.gameObject);
        LeanTween.value(this.gameObject, currentProgress, progress, 0.3f).setEase(LeanTweenType.easeOutSine).setOnUpdate((float lerpProgress) => {
            currentProgress = lerpProgress;
            // Fill width is fraction times full width; 0.33 of a 300-wide bar gives 99.
            _fill.sizeDelta = new Vector2(lerpProgress * max, _fill.sizeDelta.y);
        });
    }
}
