/*
 * Turns pinch gestures into a clamped zoom value that drives the viewport fit's distance offset
 * and, when active, a text label. Each pinch delta is divided by the canvas scale factor and
 * subtracted from the value. The value is held within [-312.5, 250] and reset to 0 whenever the
 * core selection's Zoomed emits true.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class BuilderPinchZoom : MonoBehaviour
{
	public ReactiveTouch touchHandler;
	public Canvas canvas;
	public RedistanceToFitViewport viewportFit;
	public CoreSelectionTransition coreSelection;
	public Text tempLabel;

	public IReadOnlyReactiveProperty<float> Pinch {
		get {
			return _pinch ?? (_pinch = touchHandler.Pinch
				.Select(x => canvas == null ? x : x / canvas.scaleFactor)
				.Track().ToReadOnlyReactiveProperty().AddTo(this));
		}
	}
	private IReadOnlyReactiveProperty<float> _pinch;
	FloatReactiveProperty pinchValue = AutoDisposeOnSceneChange.AutoDispose(new FloatReactiveProperty());

	public IReadOnlyReactiveProperty<bool> MultiTouching {
		get {
			// Stays true for one frame after multi-touch ends, since the current state is ORed
			// with the state delayed by one frame.
			return _multiTouching ?? (_multiTouching = touchHandler.MultiTouching
				.CombineLatest(touchHandler.MultiTouching.DelayFrame(1), (mt, mtprev) => mt || mtprev)
				.Track().ToReadOnlyReactiveProperty().AddTo(this));
		}
	}
	private IReadOnlyReactiveProperty<bool> _multiTouching;

	float maxPinchValue = 250f;
	float minPinchValue = -312.5f;
	float maxDistance = 15f;
	float minDistance = -5.5f;
	float pinchDistanceExponent = 1.5f;

	void Start ()
	{
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		// Subtraction means a positive pinch delta lowers the value, and clamping stops it at
		// either end of the range.
		Pinch.Track().Subscribe(x => pinchValue.Value = Mathf.Clamp(pinchValue.Value - x, minPinchValue, maxPinchValue)).AddTo(this);
		
		pinchValue
			.Where(x => viewportFit != null)
			.Track().Subscribe(x => viewportFit.distanceOffset = PinchValueToDistance(x)).AddTo(this);

		pinchValue
			.Where(x => tempLabel != null && tempLabel.gameObject.activeInHierarchy)
			.Select(x => x.ToString())
			.Track().Subscribe(x => tempLabel.text = x).AddTo(this);

		if (coreSelection != null) {
			coreSelection.Zoomed
				.Where(x => x)
				.Track().Subscribe(x => pinchValue.Value = 0).AddTo(this);
		}
	}

	/// <summary>
	/// A power curve is applied on each side of zero, so 0 maps to distance 0. For example, x = 125
	/// gives 0.5^1.5 ≈ 0.354, and 0.354 × 15 ≈ 5.3, while x = -312.5 gives -5.5.
	/// </summary>
	float PinchValueToDistance(float x)
	{
		if (minPinchValue <= 0 && maxPinchValue >= 0) {
			if (x <= 0) return Mathf.Lerp(minDistance, 0, Mathf.Pow(Mathf.InverseLerp(minPinchValue, 0, x), pinchDistanceExponent));
			return Mathf.Lerp(0, maxDistance, Mathf.Pow(Mathf.InverseLerp(0, maxPinchValue, x), pinchDistanceExponent));
		} else {
			// When the range does not span zero, one curve covers the whole range.
			return Mathf.Lerp(minDistance, maxDistance, Mathf.Pow(Mathf.InverseLerp(minPinchValue, maxPinchValue, x), pinchDistanceExponent));
		}
	}
}
