/*
 * Spins three UI circles at different speeds and directions while rotating, and pulses their alpha
 * every frame whether or not they spin. Stopping hands control back to the Animator with its
 * outro.
 */
using UnityEngine;

public class DroidSpinner : MonoBehaviour {

	public Transform circle1;
	public Transform circle2;
	public Transform circle3;
	public Animator animator;

	float rotateSpeed = 16;
	bool _isRotating;

    UnityEngine.UI.Image circle1Image;
    UnityEngine.UI.Image circle2Image;
    UnityEngine.UI.Image circle3Image;

    void Start() {
        circle1Image = circle1.GetComponent<UnityEngine.UI.Image>();
        circle2Image = circle2.GetComponent<UnityEngine.UI.Image>();
        circle3Image = circle3.GetComponent<UnityEngine.UI.Image>();
    }

	void Update () {
		if( _isRotating ) {
			// Multipliers 1.1, -1.0 and 1.2 at speed 16 give about 17.6, -16 and 19.2 degrees per
			// second about the local z axis.
			circle1.Rotate( Vector3.forward * Time.deltaTime * rotateSpeed * 1.1f, Space.Self );
			circle2.Rotate( Vector3.forward * Time.deltaTime * rotateSpeed * -1.0f, Space.Self );
			circle3.Rotate( Vector3.forward * Time.deltaTime * rotateSpeed * 1.2f, Space.Self );
		}

        // Alpha swings between 0.5 and 1.0, rising for one second and falling for the next.
        Color newColor = new Color(1, 1, 1, 0.5f + Mathf.PingPong(Time.time * 0.5f, 0.5f));
        circle1Image.color = newColor;
        circle2Image.color = newColor;
        circle3Image.color = newColor;

    }

	internal void startRotating() {
		_isRotating = true;
		animator.enabled = false;
	}

	public void stopRotating() {
		_isRotating = false;
		animator.enabled = true;
		animator.SetBool( "outro", true );
		animator.SetBool( "intro", false );
	}
}
