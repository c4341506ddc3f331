using UniRx;
using UnityEngine;

/// <summary>
/// Zooms a camera by narrowing its field of view (Zoom 2 halves it) and turns it slightly so
/// that the viewport point Pivot comes to the centre; Pivot (0.5, 0.5) is straight ahead.
/// </summary>
public class CameraZoom : MonoBehaviour
{
	public Camera m_camera;

	public readonly ReactiveProperty<float> Zoom = new ReactiveProperty<float>(1f);
	public readonly ReactiveProperty<Vector2> Pivot = new ReactiveProperty<Vector2>(new Vector2(0.5f, 0.5f));

	private float _baseFieldOfView;
	private Quaternion _baseRotation;

	void Start()
	{
		if (m_camera == null) m_camera = GetComponent<Camera>();

		_baseFieldOfView = m_camera.fieldOfView;
		_baseRotation = m_camera.transform.localRotation;

		Zoom.CombineLatest(Pivot, (zoom, pivot) => new { zoom, pivot }).Subscribe(x =>
		{
			float fov = _baseFieldOfView / Mathf.Max(0.01f, x.zoom);

			m_camera.fieldOfView = fov;
			m_camera.transform.localRotation = _baseRotation * Quaternion.Euler(-(x.pivot.y - 0.5f) * fov, (x.pivot.x - 0.5f) * fov * m_camera.aspect, 0f);
		}).AddTo(this);
	}
}
