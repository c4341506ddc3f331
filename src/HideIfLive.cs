using UnityEngine;

public class HideIfLive : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Runs in Awake, so the object is hidden before its first frame.
		gameObject.SetActive (false);
	}
}
