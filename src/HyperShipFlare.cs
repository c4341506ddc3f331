/*
 * Makes a flare pulse: a sine wave moves its target scale between 36 and 44, each instance starts
 * at a random phase, and a per-frame lerp smooths the result starting from 0.
 */
using UnityEngine;

public class HyperShipFlare : MonoBehaviour {

	ProFlare flare;
	float update;
	float targetScale;
	float currentScale;

	void Start () {
	    flare = GetComponent<ProFlare>();
	    update = Random.Range(0f, Mathf.PI);
	}

	void Update ()
	{
	    update += Time.deltaTime * 2;
	    targetScale = Mathf.Sin(update) * 4 + 40;
	    currentScale = Mathf.Lerp(currentScale, targetScale, 0.05f);
	    flare.GlobalScale = currentScale;
	}
}
