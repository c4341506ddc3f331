using UnityEngine;

/// <summary>
/// Moves the camera along its view direction so that the model's bounds fill the view, plus
/// distanceOffset (the pinch zoom), easing towards the new distance.
/// </summary>
public class RedistanceToFitViewport : MonoBehaviour
{
	public Camera m_camera;
	public Transform target;
	public float margin = 1.1f;
	public float minimumRadius = 1f;
	public float filterAlpha = 0.1f;

	public float distanceOffset = 0f;

	private float _distance = -1f;

	void LateUpdate()
	{
		var cam = m_camera != null ? m_camera : GetComponent<Camera>();

		if (cam == null || target == null) return;

		var renderers = target.GetComponentsInChildren<Renderer>();
		var bounds = new Bounds(target.position, Vector3.zero);

		foreach (var r in renderers)
		{
			bounds.Encapsulate(r.bounds);
		}

		float radius = Mathf.Max(minimumRadius, bounds.extents.magnitude) * margin;
		float fit = radius / Mathf.Sin(0.5f * cam.fieldOfView * Mathf.Deg2Rad) + distanceOffset;

		_distance = _distance < 0f ? fit : Mathf.Lerp(_distance, fit, 1f - Mathf.Pow(1f - filterAlpha, Time.deltaTime * 60f));

		cam.transform.position = bounds.center - cam.transform.forward * _distance;
	}
}
