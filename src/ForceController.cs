using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UniRx.Triggers;
#if !UNITY_IOS
using ArabicSupport;
#endif
using UnityEngine.UI;
using UniRx.Diagnostics;

public class ForceController : MonoBehaviour {
	public const float FORCE_SNAP_THRESHOLD = 0.875f;
	public const float DESTRUCTION_CORE_PICKER_DELAY_MILLIS = 1000;
	public const float FORCE_IN_RADIUS = 0.075f;
	public const float FORCE_IN_DELAY = 0.15f;
	public const float FORCE_IN_DURATION_ADD = 2;
	public const float FORCE_IN_DURATION_REMOVE = 2;
	public const float FORCE_OUT_DURATION = 0.75f;
	public const int VIBRATION_RATE_MILLIS = 400;
	private const int VIBRATION_SAMPLE_MAX = 10;
	private const int VIBRATION_RATE_OVERLAP = 20;
	private const float VIBRATION_POWER_IN_MIN = 0.5f;
	private const float VIBRATION_POWER_IN_MAX = 0.95f;
	private const float VIBRATION_POWER_OUT_MIN = 0.2f;
	private const float VIBRATION_POWER_OUT_MAX = 0.5f;

	public Camera m_camera;
	protected Camera Camera {
		get { return m_camera != null ? m_camera : GetComponent<Camera> () != null ? GetComponent<Camera> () : Camera.main; }
	}
	public bool vibrate = true;
	public TouchGlobeRotation touchRotation;
	public ConnectorSelection connectorSelection;
	public ModelPhysics physics;
	public CoreSelectionTransition coreSelectionTransition;
	public PaintingModeController paintingController;
	public MissionsBuilderUIReplica missionsReplicaUI;
	public IReadOnlyReactiveProperty<ConnectorContainer> Target { get; private set; }
	public BoolReactiveProperty AllowForceOnBackground = new BoolReactiveProperty (true).AutoDispose ();
	public BoolReactiveProperty AllowForceDuringMultiTouch = new BoolReactiveProperty (false).AutoDispose ();
	private IReadOnlyReactiveProperty<bool> _targetAllowed;
	public IReadOnlyReactiveProperty<bool> TargetAllowed {
		get { return _targetAllowed ?? (_targetAllowed = LeakTrackingRx.Track (Observable.CombineLatest (AllowTarget, Observable.CombineLatest (Observable.CombineLatest (touchRotation.MultiTouching, AllowForceDuringMultiTouch, (mt, allow) => !mt || allow), paintingController.PaintMode.Select (x => !x), (mtAllowed, paintAllowed) => mtAllowed && paintAllowed), (internalAllowed, externalAllowed) => internalAllowed && externalAllowed)).ToReadOnlyReactiveProperty ().AddTo (this)); }
	}
	private BoolReactiveProperty AllowTarget = new BoolReactiveProperty (false).AutoDispose ();
	[HideInInspector]
	public readonly BoolReactiveProperty ForceFollowsFinger = new BoolReactiveProperty (true).AutoDispose ();
	public BoolReactiveProperty FakeForceActive = new BoolReactiveProperty ().AutoDispose ();
	public Vector2ReactiveProperty FakeForcePosition = new Vector2ReactiveProperty ().AutoDispose ();
	private IReadOnlyReactiveProperty<bool> _displayForceActive;
	public IReadOnlyReactiveProperty<bool> DisplayForceActive {
		get { return _displayForceActive ?? (_displayForceActive = LeakTrackingRx.Track (Observable.CombineLatest (Observable.Concat (Observable.Return (false), RealForceActive), FakeForceActive, (x, y) => x || y)).ToReadOnlyReactiveProperty ().AddTo (this)); }
	}
	private IReadOnlyReactiveProperty<bool> _realForceActive;
	public IReadOnlyReactiveProperty<bool> RealForceActive {
		get {
			return _realForceActive ?? (_realForceActive = LeakTrackingRx.Track (Target.Select (x => x != null).DistinctUntilChanged ()).ToReadOnlyReactiveProperty ().AddTo (this));
		}
	}
	private IReadOnlyReactiveProperty<float> _displayPower;
	public IReadOnlyReactiveProperty<float> DisplayPower {
		get { return _displayPower ?? (_displayPower = LeakTrackingRx.Track (Observable.CombineLatest (power, fakePower, (x, y) => Mathf.Max (x, y))).ToReadOnlyReactiveProperty ().AddTo (this)); }
	}
	private IReadOnlyReactiveProperty<bool> _forceDisplayHidden;
	// determine whether display force is showing or hidden due to being fully powered now
	public IReadOnlyReactiveProperty<bool> ForceDisplayHidden {
		get {
			return _forceDisplayHidden ?? (_forceDisplayHidden = LeakTrackingRx.Track (Observable.Merge (
				// force is down => display now but might hide later
				Observable.Return (false),
				// force is fully powered => start hiding
				DisplayPower.Select (x => x == 1).DistinctUntilChanged ().Where (x => x).Select (x => true),
				// force starts next power up while hidden => show immediately for UX responsiveness
				DisplayForceActive.DistinctUntilChanged ().Where (x => x).Select (x => false)
			)).ToReadOnlyReactiveProperty ().AddTo (this));
		}
	}
	public FloatReactiveProperty power = new FloatReactiveProperty (0).AutoDispose ();
	public FloatReactiveProperty fakePower = new FloatReactiveProperty (0).AutoDispose ();
	public BoolReactiveProperty GlowUseFakePower = new BoolReactiveProperty (false).AutoDispose ();
	IReadOnlyReactiveProperty<float> _glowPower;
	public IReadOnlyReactiveProperty<float> GlowPower { get { return _glowPower ?? (_glowPower = LeakTrackingRx.Track (Observable.CombineLatest (Observable.CombineLatest (Observable.Concat (Observable.Return (0f), power), Observable.Concat (Observable.Return (0f), fakePower), (x, y) => Tuple.Create (x, y)), GlowUseFakePower, (tuple, useFake) => useFake ? tuple.Item2 : tuple.Item1)).ToReadOnlyReactiveProperty ().AddTo (this)); } }
	public FloatReactiveProperty zoomMax = new FloatReactiveProperty (1).AutoDispose ();
	ReadOnlyReactiveProperty<Vector2> _pivotReadOnly;
	private Vector2ReactiveProperty _pivot = new Vector2ReactiveProperty (0.5f * Vector2.one).AutoDispose ();
	public ReadOnlyReactiveProperty<Vector2> zoomPivot { get { return _pivotReadOnly ?? (_pivotReadOnly = LeakTrackingRx.Track (_pivot).ToReadOnlyReactiveProperty ().AddTo (this)); } }
	public CameraZoom cameraZoom;
	public RawImage vignette;
	private Material _vignetteMaterial;
	private Int32? _vignetteShaderPowerId;
	[Range (0, 1)]
	public float shakeIntensity2d = 0.5f;
	public Transform shakeDistance3dTarget;
	public float shakeDistance3d = 13;
	public Transform progressBarTransform;
	public RawImage progressBarImage;
	public Texture2D progressBarTextureDefault;
	public Texture2D progressBarTextureDestroy;
	public Image progressBarBackgroundImage;
	public Sprite progressBarBackgroundDefault;
	public Sprite progressBarBackgroundDestroy;
	private Material _progressBarMaterial;
	private float _progressBarOutlineTargetAlpha;
	private Material _progressBarOutlineMaterial;
	private Color _mainColor;
	public Color destructionColor;
	public Button deleteButton;
	IReadOnlyReactiveProperty<bool> _forceDestroy;
	public IReadOnlyReactiveProperty<bool> ForceDestroy {
		get {
			return _forceDestroy ?? (_forceDestroy = Observable.Merge (
				Observable.Return (true), // emit initial state to re-emit last value
				DisplayPower.Select (x => x == 0).DistinctUntilChanged () // force is down
			).CombineLatest (
				FakeForceActive.CombineLatest ( // fake force is active from the outside
					// force is destructive when a core is connected (in construction mode)
					Observable.Merge (connectorSelection ? connectorSelection.modelRoot.SelectedContainer.Select (x => x != null && x.Attached.Value) : Observable.Empty<Boolean> (), Observable.Return (true)),
					(fake, attached) => fake || attached
				),
				(allowed, destroy) => Tuple.Create (allowed, destroy)
			).Where (x => x.Item1).Select (x => x.Item2).ToReadOnlyReactiveProperty (false));
		}
	}
	IReadOnlyReactiveProperty<Color> _forceColor;
	public IReadOnlyReactiveProperty<Color> ForceColor {
		get {
			return _forceColor ?? (_forceColor = ForceDestroy.CombineLatest (Observable.Return (false).Concat (missionsReplicaUI ? missionsReplicaUI.replicaPreviewShowing : Observable.Empty<Boolean> ()), (destroy, preview) => destroy && !preview).Select (x => x ? destructionColor : _mainColor).ToReadOnlyReactiveProperty (destructionColor));
		}
	}
	private static IObservable<float> GetPowerWithFalloff (IObservable<float> observable, Func<float> getCurrentValue) {
		return Observable.Merge (
			observable.Buffer (2, 1).Select(x => Tuple.Create (x.Last() < x.First(), x.First())).DistinctUntilChanged(x => x.Item1).Select(tuple => tuple.Item1 ? Observable.Concat(Observable.Return(0f), Observable.Return(1f)).Interpolate (FORCE_OUT_DURATION, t => 1 - Mathf.Pow(1 - t, 2)).Select (t => Mathf.SmoothStep (tuple.Item2, getCurrentValue (), t)) : observable).Switch().DistinctUntilChanged(),
			Observable.Return(0f)
		);
	}
	IReadOnlyReactiveProperty<float> _displayPowerWithFalloff;
	public IReadOnlyReactiveProperty<float> DisplayPowerWithFalloff {
		get {
			return _displayPowerWithFalloff ?? (_displayPowerWithFalloff = LeakTrackingRx.Track (GetPowerWithFalloff (DisplayPower, () => DisplayPower.Value)).ToReadOnlyReactiveProperty ());
		}
	}
	IReadOnlyReactiveProperty<float> _zoom;
	public IReadOnlyReactiveProperty<float> Zoom {
		get {
			return _zoom ?? (_zoom = LeakTrackingRx.Track (DisplayPowerWithFalloff.CombineLatest (zoomMax, (p, z) => Mathf.SmoothStep (1, z, p))).ToReadOnlyReactiveProperty ().AddTo (this));
		}
	}
	IReadOnlyReactiveProperty<Transform> _selectedDetachedConnector;
	// selected detached connector or null
	public IReadOnlyReactiveProperty<Transform> SelectedDetachedConnector {
		get {
			return _selectedDetachedConnector ?? (_selectedDetachedConnector = LeakTrackingRx.Track ((physics != null ? Observable.Merge (
				physics.rootSegment.SelectedConnector.Where (x => !ModelSegment.IsAttached (x)), // first or after attach/detach/pick
				physics.rootSegment.OnContainerAttached.Where (x => physics.rootSegment.SelectedConnector.Value == x.transform).Select (x => (Transform) null), // even if connector was selected, we want null
				physics.rootSegment.OnContainerDetached.Where (x => physics.rootSegment.SelectedConnector.Value == x.transform).Select (x => x.transform) // connector gets deselected on detach
			) : Observable.Return ((Transform) null)).Select (x => x != null && !ModelSegment.IsAttached (x) && ModelSegment.GetConnectorType (x) != ModelSegmentType.NULL ? x : null).ThrottleFrame (1)).ToReadOnlyReactiveProperty ().AddTo (this));
		}
	}
	IReadOnlyReactiveProperty<Boolean> _deleteButtonPressed;
	public IReadOnlyReactiveProperty<Boolean> DeleteButtonPressed {
		get {
			return _deleteButtonPressed ?? (_deleteButtonPressed = LeakTrackingRx.Track (deleteButton ? Observable.Merge (
				deleteButton.OnPointerDownAsObservable ().Select (x => true),
				deleteButton.OnPointerUpAsObservable ().Select (x => false)
			) : Observable.Return (false)).ToReadOnlyReactiveProperty ().AddTo (this));
		}
	}
	public Vector2 DeleteButtonPosition {
		get { return deleteButton ? (Vector2)deleteButton.transform.TransformPoint ((deleteButton.transform.transform as RectTransform).rect.center) : Vector2.zero; }
	}
	private Boolean? _vibrationEnabled;
	private Boolean VibrationEnabled { get { return ConfigManager.instance != null && (_vibrationEnabled ?? (_vibrationEnabled = ConfigManager.instance.isVibrationOn ()) ?? false); } }
	private ProgressShaderController _progressShaderController;
	public ProgressShaderController ProgressShaderController {
		get {
			if (_progressShaderController == null && progressBarImage != null)
				_progressShaderController = ProgressShaderController.Prepare (progressBarImage.gameObject);
			return _progressShaderController;
		}
	}
	public float Progress {
		get { var x = ProgressShaderController; return x != null ? x.Progress.Value : 0.0f; }
		set { var x = ProgressShaderController; if (x != null) x.Progress.Value = value; }
	}

	void Start () {
		_mainColor = vignette.material.color;
		vignette.gameObject.SetActive (true);
		progressBarTransform.gameObject.SetActive (true);
		StartReactive ();
	}

	protected void StartReactive () {
		// set allowance flags based on rotating the globe
		if (connectorSelection != null && touchRotation != null) {
			LeakTrackingRx.Track (power.Select (x => x >= 1).DistinctUntilChanged ().Where (x => x)).Subscribe (x => {
				ForcePointsManager.Instance.addForcePoints(10);
			}).AddTo (this);
			LeakTrackingRx.Track (touchRotation.LastDown.CombineLatest (touchRotation.LastPosition, (down, pos) => down != null && Vector2.Distance (down.Item2, pos) > Camera.pixelHeight * FORCE_IN_RADIUS && Mathf.Abs (power.Value) < 0.001f).Select (x => x && !ForceFollowsFinger.Value).DistinctUntilChanged ().Where (x => x)).Subscribe (x => {
				AllowTarget.Value = false;
			}).AddTo (this);
			LeakTrackingRx.Track (Observable.CombineLatest (touchRotation.AnyUp, touchRotation.AnyDown)).Subscribe (x => {
				AllowTarget.Value = true;
			}).AddTo (this);
			Target = LeakTrackingRx.Track (TargetAllowed.CombineLatest (Observable.Merge (
				DeleteButtonPressed.Select (x => x ? connectorSelection.modelRoot.Root.ParentContainer.Value : null),
				touchRotation.LastDown.CombineLatest (touchRotation.LastUp, (down, up) => {
					if (down != null && (up == null || up.Item1 <= down.Item1)) { // started dragging
						bool hit;
						ConnectorContainer target;
						if (connectorSelection.blueprintPicker.m_list.transform != null && connectorSelection.blueprintPicker.m_list.transform.gameObject != null && RectTransformUtility.RectangleContainsScreenPoint (connectorSelection.blueprintPicker.m_list.transform as RectTransform, Input.mousePosition)) {
							target = null;
						} else {
							var bestTarget = connectorSelection.GetConnectorAtPoint (down.Item2, out hit, connectorSelection.modelRoot.SelectedConnector.Value != null ? false: (Boolean?)null); // try base first so hole connectors don't take precedence
							var newSelectionTarget = connectorSelection.GetConnectorAtPoint (down.Item2, out hit, true); // consider connectors not currently selected
							if (bestTarget == null || newSelectionTarget == connectorSelection.modelRoot.SelectedConnector.Value) { // if nothing is attached to base take what is at point or selecting new core
								bestTarget = newSelectionTarget;
							}
							target = ModelSegment.GetContainer (bestTarget);
						}
						if (target != null && connectorSelection.modelRoot.SelectedContainer.Value != null && target.transform.GetAncestors ().AsSafeEnumerable ().Contains (connectorSelection.modelRoot.SelectedContainer.Value.transform)) { // selection is ancestor (hierarchically above) of target, change target to selection
							target = connectorSelection.modelRoot.SelectedContainer.Value;
						}
						if (target == null && SelectedDetachedConnector.Value != null && AllowForceOnBackground.Value) { // no target selected and manually detached (inactive vacuum) connector is available
							target = ModelSegment.GetContainer(SelectedDetachedConnector.Value);
						}
						return target;
					}
					return (ConnectorContainer)null;
				}),
				connectorSelection.modelRoot.OnConnectorSelected.Select(x => ModelSegment.GetContainer(x.Item2)).Where(x => connectorSelection.immediateSelection && x != null && x.Filled.Value && x.Attached.Value), // if such setting is given, connectors towards the root get selected immediately (for demo objects)
				connectorSelection.modelRoot.OnConnectorDeselected.Select(x => (ConnectorContainer)null)
			).Select (x => x != null && x.Selected.Value && x.Filled.Value ? x : null), // only selected and filled connectors are targets
				(allowed, target) => allowed ? target : null) // target changes also react to changes in TargetAllowed
			).ToReadOnlyReactiveProperty ().AddTo (this);
			// allow global rotation unless currently trying to drag
			LeakTrackingRx.Track (Observable.CombineLatest (Observable.EveryUpdate ().Select (x => !RealForceActive.Value), connectorSelection.blueprintPicker.m_list.Dragging, (l, r) => l && !r)).Subscribe (x => touchRotation.AllowRotation.Value = x).AddTo (this);
		} else {
			Target = LeakTrackingRx.Track (Observable.Return ((ConnectorContainer)null)).ToReadOnlyReactiveProperty ().AddTo (this);
		}
		// calculate position at intended force point as user is gliding toward the component, also set target position when attaching power down
		IObservable<Vector2?> posObs;
		if (touchRotation) {
			posObs = Observable.Merge (
				touchRotation.LastDown.Select (x => x != null ? (Vector2?)x.Item2 : null),
				touchRotation.LastPosition.Where (x => ForceFollowsFinger.Value || power.Value > 0.001f).Select (x => (Vector2?)x) // touch follows power unless it is already power down again
			);
		} else {
			posObs = Observable.Return ((Vector2?)null);
		}
		LeakTrackingRx.Track (Observable.Merge (
			Observable.Return (Vector2.zero), // initial state
			DisplayForceActive.CombineLatest (posObs, (active, pos) => pos.HasValue && active ? pos : (Vector2?)null).Where (x => x.HasValue && x.HasValue && touchRotation != null && !touchRotation.MultiTouching.Value).Select (x => x.Value), // when forced, set to touch
			DeleteButtonPressed.Where (x => x).Select (x => DeleteButtonPosition)
		)
		.CombineLatest (Observable.Merge (Observable.Return (false), Target.Where (x => x != null).Select (x => DeleteButtonPressed.Value)), (pos, del) => !del ? pos : DeleteButtonPosition) // hold position at the delete button when it establishes the target
		.CombineLatest (Observable.Merge (fakePower.Select (x => x > 0).CombineLatest (FakeForcePosition, (active, pos) => active ? (Vector2?)pos : null), Observable.Return ((Vector2?)null)), (def, fake) => fake ?? def) // fake position overrules the others
		.DistinctUntilChanged()
		.Where (x => progressBarTransform != null)).Subscribe (x => progressBarTransform.transform.position = x).AddTo (this);
		// stop following the finger once force is deactivated
		LeakTrackingRx.Track (DisplayForceActive.Select(x => !x).Where(x => x)).Subscribe(x => ForceFollowsFinger.Value = false).AddTo(this);
		LeakTrackingRx.Track (RealForceActive.Select (x => Tuple.Create (x, ForceDisplayHidden.Value)).Select (tuple => new {
			to = tuple.Item1 ? 1f : 0f,
			from = tuple.Item1 && tuple.Item2 ? 0.001f : power.Value,
			startTime = Time.time + (tuple.Item1 ? FORCE_IN_DELAY : 0f),
			duration = power.Value >= 1f ? 0.01f : tuple.Item1 ? (connectorSelection.modelRoot.SelectedContainer.Value != null && connectorSelection.modelRoot.SelectedContainer.Value.Attached.Value) ? FORCE_IN_DURATION_REMOVE : FORCE_IN_DURATION_ADD : FORCE_OUT_DURATION
		}).Select (x => Observable.Concat (Observable.EveryUpdate ().Select (y => { var v = Mathf.Clamp01 (Mathf.InverseLerp (x.startTime, x.startTime + x.duration * Mathf.Abs (x.from - x.to), Time.time)); return Tuple.Create (v, Mathf.SmoothStep (x.from, x.to, v)); }).TakeWhile (z => z.Item1 < 1).Select (z => z.Item2), Observable.Return (x.to) /* final OnUpdate won't finish Enumerator, needs an additional tick */)).Switch ()).Subscribe (x => {
			power.Value = x;
		}).AddTo (this);
		LeakTrackingRx.Track (Observable.CombineLatest (Observable.EveryUpdate (), FakeForceActive.Select (x => new { to = x ? 1f : 0f, from = fakePower.Value, startTime = Time.time + (x ? FORCE_IN_DELAY : 0f), duration = x ? FORCE_IN_DURATION_ADD : FORCE_OUT_DURATION }), (update, interpolation) => interpolation).Select (x => {
			var value = Mathf.Clamp01 (Mathf.InverseLerp (x.startTime, x.startTime + x.duration * Mathf.Abs (x.from - x.to), Time.time));
			return Mathf.SmoothStep (x.from, x.to, value);
		})).Subscribe (x => {
			fakePower.Value = x;
		}).AddTo (this);
		// toggle attachment of the target once fully powered
		LeakTrackingRx.Track (power.Select (x => x == 1).DistinctUntilChanged ().Where (x => x).Select (x => Target.Value).Where (x => x != null)).Subscribe (x => {
			x.Attached.Value = !x.Attached.Value;
			if (physics != null)
				physics.PlayBrickSound (x.transform.position, 1f, 1f);
			// if selected connector has gotten attached disable selection to see animation of subsequent model elements/core hiding
			if (connectorSelection != null)
				connectorSelection.DeselectAll ();
			// in case rotation is active, cancel it to do one at a time
			if (touchRotation.AnyActive.Value)
				touchRotation.SkipCurrentClick.Value = true;
			// blueprint picker should appear delayed after last core detached only (deleted via button but not replaced immediately by a selected and re-inserted one)
			if (!x.Attached.Value && x == connectorSelection.modelRoot.Root.ParentContainer.Value) {
				LeakTrackingRx.Track (Observable.Return (Unit.Default).Delay (TimeSpan.FromMilliseconds (DESTRUCTION_CORE_PICKER_DELAY_MILLIS))).Subscribe (y => {
					// show blueprint picker
					coreSelectionTransition.Pick ();
				}).AddTo (this);
			}
		}).AddTo (this);
		// display progress bar while powered unless hidden
		LeakTrackingRx.Track (DisplayPower.Select(x => x > 0).DistinctUntilChanged ().CombineLatest(ForceDisplayHidden, (powered, hidden) => {
			if (progressBarImage != null) {
				progressBarImage.enabled = powered && !hidden;
				progressBarBackgroundImage.enabled = powered && !hidden;
			}
			return Unit.Default;
		})).Subscribe().AddTo(this);
		// display force strength
		LeakTrackingRx.Track (DisplayPower.Do (x => ApplyProgress (x))).Subscribe ().AddTo (this);
		// apply vignette
		LeakTrackingRx.Track (DisplayPowerWithFalloff.CombineLatest (ForceColor.CombineLatest (DisplayPowerWithFalloff.Select (x => x == 0).DistinctUntilChanged (), (l, r) => Tuple.Create (l, r)).Where (x => x.Item2 || x.Item1 == destructionColor).Select (x => x.Item1), (x, color) => { ApplyVignette (x, color); return x; }).Select (x => x > 0).DistinctUntilChanged ().Where (x => vignette != null).Do (x => vignette.enabled = x)).Subscribe ().AddTo (this);
		// start snap animation when power passes the snap threshold during touch
		LeakTrackingRx.Track (power.Select (x => x >= FORCE_SNAP_THRESHOLD).DistinctUntilChanged ().Where (x => x && touchRotation.AnyActive.Value)).Subscribe (x => touchRotation.fakeTouch.Value = true).AddTo (this);
		// cancel current snap animation when done or deselected
		if (connectorSelection != null && touchRotation != null) {
			LeakTrackingRx.Track (power.Select (x => x >= 1 || x <= 0).CombineLatest (connectorSelection.modelRoot.SelectedContainer.Select (x => x == null), (done, deselected) => done || deselected).DistinctUntilChanged ()).Subscribe (x => touchRotation.fakeTouch.Value = false).AddTo (this);
		}
		// vibrate with strength following the power, averaged per vibration interval
		LeakTrackingRx.Track (DisplayPower.Where (x => x > 0 && vibrate).Select (x => Mathf.SmoothStep (VIBRATION_POWER_OUT_MIN, VIBRATION_POWER_OUT_MAX, Mathf.InverseLerp (VIBRATION_POWER_IN_MIN, VIBRATION_POWER_IN_MAX, x))).Buffer (TimeSpan.FromMilliseconds (VIBRATION_RATE_MILLIS)).Select (x => x.Count > 0 ? x.AsSafeEnumerable().Take(VIBRATION_SAMPLE_MAX).Aggregate(0f, (acc, it) => acc += it) / Mathf.Min(x.Count, VIBRATION_SAMPLE_MAX) : 0).Buffer (2, 1).Where (x => VibrationEnabled)).Subscribe (x => {
			float from = x.FirstOrDefault (), to = x.LastOrDefault ();
			if (to > 0) {
				Vibration.Cancel (); // forget last command before issuing the next one
				Vibration.Vibrate (to, VIBRATION_RATE_MILLIS + VIBRATION_RATE_OVERLAP);
			} else if (from > 0) {
				// power went down, stop vibrating
				Vibration.Cancel ();
			}
		}).AddTo (this);
		// control camera zoom
		if (cameraZoom != null) {
			LeakTrackingRx.Track (Zoom).Subscribe (x => cameraZoom.Zoom.Value = x).AddTo (this);
		}
		// sound: start/stop building sound
		LeakTrackingRx.Track (DisplayPowerWithFalloff.Select (x => x > 0).DistinctUntilChanged ().Where (x => !ForceDestroy.Value)).Subscribe (x => {
			if (x) {
				// build sound
				SoundManager.instance.playRandomSound(SoundEvent.FORCE_BUILD_START);
				SoundManager.instance.stopSound(SoundEvent.FORCE_BUILD_STOP);
				SoundManager.instance.playSound(SoundEvent.BUILDER_SWEEP_BRICKS);
			} else {
				if (DisplayPower.Value > 0 && DisplayPower.Value < 1) {
					SoundManager.instance.playSound(SoundEvent.FORCE_BUILD_STOP);
				}
				if (DisplayPower.Value < 1) {
					SoundManager.instance.stopSound(SoundEvent.FORCE_BUILD_START);
				}
				// game specific construction site run sound
				SoundManager.instance.stopSound(SoundEvent.BUILDER_SWEEP_BRICKS);
			}
		}).AddTo (this);
		// sound: start/stop destroy
		LeakTrackingRx.Track (DisplayForceActive.CombineLatest (DisplayPower, (l, r) => l && r > 0).DistinctUntilChanged ().Where (x => ForceDestroy.Value)).Subscribe (x => {
			if (x) {
				SoundManager.instance.playSound(SoundEvent.FORCE_DESTROY_START);
				SoundManager.instance.stopSound(SoundEvent.FORCE_DESTROY_STOP);
			} else if (DisplayPower.Value > 0 && DisplayPower.Value < VIBRATION_POWER_IN_MAX) {
				SoundManager.instance.stopSound(SoundEvent.FORCE_DESTROY_START);
				SoundManager.instance.playSound(SoundEvent.FORCE_DESTROY_STOP);
			}
		}).AddTo (this);
		LeakTrackingRx.Track (DeleteButtonPressed.DistinctUntilChanged().Where (x => !x)).Subscribe (x => SoundManager.instance.stopSound(SoundEvent.FORCE_DESTROY_START)).AddTo(this);

		// reset the picker's selected prefab when the preview closes
		if (missionsReplicaUI != null) {
			LeakTrackingRx.Track (missionsReplicaUI.replicaPreviewShowing.DistinctUntilChanged().Where (showing => !showing)).Subscribe (showing => connectorSelection.blueprintPicker.ResetSelectedPrefab = true).AddTo(this);
		}
	}

	void OnPreCull () {
		if (cameraZoom != null) {
			cameraZoom.Pivot.Value = Vector2.one * 0.5f + (Vector2)CameraShake.GetShakeVector (25, 0.95f, 3, 0.5f * DisplayPower.Value * shakeIntensity2d);
		}
	}

	private void ApplyVignette (float power, Color forceColor) {
		// clone material cause these are direct material references also used in the meta scene
		var sourceMaterial = vignette != null ? vignette.material : null;
		if (sourceMaterial != null) {
			if (_vignetteMaterial == null) {
				sourceMaterial = _vignetteMaterial = new Material (sourceMaterial);
				vignette.material = _vignetteMaterial;
			}

			if (!_vignetteShaderPowerId.HasValue)
				_vignetteShaderPowerId = Shader.PropertyToID ("_Power");
			_vignetteMaterial.SetFloat (_vignetteShaderPowerId.Value, power * forceColor.a);
			_vignetteMaterial.color = forceColor;
		}
	}

	private void ApplyProgress (float power) {
		if (progressBarImage != null) {
			Progress = power;
			if (progressBarImage.material != null || _progressBarMaterial != null) {
				if (_progressBarMaterial == null)
					_progressBarMaterial = ProgressShaderController.material;
			}
			if (progressBarBackgroundImage.material != null || _progressBarOutlineMaterial != null) {
				if (_progressBarOutlineMaterial == null) {
					_progressBarOutlineMaterial = new Material (progressBarBackgroundImage.material);
					progressBarBackgroundImage.material = _progressBarOutlineMaterial;
					_progressBarOutlineTargetAlpha = _progressBarMaterial.color.a;
				}
				// apply outline always since there are differences between destruction
				float intensity = Mathf.SmoothStep (0, 1, Mathf.Sqrt (power * 92));
				_progressBarOutlineMaterial.color = new Color(_progressBarOutlineMaterial.color.r, _progressBarOutlineMaterial.color.g, _progressBarOutlineMaterial.color.b, _progressBarOutlineTargetAlpha * intensity);
				// apply different textures between destruction
				var progressTexture = ForceDestroy.Value ? progressBarTextureDestroy : progressBarTextureDefault;
				if (progressBarImage.texture != progressTexture)
					progressBarImage.texture = progressTexture;
				var backgroundSprite = ForceDestroy.Value ? progressBarBackgroundDestroy : progressBarBackgroundDefault;
				if (progressBarBackgroundImage.sprite != backgroundSprite)
					progressBarBackgroundImage.sprite = backgroundSprite;
			}
		}
	}
}
