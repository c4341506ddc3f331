/*
 * Coordinates entering and leaving painting mode. Painting mirrors the picker's
 * PickColor/PickScheme flags and swaps the paint and building buttons. A tap on the background
 * steps back from color picking to scheme picking, or leaves painting. Picker visibility follows
 * its tween: it shows at once and hides only after a delay. Loading this model prepares the
 * picker's schemes, and each new scheme is applied to the model with a 0.75 s color transition and
 * sounds. Opening the blueprint picker turns both pick flags off.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Extensions.ColorPicker;

public class PaintingModeController : MonoBehaviour
{
	const float COLOR_TRANSITION_DURATION = 0.75f;
	const float PICKER_HIDE_DELAY = 0.5f;

	public ModelSegment m_modelRoot;
	public Button m_backgroundPressButton;
	public PaintingColorPicker m_colorPicker;
	public BlueprintPicker m_blueprintPicker;
	public GameObject m_paintButton;
	public GameObject m_buildingButton;

	public readonly BoolReactiveProperty Painting = new BoolReactiveProperty();

	IReadOnlyReactiveProperty<bool> _paintMode;
	public IReadOnlyReactiveProperty<bool> PaintMode
	{
		get {
			return _paintMode ?? (_paintMode = m_colorPicker.PickScheme
				.CombineLatest(m_colorPicker.PickColor, (scheme, color) => scheme || color)
				.Track()
				.ToReadOnlyReactiveProperty()
				.AddTo(this));
		}
	}

	IReadOnlyReactiveProperty<bool> _shouldBeActive;
	public IReadOnlyReactiveProperty<bool> ShouldBeActive
	{
		get {
			// Crossing 0.01 upward shows the picker immediately. A drop below 0.01 only counts
			// once it has stayed unchanged for 0.5 s, as enforced by Throttle. In a replica
			// mission the result is always false.
			return _shouldBeActive ?? (_shouldBeActive = Observable.Merge(
					m_colorPicker.PickerTween.Select(x => x >= 0.01f).DistinctUntilChanged().Where(x => x),
					m_colorPicker.PickerTween.Select(x => x >= 0.01f).DistinctUntilChanged().Throttle(TimeSpan.FromSeconds(PICKER_HIDE_DELAY)).Where(x => !x))
				.Select(x => x && !GameStateManager.instance.IsReplicaMission)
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
		m_colorPicker.PickColor
			.CombineLatest(m_colorPicker.PickScheme, (color, scheme) => color || scheme)
			.DistinctUntilChanged()
			.Track()
			.Subscribe(x => { Painting.Value = x; })
			.AddTo(this);

		Painting
			.Track()
			.Subscribe(value => {
				// Turning painting on while color picking is off, or scheme picking is already on,
				// forces scheme picking. If only PickColor is on, nothing changes here.
				if (value && (!m_colorPicker.PickColor.Value || m_colorPicker.PickScheme.Value))
				{
					m_colorPicker.PickScheme.Value = true;
					m_buildingButton.SetActive(true);
					m_paintButton.SetActive(false);
				}
				else if (!value)
				{
					// The chained assignment clears both flags, which in turn keeps Painting false
					// through the CombineLatest above.
					m_colorPicker.PickColor.Value = m_colorPicker.PickScheme.Value = false;
					m_buildingButton.SetActive(false);
					m_paintButton.SetActive(true);
				}
			})
			.AddTo(this);

		Observable.Merge(
				m_backgroundPressButton.OnPointerDownAsObservable().Select(x => Tuple.Create(true, x.position)),
				m_backgroundPressButton.OnPointerUpAsObservable().Select(x => Tuple.Create(false, x.position)))
			.Buffer(2, 1)
			.Where(x => x[0].Item1 && Vector2.Distance(x[0].Item2, x[1].Item2) < 20.0f)
			.Where(x => Painting.Value)
			.Track()
			.Subscribe(x => {
				// A tap while picking a single color returns to scheme picking. Otherwise it ends
				// painting.
				if (m_colorPicker.PickColor.Value)
					m_colorPicker.PickScheme.Value = true;
				else
					Painting.Value = false;
			})
			.AddTo(this);

		PaintMode
			.Where(x => x)
			.DelayFrame(15, FrameCountType.EndOfFrame)
			.Track()
			.Subscribe(x => {
				m_colorPicker.m_schemeList.Snap(m_colorPicker.CurrentSchemeIndex.Value, true);
			})
			.AddTo(this);

		ShouldBeActive
			.Track()
			.Subscribe(x => {
				m_colorPicker.gameObject.SetActive(x);
			})
			.AddTo(this);

		m_modelRoot.OnModelLoaded
			.Where(x => x.Item1 == m_modelRoot)
			.Where(x => !GameStateManager.instance.IsReplicaMission)
			.DelayFrame(5, FrameCountType.EndOfFrame)
			.Select(x => Tuple.Create(m_modelRoot.ActivePalette, m_modelRoot.DefaultPalette))
			.Where(x => x != null && x.Item1 != null && x.Item2 != null)
			.Do(x => m_colorPicker.gameObject.SetActive(true))
			.Do(x => m_colorPicker.PrepareSchemes(x.Item1, x.Item2))
			.DelayFrame(5, FrameCountType.EndOfFrame)
			.Do(x => m_colorPicker.gameObject.SetActive(ShouldBeActive.Value))
			.Track()
			.Subscribe()
			.AddTo(this);

		m_colorPicker.OnCurrentSchemeColorsChanged
			.Do(x => Debug.Log("New scheme: " + string.Join(", ", x.Select(y => y.ToString()).ToList().ToArray())))
			.Track()
			.Subscribe(x => {
				m_modelRoot.ActiveColorScheme.UpdatePalette(x, true, COLOR_TRANSITION_DURATION);
				SoundManager.instance.playSound(SoundEvent.BUILDER_CHANGE_COLOR);
				SoundManager.instance.playSound(SoundEvent.BUILDER_PAINT_SHIP);
			})
			.AddTo(this);

		Painting
			.Where(x => !x && Time.timeSinceLevelLoad > 0.0f)
			.Track()
			.Subscribe(x => {
				SoundManager.instance.playSound(SoundEvent.BUILDER_SHOW_CONNECTORS);
				SoundManager.instance.playSound(SoundEvent.PAINTMODE_HIDE_SCHEMES);
			})
			.AddTo(this);

		m_blueprintPicker.Visible
			.Where(x => x)
			.Track()
			.Subscribe(x => {
				m_colorPicker.PickScheme.Value = m_colorPicker.PickColor.Value = false;
			})
			.AddTo(this);
	}

	public void TogglePaintingMode()
	{
		// PaintMode is read after the toggle, when the Painting subscription may already have set
		// PickScheme. The show sound and analytics therefore fire only when painting ends up on.
		Painting.Value = !Painting.Value;

		if (PaintMode.Value) { 
			SoundManager.instance.playSound(SoundEvent.PAINTMODE_SHOW_SCHEMES);
			AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_BUILDER_COLOR_MENU, null, true, true);
		}
	}
}
