using UnityEngine;

/// <summary>
/// Rotate loop for the background elements.
/// </summary>
public class RotateLoop : MonoBehaviour {
	/// <summary>
	/// Speed of the rotation on x,y and z axis.
	/// </summary>
	public Vector3 rotateVelocity = Vector3.zero;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The rotation is a fixed step per frame scaled by timeScale, not by deltaTime, so the
		// speed depends on frame rate and stops while the game is paused.
		transform.localRotation *= Quaternion.Euler (rotateVelocity * Time.timeScale);
	}
}
