/*
 * Spins three circles about the world Z axis at slightly different rates, with the second one
 * turning the other way, and pulses one shared alpha onto all three sprites every frame.
 */
using UnityEngine;

public class MinifigSpinner : MonoBehaviour {

	public Transform circle1;
	public Transform circle2;
	public Transform circle3;

	private SpriteRenderer circle1Sprite;
	private SpriteRenderer circle2Sprite;
	private SpriteRenderer circle3Sprite;

	private float rotateSpeed = 16.0f;

	/// <summary>
	/// Caches the three SpriteRenderers once, so Update can recolour them each frame without
	/// looking them up again.
	/// </summary>
	void Start () {
		circle1Sprite = circle1.GetComponent<SpriteRenderer> ();
		circle2Sprite = circle2.GetComponent<SpriteRenderer> ();
		circle3Sprite = circle3.GetComponent<SpriteRenderer> ();
	}

	void Update () {
		circle1.Rotate (Vector3.forward * Time.deltaTime * 1.1f * rotateSpeed, Space.World);
		circle2.Rotate (Vector3.forward * Time.deltaTime * -rotateSpeed, Space.World);
		circle3.Rotate (Vector3.forward * Time.deltaTime * 1.2f * rotateSpeed, Space.World);

		// PingPong returns 0 to 0.5 here, so alpha swings from 0.5 to 1.0 over one second and back
		// over the next.
		var color = new Color (1,1,1,0.5f + Mathf.PingPong (Time.time * 0.5f, 0.5f));
		circle1Sprite.color = color;
		circle2Sprite.color = color;
		circle3Sprite.color = color;

	}
}
