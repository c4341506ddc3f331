/*
 * Drives a material's "_Blend" float in one of three ways. With flicker, Update sets it to a
 * random 0 or 1 every frame. With pulsateIndex at 0 or above, LeanTween fades it from 1 to 0 over
 * one second after pulsateIndex seconds, then repeats with a 2-second delay. Otherwise it
 * ping-pongs between 0 and 1 over duration.
 */
using UnityEngine;
using System;

public class TextureFadeScript : MonoBehaviour {

	private Renderer _renderer;
	public bool flicker;
	public int pulsateIndex = -1;
	public float duration = 2.0f;

	void Start () {
		_renderer = GetComponent<Renderer> ();

		if (pulsateIndex >= 0) {
			LeanTween.value(gameObject, x => {
				_renderer.material.SetFloat ("_Blend", x);
			}, 1.0f, 0.0f, 1.0f).setDelay(pulsateIndex).setOnComplete(startPulsateAnimation);
		}
	}

	private void startPulsateAnimation() {
		LeanTween.value(gameObject, x => {
			_renderer.material.SetFloat ("_Blend", x);
		}, 1.0f, 0.0f, 1.0f).setDelay(2.0f).setOnComplete(startPulsateAnimation);
	}

	void Update () {
		if (flicker) {
			// The integer Range(0, 2) excludes its upper bound, so the value is either 0 or 1.
			_renderer.material.SetFloat ("_Blend", UnityEngine.Random.Range (0, 2));
		} else {
			if (pulsateIndex < 0) {
				float t = Mathf.PingPong (Time.time, duration) / duration;
				_renderer.material.SetFloat ("_Blend", t);
			}
		}
	}
}
