using UnityEngine;

/// <summary>
/// Slides a RectTransform between its placed, on-screen position (globalAmount 0) and that
/// position plus offscreenOffset (globalAmount 1), following the amount with a low-pass filter.
/// </summary>
public class LowPassRectTweener : MonoBehaviour
{
	public RectTransform target;
	public Vector2 offscreenOffset = new Vector2(0f, -400f);

	/// <summary>
	/// Share of the remaining distance covered per 1/60 s.
	/// </summary>
	public float filterAlpha = 0.15f;

	public float globalAmount = 0f;

	private float _amount;
	private Vector2 _onscreenPosition;

	private RectTransform Target
	{
		get { return target != null ? target : transform as RectTransform; }
	}

	void Awake()
	{
		_onscreenPosition = Target.anchoredPosition;
		_amount = globalAmount;
		Apply();
	}

	void Update()
	{
		_amount = Mathf.Lerp(_amount, globalAmount, 1f - Mathf.Pow(1f - filterAlpha, Time.deltaTime * 60f));

		if (Mathf.Abs(_amount - globalAmount) < 0.001f) _amount = globalAmount;

		Apply();
	}

	private void Apply()
	{
		Target.anchoredPosition = _onscreenPosition + offscreenOffset * _amount;
	}
}
