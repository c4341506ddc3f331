using UnityEngine;

/// <summary>
/// Keeps this transform on the camera ray through a viewport point, anchorDistance in front of
/// the camera, so the object stays at the same place on screen whatever the screen's shape.
/// </summary>
public class ViewportRelativePositioning : MonoBehaviour
{
	public Camera m_camera;
	public Vector2 viewportAnchor = new Vector2(0.5f, 0.5f);
	public float anchorDistance = 10f;

	void LateUpdate()
	{
		var cam = m_camera != null ? m_camera : Camera.main;

		if (cam == null) return;

		transform.position = cam.ViewportPointToRay(viewportAnchor).GetPoint(anchorDistance);
	}
}
