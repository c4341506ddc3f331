/*
 * Drives one swatch in the color picker list: it shows its BrickColor, reports whether the list
 * has centered or selected it, and animates its background edges around the selected swatch. The
 * cached reactive properties are built on first read from the picker's target item and current
 * item, so m_colorPicker must be assigned before then. Clicking the swatch snaps the list to it
 * and pushes its color to the picker. The padding animation only runs while the picker's PickColor
 * is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Extensions;

public class PaintingColorPickerItem : MonoBehaviour
{
	const float SELECTED_PADDING_DELAY = 0.25f;
	const float SELECTED_PADDING_TWEEN_DURATION = 0.25f;
	const float PADDING_WHEN_SELECTED = 48.0f;

	public PaintingColorPicker m_colorPicker;

	public RectTransform m_background;
	public Image m_colorImage;
	public Button m_button;
	public Image m_activeGlowImage;

	public readonly ReactiveProperty<BrickColor> Color = new ReactiveProperty<BrickColor>();

	IReadOnlyReactiveProperty<bool> _centered;
	public IReadOnlyReactiveProperty<bool> Centered
	{
		get {
			return _centered ?? (_centered = m_colorPicker.m_colorList.TargetItemTransform
				.Select(x => x == transform)
				.Track()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	IReadOnlyReactiveProperty<int> _selectionOffset;
	public IReadOnlyReactiveProperty<int> SelectionOffset
	{
		get {
			// The offset is the current item's sibling index minus this item's index. For example,
			// a current item at 5 and this item at 3 give 2. A null current item gives -1, so
			// Selected stays false.
			return _selectionOffset ?? (_selectionOffset = m_colorPicker.CurrentColorListItem.DistinctUntilChanged()
				.Select(x => x == null ? -1 : x.transform.GetSiblingIndex() - transform.GetSiblingIndex())
				.Track()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	IReadOnlyReactiveProperty<bool> _selected;
	public IReadOnlyReactiveProperty<bool> Selected
	{
		get {
			return _selected ?? (_selected = SelectionOffset
				.Select(x => x == 0)
				.Track()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}
	
	void Start()
	{
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		Color
			.Track()
			.Subscribe(x => {
				m_colorImage.color = x.ToColor();
			})
			.AddTo(this);

		m_button.OnPointerClickAsObservable()
			.Track()
			.Subscribe(x => {
				m_colorPicker.m_colorList.Snap(transform as RectTransform, false);
				m_colorPicker.SetColor(Color.Value.ToColor());
			})
			.AddTo(this);

		// Switch drops the inner stream whenever PickColor changes, so turning it false stops
		// updates. Publish and RefCount share one delayed subscription between the two edge
		// pipelines below.
		var selectionOffsetMulticast = m_colorPicker.PickColor
			.Select(x => x ? SelectionOffset.Delay(TimeSpan.FromSeconds(SELECTED_PADDING_DELAY)) : Observable.Empty<int>())
			.Switch()
			.Publish()
			.RefCount();

		// The top edge targets +1 when this swatch is selected or sits before the current one, and
		// -1 when it sits after. The value is eased over 0.25 s, rounded to hundredths to skip
		// tiny steps, then scaled to ±48.
		selectionOffsetMulticast
			.Select(x => x == 0 ? 1.0f : Mathf.Sign(x))
			.DistinctUntilChanged()
			.Interpolate(SELECTED_PADDING_TWEEN_DURATION, x => Mathf.SmoothStep(0.0f, 1.0f, x))
			.DistinctUntilChanged(x => Mathf.Round(x * 100.0f))
			.Select(x => x * PADDING_WHEN_SELECTED)
			.DistinctUntilChanged()
			.Track()
			.Subscribe(padding => {
				m_background.offsetMax = new Vector2(m_background.offsetMax.x, padding);
			})
			.AddTo(this);

		// The bottom edge targets -1 when selected. A selected swatch therefore grows 48 units
		// both up and down. Any other swatch gets equal top and bottom offsets, which shift it
		// whole: offset 2 gives +48/+48 and moves it up.
		selectionOffsetMulticast
			.Select(x => x == 0 ? -1.0f : Mathf.Sign(x))
			.DistinctUntilChanged()
			.Interpolate(SELECTED_PADDING_TWEEN_DURATION, x => Mathf.SmoothStep(0.0f, 1.0f, x))
			.DistinctUntilChanged(x => Mathf.Round(x * 100.0f))
			.Select(x => x * PADDING_WHEN_SELECTED)
			.DistinctUntilChanged()
			.Track()
			.Subscribe(padding => {
				m_background.offsetMin = new Vector2(m_background.offsetMin.x, padding);
			})
			.AddTo(this);

		Selected
			.Track()
			.Subscribe(selected => {
				// The glow is shown only when SelectionOffset is 0.
				m_activeGlowImage.gameObject.SetActive(selected);
			})
			.AddTo(this);
	}
}
