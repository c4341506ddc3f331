/*
 * Each frame, pins this object's position, scale and rotation to fixed values, each one in world
 * space, in local space, or left alone.
 */
using UnityEngine;

public class ResetTransform : MonoBehaviour
{

	public enum ResetMode
	{
		Off,
		Global,
		Local
	}

	public ResetMode resetPosition = ResetMode.Off;
	public ResetMode resetScale = ResetMode.Off;
	public ResetMode resetRotation = ResetMode.Off;


	public Vector3 position = Vector3.zero;
	private Vector3 scale = Vector3.one;
	private Quaternion rotation = Quaternion.identity;

	void Update()
	{
		if (resetPosition == ResetMode.Global)
		{
			transform.position = position;
		}
		else if (resetPosition == ResetMode.Local)
		{
			transform.localPosition = position;
		}

		if (resetScale == ResetMode.Global)
		{
			// Cancels the parent's scale: under an unrotated parent scaled by 2 this gives 0.5 on
			// each axis, so the object's world size stays at one.
			var scaleI = transform.parent != null ? transform.parent.InverseTransformVector(Vector3.one) : Vector3.one;
			scaleI.Scale(scale);
			transform.localScale = scaleI;
		}
		else if (resetScale == ResetMode.Local)
		{
			transform.localScale = scale;
		}

		if (resetRotation == ResetMode.Global)
		{
			transform.rotation = rotation;
		}
		else if (resetRotation == ResetMode.Local)
		{
			transform.localRotation = rotation;
		}
	}
}
