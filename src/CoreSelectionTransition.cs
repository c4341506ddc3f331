/*
 * Drives a Unity scene between a builder view (zoom 1) and a core-picker view (zoom ZoomMax) with
 * UniRx reactive properties. Zoomed is the input: TargetZoom turns it into 1 or ZoomMax, Zoom
 * eases toward that each FixedUpdate, and BuilderActive and PickerActive report when Zoom has
 * settled at either end. StartReactive subscribes handlers that move and turn the ship between its
 * resting pose and the selected core, and that switch object lists, canvases, tweeners, cameras
 * and sounds. Accept loads the listed core into modelRoot, Pick strips the current model and zooms
 * out, and Back saves, replaces or deletes the ship depending on the previous scene.
 */
using UnityEngine;
using System;
using UniRx;
using System.Linq;

/// <summary>
/// Subclasses may hook AwakeReactive and StartReactive; Start calls StartReactive before its own
/// camera subscription.
/// </summary>
public class CoreSelectionTransition : MonoBehaviour
{
	public BuilderTutorial builderTutorial;
	public const bool CAMERA_ZOOM_ENABLED = false;
	/// <summary>
	/// Quiet period after Pick before Zoomed turns true; each further Pick restarts it through
	/// Throttle.
	/// </summary>
	public const float DESTROY_ZOOM_DELAY = 0.75f;
	/// <summary>
	/// Distance from 1 or ZoomMax at which Zoom counts as arrived; also the margin in the zoom
	/// mappings.
	/// </summary>
	private const float ZOOM_TARGET_THRESHOLD = 0.0125f;
	/// <summary>
	/// _zoomAlpha drifts toward MIN near the target and MAX away from it, by ZOOM_ALPHA_ALPHA per
	/// tick, so the easing speed ramps instead of jumping.
	/// </summary>
	public const float ZOOM_ALPHA_MIN = 0.025f;
	public const float ZOOM_ALPHA_MAX = 0.042275f;
	public const float ZOOM_ALPHA_ALPHA = 0.04225f;

	public ModelSegment modelRoot;
	public TouchGlobeRotation rotation;
	public ForceController force;
	public ModelPhysics physics;
	public Canvas pickerCanvas;
	public Transform shipTransform;
	public Transform shipTransformTarget;
	public Vector3 shipOffsetMid;
	public Transform shadowCaster;
	public Vector3 shadowCasterOffset;
	public UICoreList coreList;
	public CanvasGroup[] m_transparentCanvasGroups = new CanvasGroup[] { };
	public Camera m_backgroundCamera;
	public Camera m_transparentCoreCamera;
	/// <summary>
	/// The WhilePicking lists follow BuilderActive and the WhileNotPicking lists follow
	/// PickerActive; null entries are skipped.
	/// </summary>
	public GameObject[] inactiveWhilePicking = new GameObject[] { };
	public MonoBehaviour[] disabledWhilePicking = new MonoBehaviour[] { };
	public GameObject[] activeWhilePicking = new GameObject[] { };
	public MonoBehaviour[] enabledWhilePicking = new MonoBehaviour[] { };
	public GameObject[] inactiveWhileNotPicking = new GameObject[] { };
	public MonoBehaviour[] disabledWhileNotPicking = new MonoBehaviour[] { };
	public GameObject[] activeWhileNotPicking = new GameObject[] { };
	public MonoBehaviour[] enabledWhileNotPicking = new MonoBehaviour[] { };
	/// <summary>
	/// Each tweener's globalAmount is set to 1 in the builder and 0 in the picker.
	/// </summary>
	public LowPassRectTweener[] offscreenTween = new LowPassRectTweener[] { };
	public ViewportRelativePositioning viewportRelativePositioning;
	/// <summary>
	/// A change here re-runs the ship placement in StartReactive.
	/// </summary>
	public Vector2ReactiveProperty zoomPivot = new Vector2ReactiveProperty(Vector2.one * 0.5f).AutoDispose();
	public FloatReactiveProperty ZoomMax = new FloatReactiveProperty(2f).AutoDispose();

	public readonly BoolReactiveProperty Zoomed = new BoolReactiveProperty(false).AutoDispose();

	private readonly Subject<Unit> _delayedZoom = new Subject<Unit>();

	/// <summary>
	/// Smoothed 1-based zoom, written inside the Zoom selector and seeded from TargetZoom in
	/// StartReactive.
	/// </summary>
	private float _zoomValue = 1f;
	private float _zoomAlpha = 0f;

	public CameraZoom cameraZoom;

	private IReadOnlyReactiveProperty<float> _targetZoom;
	public IReadOnlyReactiveProperty<float> TargetZoom { get {
		if (_targetZoom == null) {
			// Lazy: with the default ZoomMax of 2, Zoomed false gives 1 and true gives 2.
			_targetZoom = Observable.CombineLatest(Zoomed, ZoomMax, (zoom, max) => {
				return zoom ? max : 1f;
			}).Track().ToReadOnlyReactiveProperty().AddTo(this);
		}
		return _targetZoom;
	} }
	private IReadOnlyReactiveProperty<float> _zoom;
	public IReadOnlyReactiveProperty<float> Zoom { get {
		if (_zoom == null) {
			// Emits on each FixedUpdate tick or target change. From rest at 1 toward 2, _zoomAlpha
			// goes 0 to 0.04225*0.042275 ≈ 0.0018, so _zoomValue becomes about 1.0018; within the
			// threshold the mapped output clamps to exactly 1 or ZoomMax, and arrival snaps
			// _zoomValue onto the target.
			_zoom = Observable.CombineLatest(Observable.EveryFixedUpdate().Select(x => _zoomValue), TargetZoom, (zoom, target) => {
				var isNearTarget = Mathf.Abs(_zoomValue-target) <= ZOOM_TARGET_THRESHOLD;
				var threshold = isNearTarget ? ZOOM_ALPHA_MIN : ZOOM_ALPHA_MAX;
				_zoomAlpha = Mathf.Lerp(_zoomAlpha, threshold, ZOOM_ALPHA_ALPHA);
				// Zoom runs from 1 (builder) to ZoomMax (picker). _zoomValue stores the smoothed
				// 1-based value, and 1 is subtracted only for the mapping: the offset is rescaled
				// from [threshold, ZoomMax-1-threshold] onto [1, ZoomMax]. With ZoomMax 2
				// and an offset of 0.5, InverseLerp(0.0125, 0.9875, 0.5) = 0.5, so Zoom is 1.5.
				return Mathf.Lerp(1f, ZoomMax.Value, Mathf.InverseLerp(ZOOM_TARGET_THRESHOLD, ZoomMax.Value-1f-ZOOM_TARGET_THRESHOLD, (_zoomValue = Mathf.Lerp(zoom, target, isNearTarget ? 1f : _zoomAlpha)) - 1f));
			}).Track().DistinctUntilChanged().ToReadOnlyReactiveProperty().AddTo(this);
		}
		return _zoom;
	} }

	private IReadOnlyReactiveProperty<bool> _builderActive;
	public IReadOnlyReactiveProperty<bool> BuilderActive { get {
		if (_builderActive == null) {
			// True only while Zoom is within 0.0125 of 1; both this and PickerActive are false
			// mid-transition.
			_builderActive = Zoom.Select(x => Mathf.Abs(x-1f) <= ZOOM_TARGET_THRESHOLD).Track().DistinctUntilChanged().ToReadOnlyReactiveProperty().AddTo(this);
		}
		return _builderActive;
	} }
	private IReadOnlyReactiveProperty<bool> _pickerActive;
	public IReadOnlyReactiveProperty<bool> PickerActive
	{
		get
		{
			if (_pickerActive == null)
			{
				_pickerActive = Observable.CombineLatest(Zoom, ZoomMax, (z, zm) => Mathf.Abs(z - zm) <= ZOOM_TARGET_THRESHOLD).Track().DistinctUntilChanged().ToReadOnlyReactiveProperty().AddTo(this);
			}
			return _pickerActive;
		}
	}

	private IReadOnlyReactiveProperty<Vector3> _selectedCorePosition;
	public IReadOnlyReactiveProperty<Vector3> SelectedCorePosition { get {
		if (_selectedCorePosition == null) {
			// Reads the current core's first child position every frame, but the Where stops
			// updates while not Zoomed, so zooming back uses the last position seen.
			_selectedCorePosition = Observable.CombineLatest(Observable.EveryUpdate(), coreList.CurrentItem, (update, current) => {
				return coreList.cores[current].GetChild(0).position;
			}).Where(x => Zoomed.Value).Track().DistinctUntilChanged().ToReadOnlyReactiveProperty().AddTo(this);
		}
		return _selectedCorePosition;
	} }

	private AudioSource shipRotateSound;

	void Awake() {
		AwakeReactive();
	}

	void Start() {
		// Fetched before StartReactive, whose rotation-sound handlers use it.
		shipRotateSound = SoundManager.instance.getAudioSource(SoundEvent.BUILDER_ROTATE_SHIP);
		StartReactive();
		// One frame after start: coming from the hangar reloads the current ship's specification,
		// otherwise a list with one core is accepted at once.
		Observable.Return(true).DelayFrame(1, FrameCountType.EndOfFrame).Track().Subscribe(x => {
			if (GameStateManager.instance.getPreviousScene() == Scene.HANGAR) {
				modelRoot.LoadSpecification(GameStateManager.instance.specificationsManager.currentShip);
			}
			else if (coreList.cores.Length == 1) {
				Accept();
			}
		}).AddTo(this);
		// Outside the builder the background camera clears depth only, the transparent core camera
		// renders, and the canvas groups dim to 0.275 alpha.
		BuilderActive.Select(x => !x).Track().Subscribe(x => {
			m_backgroundCamera.clearFlags = x ? CameraClearFlags.Depth : CameraClearFlags.SolidColor;
			m_transparentCoreCamera.enabled = x;
			foreach (CanvasGroup cg in m_transparentCanvasGroups) {
				cg.alpha = x ? .275f : 1f;
			}
		}).AddTo(this);
	}

	protected virtual void AwakeReactive() { }

	protected virtual void StartReactive () {
		// Any loaded model returns the view to the builder.
		modelRoot.Model.Where(x => x != null).Track().Subscribe(x => {
			Zoomed.Value = false;
		}).AddTo(this);
		// This check and the next switch to the picker when no model exists shortly after start;
		// setting Zoomed true twice emits once.
		Observable.Return(Unit.Default).DelayFrame(1, FrameCountType.Update).Delay(TimeSpan.FromSeconds(0.1f)).Select(x => modelRoot.Model.Value).Where(x => x == null).Take(1).Track().Subscribe(x => {
			Zoomed.Value = true;
		}).AddTo(this);
		modelRoot.Model.ThrottleFrame(1, FrameCountType.EndOfFrame).Take(1).Where(x => x == null).Track().Subscribe(x => {
			Zoomed.Value = true;
		}).AddTo(this);
		// Seeding stops Zoom from animating up from 1 when Zoomed is already true.
		_zoomValue = TargetZoom.Value;
		Observable.CombineLatest(Observable.CombineLatest(Zoom, ZoomMax, (z, zm) => Tuple.Create(z, zm)), zoomPivot, (z, p) => new { zoom = z.Item1, max = z.Item2, pivot = p }).Track().Subscribe(x => {
			// Normalises zoom: Zoom 1 gives InverseLerp(1, 1.9875, 0.9875) = 0 and Zoom 2 gives 1.
			// Since 0.5-0.5cos(2x) = sin²x, lateStepped is sqrt|sin(π·curved)|: 0 at both ends and
			// 1 at curved 0.5.
			var zoom = Mathf.InverseLerp(1f, x.max-ZOOM_TARGET_THRESHOLD, x.zoom-ZOOM_TARGET_THRESHOLD);
			var curved = Mathf.SmoothStep(0f, 1f, zoom);
			var lateStepped = Mathf.Sqrt(Mathf.Sqrt(0.5f-0.5f*Mathf.Cos(2f*Mathf.PI*curved)));
			var currentCore = coreList.cores[coreList.CurrentItem.Value];
			if (currentCore == null || currentCore.gameObject == null) {
				return;
			}
			var selectedPosition = SelectedCorePosition.Value;
			// At curved 0 the ship sits at its local origin; at 1 it is at the selected core,
			// pulled back along -z by anchorDistance; shipOffsetMid applies only mid-transition.
			shipTransform.localPosition = (selectedPosition *          curved) +
			                              (shipOffsetMid *     lateStepped) +
					                      (curved * Vector3.back * viewportRelativePositioning.anchorDistance);

			// Removing the model's own local rotation makes the displayed model match the core's
			// orientation at the picker end.
			var targetRotation = currentCore.rotation;
			if (modelRoot.Model.Value != null) {
				targetRotation *= Quaternion.Inverse(modelRoot.Model.Value.transform.localRotation);
			}
			// Slerps from shipTransformTarget's rotation (builder) to the core rotation (picker).
			shipTransform.rotation = Quaternion.Slerp(shipTransformTarget.rotation, targetRotation, curved);

			shadowCaster.localPosition = shadowCasterOffset * zoom;
			return;
		}).AddTo(this);
		// Entering the picker reactivates every core object, including the one Accept hid.
		Zoomed.Where(x => x && coreList != null && coreList.cores != null).SelectMany(x => coreList.cores).Track().Subscribe(x => {
			x.gameObject.SetActive(true);
		}).AddTo(this);
		// The picker canvas shows and globe rotation is blocked while Zoomed.
		Zoomed.DistinctUntilChanged().Track().Subscribe(x => {
			pickerCanvas.enabled = x;
			rotation.AllowRotation.Value = !x;
			return;
		}).AddTo(this);
		// Leaving the picker sets the tweeners to 1 at once, entering sets 0 after 0.5 s, and 0.8
		// s after start one value is chosen by whether a model exists.
		Observable.Merge(
			Zoomed.Where(x => !x),
			Zoomed.Where(x => x).Delay(TimeSpan.FromSeconds(0.5f)),
			Observable.Delay(Observable.DelayFrame(Observable.Return(Unit.Default), 1, FrameCountType.Update), TimeSpan.FromSeconds(0.8f)).Select(x => modelRoot.Model.Value == null)
		).Select(x => x ? 0f : 1f).Track().Subscribe(x => {
			offscreenTween.ToList().ForEach(y => {
				y.globalAmount = x;
			});
		}).AddTo(this);
		// Force is enabled only in the builder.
		BuilderActive.Track().Subscribe(x => {
			force.enabled = x;
			inactiveWhilePicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.SetActive(x);
			});
			disabledWhilePicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.enabled = x;
			});
			activeWhilePicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.SetActive(!x);
			});
			enabledWhilePicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.enabled = !x;
			});
		}).AddTo(this);
		PickerActive.Track().Subscribe(x => {
			inactiveWhileNotPicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.SetActive(x);
			});
			disabledWhileNotPicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.enabled = x;
			});
			activeWhileNotPicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.SetActive(!x);
			});
			enabledWhileNotPicking.AsSafeEnumerable().Where(y => y != null).ToList().ForEach(y => {
				y.enabled = !x;
			});
		}).AddTo(this);
		// Zoomed turns true only after 0.75 s with no further Pick.
		_delayedZoom.Throttle(TimeSpan.FromSeconds(DESTROY_ZOOM_DELAY)).Track().Subscribe(x => {
			Zoomed.Value = true;
		}).AddTo(this);

		// Shared by the next two subscriptions; stays identity until a builder frame records the
		// ship's rotation.
		var prevShipRotation = Quaternion.identity;
		Observable.EveryUpdate().Where(x => BuilderActive.Value).Track().Subscribe(x => {
			if (shipTransform == null || shipTransform.gameObject == null) {
				return;
			}

			var targetVolume = 0f;
			// Per-frame angle sets pitch target in [0.75, 1.25] and volume target in [0, 0.75]; a
			// 0.5 degree step gives pitch target 0.75 and volume 0.5. Volume moves at 1 per
			// second, so a still ship fades out.
			if (prevShipRotation != shipTransform.rotation) {
				var angle = Quaternion.Angle(prevShipRotation, shipTransform.rotation);

				// Pitch
				var target = Mathf.Clamp(angle, 0.75f, 1.25f);
				
				// Volume
				targetVolume = Mathf.Clamp(angle, 0f, 0.75f);
				
				shipRotateSound.pitch = Mathf.Lerp(shipRotateSound.pitch, target, Time.deltaTime * 4);
			}
			else {
				targetVolume = 0f;
			}
			shipRotateSound.volume = Mathf.MoveTowards(shipRotateSound.volume, targetVolume, Time.deltaTime);
			
			prevShipRotation = shipTransform.rotation;

		}).AddTo(this);

		// start and stop sounds
		BuilderActive.Track().Subscribe(x => {
			// Skips start/stop while no rotation has been recorded, such as on the first
			// BuilderActive value.
			if (prevShipRotation != Quaternion.identity) {
				if (x) {
					SoundManager.instance.playSound(SoundEvent.BUILDER_ROTATE_SHIP);
					SoundManager.instance.playSound(SoundEvent.BUILDER_SHOW_CONNECTORS);

					shipRotateSound.volume = 0;
				}
				else {
					SoundManager.instance.stopSound(SoundEvent.BUILDER_ROTATE_SHIP);
				}
			}
		}).AddTo(this);

		// Destroy detached bricks after picking
		PickerActive.Where(x => x).Track().Subscribe(x => {
			// Runs each time the picker view is fully reached.
			physics.DestroyDetachedBricks(1f);
		}).AddTo(this);
	}

	public void Accept()
	{
		// Skip/FirstOrDefault reads the locked flag for the current index; an index past the list
		// end yields false and counts as unlocked.
		if (!coreList.locked.Skip(coreList.CurrentItem.Value).FirstOrDefault())
		{
			// The model loads asynchronously, then the picked core object is hidden; sounds and
			// analytics below fire before the load finishes.
			ModelSegment.LoadPrefabAsync(modelRoot.prefabAssetPath, coreList.prefabs[coreList.CurrentItem.Value], true).Track().Subscribe(prefab =>
			{
				modelRoot.LoadModel(prefab);
				coreList.cores[coreList.CurrentItem.Value].gameObject.SetActive(false);
			}).AddTo(this);

			SoundManager.instance.playSound(SoundEvent.GENERIC_OK);
			SoundManager.instance.fadeOut(SoundEvent.BUILDER_PICKER_AMBIENT);
			SoundManager.instance.fadeIn(SoundEvent.BUILDER_BUILDING_AMBIENT);

			AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_BUILDER_ADD_CORE,
				new Tuple<string, string>[]{
					Tuple.Create(AnalyticsManager.PARAM_KEY_CORE_ID, coreList.CurrentItem.Value.ToString())
				}.ToDictionary(k => k.Item1, v => v.Item2),
			true,
			true);
		}
		else
		{
			SoundManager.instance.playSound(SoundEvent.GENERIC_LOCKED);
		}
	}

	public void Back()
	{
		// An unfinished tutorial leaves with a plain back, saving nothing.
		if (builderTutorial != null && !builderTutorial.TutorialComplete.Value)
		{
			GameStateManager.instance.back();
		}
		else
		{
			// From the garage, the built model is saved as a new user specification, made current,
			// and the hangar loads.
			if (GameStateManager.instance.getPreviousScene() == Scene.GARAGE && modelRoot.Model.Value != null)
			{
				GameObject coreGameObject = GameObject.Find("Core");
				if (coreGameObject != null)
				{
					GameStateManager.instance.setCreatedShip(true);
					ModelSegment model = coreGameObject.GetComponent<ModelSegment>();
					GameStateManager.instance.specificationsManager.addUserModelSpecification(model.SaveSpecification(true));
					GameStateManager.instance.specificationsManager.currentShip = GameStateManager.instance.specificationsManager.userModelSpecifications.Last();
					GameStateManager.instance.loadSceneDelayed(Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, true, null, null, null);
				} else {
					GameStateManager.instance.back();
				}
			}
			else if (GameStateManager.instance.getPreviousScene() == Scene.HANGAR)
			{
				// From the hangar the current slot's specification is overwritten, or deleted when
				// the model is empty.
				GameObject coreGameObject = GameObject.Find("Core");
				if (coreGameObject != null)
				{
					ModelSegment model = coreGameObject.GetComponent<ModelSegment>();
					if (model.Model.Value != null)
					{
						GameStateManager.instance.setCreatedShip(true);
						ModelSpecification modelSpecification = model.SaveSpecification(true);
						GameStateManager.instance.specificationsManager.replaceUserModelSpecification(GameStateManager.instance.specificationsManager.currentShipIndex, modelSpecification);
						GameStateManager.instance.specificationsManager.currentShip = modelSpecification;
						GameStateManager.instance.loadSceneDelayed(Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, true, null, null, null);
					}
					else
					{
						int index = GameStateManager.instance.specificationsManager.currentShipIndex;
						GameStateManager.instance.specificationsManager.currentShip = null;
						GameStateManager.instance.specificationsManager.deleteUserModelSpecification(index);
						GameStateManager.instance.back();
					}
				} else {
					GameStateManager.instance.back();
				}
			}
			else if (GameStateManager.instance.getPreviousScene() == Scene.MISSIONSBRIEFING) {
				GameStateManager.instance.currentMission = null;
				GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSOVERVIEW, GameStateManager.LoadingScreenMode.ExcludeFromTransition, true, null, null, null);
			}
			else
			{
				GameStateManager.instance.currentMission = null;
				GameStateManager.instance.back();
			}
		}
	}

	public void Pick()
	{
		// With a model, its bricks are removed and the zoom waits for the throttled subject;
		// without one the picker starts at once.
		if (modelRoot.Model.Value != null)
		{
			physics.RemoveBricks(modelRoot);
			_delayedZoom.OnNext(Unit.Default);
		}
		else
		{
			Zoomed.Value = true;
		}

		SoundManager.instance.fadeIn(SoundEvent.BUILDER_PICKER_AMBIENT);
		SoundManager.instance.fadeOut(SoundEvent.BUILDER_MISSIONS_AMBIENT);
		SoundManager.instance.fadeOut(SoundEvent.BUILDER_BUILDING_AMBIENT);
	}

	void OnDestroy() {
		// Completing the subject ends the throttled subscription.
		_delayedZoom.OnCompleted();
	}
}
