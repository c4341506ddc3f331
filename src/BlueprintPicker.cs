/*
 * Drives a scrolling blueprint list for a model builder. When the root segment's selected
 * connector is detached and has a type, it fills a reactive list of compatible prefab names, picks
 * a default prefab, and keeps pooled list items, snapping, the press hint and sounds in step with
 * that list. The reactive properties are built lazily on first access and tied to this component's
 * lifetime with AddTo. Start must run first: it fetches the scroll audio source that Update and
 * the visibility subscription use, then StartReactive wires every stream. _prefabForType remembers
 * the last choice per segment kind, so a later connector of the same kind reopens on an equivalent
 * blueprint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ArabicSupport;
using MoreLinq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class BlueprintPicker : MonoBehaviour
{
    public const bool SHOW_LOCKED_BLUEPRINTS = true;
    /// <summary>
    /// Captured once at construction. IsNew and the mark-as-displayed pass both compare against
    /// this moment, so a part counts as new for the whole lifetime of this picker.
    /// </summary>
    readonly DateTime creationTime = DateTime.UtcNow;

    #region Public

    public ModelSegment m_rootSegment = default(ModelSegment);
    public SnapScrollList m_list = default(SnapScrollList);
    public GameObject m_itemPrefab = default(GameObject);

    public ConnectorSelection m_selection;
    public Camera m_camera;

    IReadOnlyReactiveProperty<bool> _visible;
    IReadOnlyReactiveProperty<Transform> _selectedDetachedConnector;
    readonly ReactiveProperty<Transform> _selectedConnector = new ReactiveProperty<Transform>().AutoDispose();
    readonly ReactiveProperty<string> _selectedPrefab = new ReactiveProperty<string>().AutoDispose();
    public IReadOnlyReactiveProperty<Transform> _selectedConnectorRO;
    public IReadOnlyReactiveProperty<string> _selectedPrefabRO;
    /// <summary>
    /// Source list behind Prefabs. A null value is read as an empty list.
    /// </summary>
    ReactiveProperty<IList<string>> m_prefabs = new ReactiveProperty<IList<string>>();
    IReadOnlyReactiveProperty<ReadOnlyCollection<string>> m_prefabsReadOnly;
    IReadOnlyReactiveProperty<string> m_currentSelection;

    /// <summary>
    /// When true, the next detached connector takes the first listed prefab as is; StartReactive
    /// then clears the flag.
    /// </summary>
    public bool ResetSelectedPrefab = true;
    
    protected Camera Camera { get { return m_camera != null ? m_camera : Camera.main; } }

    public IReadOnlyReactiveProperty<bool> Visible {
        get {
            // True whenever the prefab list is non-empty. It gates the show/hide sounds and stops
            // the disconnect path from overwriting the remembered prefab.
            return _visible ?? (_visible = Prefabs.Select(x => x.Count > 0).ToReadOnlyReactiveProperty().AddTo(this));
        }
    }

    public IReadOnlyReactiveProperty<Transform> SelectedDetachedConnector {
        get {
            if (_selectedDetachedConnector != null)
                return _selectedDetachedConnector;

            // Merges three sources: selecting a connector that is not attached; an attach on the
            // selected connector, mapped to null; and a detach of the selected connector, which
            // re-emits it. Anything attached, null or of type NULL becomes null. ThrottleFrame(1)
            // keeps only the last value of a same-frame burst, and DistinctUntilChanged drops
            // repeats.
            return _selectedDetachedConnector = Observable.Merge(
                m_rootSegment.SelectedConnector.Where(x => !ModelSegment.IsAttached(x)),
                m_rootSegment.OnContainerAttached
                    .Where(x => m_rootSegment.SelectedConnector.Value == x.transform)
                    .Select(x => default(Transform)),
                m_rootSegment.OnContainerDetached
                    .Where(x => m_rootSegment.SelectedConnector.Value == x.transform)
                    .Select(x => x.transform)
            )
                .Select(x => (x != null && !ModelSegment.IsAttached(x) && ModelSegment.GetConnectorType(x) != ModelSegmentType.NULL) ? x : null)
                .ThrottleFrame(1)
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty().AddTo(this);
        }
    }

    public IReadOnlyReactiveProperty<Transform> SelectedConnector {
        get {
            return _selectedConnectorRO ?? (_selectedConnectorRO = _selectedConnector.ToReadOnlyReactiveProperty().AddTo(this));
        }
    }

    public IReadOnlyReactiveProperty<string> SelectedPrefab {
        get { return _selectedPrefabRO ?? (_selectedPrefabRO = _selectedPrefab.ToReadOnlyReactiveProperty().AddTo(this)); }
    }

    public IReadOnlyReactiveProperty<ReadOnlyCollection<string>> Prefabs {
        get {
            // Null becomes an empty array. ToList copies into a fresh list wrapped read-only, so
            // subscribers get a snapshot that they cannot change.
            return m_prefabsReadOnly ?? (m_prefabsReadOnly = m_prefabs
                    .Select(x => x ?? Enumerable.Empty<string>().ToArray())
                    .Select(x => x.ToList().AsReadOnly())
                    .ToReadOnlyReactiveProperty().AddTo(this)
                   );
        }
    }

    public IReadOnlyReactiveProperty<string> CurrentSelection {
        get {
            // Skip(1) drops the first index the list emits, and Return(0) supplies index 0 so
            // there is a value at once. Example: with prefabs [A,B,C] and index 1 this gives B, or
            // null if B is locked; an index of 5 gives null.
            return m_currentSelection ?? (m_currentSelection = Prefabs.CombineLatest(
                m_list.TargetItemIndex.Skip(1).Merge(Observable.Return(0)),
               (prefabs, index) => prefabs.Skip(index).FirstOrDefault()
            )
                    .Select(x => IsLocked(x) ? null : x)
                    .ToReadOnlyReactiveProperty().AddTo(this));
        }
    }

    /// <summary>
    /// For a Replica mission with a start specification, this yields the file names of every spec
    /// part, followed by the reward part names. With no current mission it yields nothing.
    /// </summary>
    static IEnumerable<string> CurrentMissionPartNames {
        get {
            var mission = GameStateManager.instance.currentMission;
            if (mission == null)
                return Enumerable.Empty<string>();

            var specPartFileNames = (mission.missionType == Mission.MissionTypes.Replica && mission.startSpecification != null)
                ? mission.startSpecification.allPartsDictionary().Values.Select(x => x.fileName)
                : Enumerable.Empty<string>()
            ;
            var rewardFileNames = mission.RewardParts.Select(x => x.fileName);

            return specPartFileNames.Concat(rewardFileNames);
        }
    }

    #endregion

    public bool IsLocked(string prefab) {
        // A part counts as locked only if PartsManager reports it locked and it is not one of the
        // current mission's parts. The mission names are enumerated again on every call.
        return PartsManager.Instance.isPartLocked(prefab) && !CurrentMissionPartNames.Any(x => x == prefab);
    }

    public bool IsNew(string prefab) {
        return PartsManager.Instance.isPartNew(prefab, creationTime);
    }

    void Start() {
        // The source must exist before StartReactive, because the Visible subscription calls Play
        // and Stop on it.
        audioSource = SoundManager.instance.getAudioSource(SoundEvent.BUILDER_BLUEPRINTS_SCROLL);
        StartReactive();
    }

    void Update() {
        updateSounds();
    }

    void updateSounds() {
        // Maps scroll velocity to pitch and volume. For example, 250 gives sqrt(0.25) = 0.5, so
        // pitch clamps to 0.75 and volume is 0.5. A velocity of -4000 gives 2, which clamps to
        // pitch 1.25 and volume 0.75.
        float speed = m_list.BaseVelocity.Value;
        speed = Mathf.Sqrt(Mathf.Abs(speed / 1000f));
        var pitch = Mathf.Clamp(speed, 0.75f, 1.25f);
        var volume = Mathf.Clamp(speed, 0f, 0.75f);
        // Lerp with factor deltaTime*4 eases toward the targets instead of jumping. At 60 fps each
        // frame closes about 7% of the gap.
        audioSource.pitch = Mathf.Lerp(audioSource.pitch, pitch, Time.deltaTime * 4f);
        audioSource.volume = Mathf.Lerp(audioSource.volume, volume, Time.deltaTime * 4f);
    }

    public static IList<string> ListBlueprintPrefabs(ModelSegment modelSegment, ModelSegmentType type) {
        return modelSegment.ListPrefabs(type, excludingAllLocked: true, exceptConnectedFukkers: false, exceptLocked: null, exceptMissionParts: CurrentMissionPartNames);
    }

    public static bool HasSelectableBlueprints(ModelSegment modelSegment, ModelSegmentType type) {
        // True when the filtered list holds at least one prefab.
        return ListBlueprintPrefabs(modelSegment, type).Count > 0;
    }

    IList<string> ListBlueprintPrefabs(ModelSegmentType type) {
        return ListBlueprintPrefabs(m_rootSegment, type);
    }

    /// <summary>
    /// Left and right wings share the key Wing, so a choice made on one side is found again for the
    /// other.
    /// </summary>
    static readonly IDictionary<ModelSegmentType, string> TYPE_NAME_OVERRIDES = new[] {
       Tuple.Create(ModelSegmentType.L_Wing, "Wing"),
       Tuple.Create(ModelSegmentType.R_Wing, "Wing"),
   }.ToDictionary(x => x.Item1, x => x.Item2);

    /// <summary>
    /// Keyed by type identifier. The value is the prefab name with the type's own enum name
    /// removed, so names from mirrored types can be compared.
    /// </summary>
    readonly IDictionary<string, string> _prefabForType = new Dictionary<string, string>();

    string GetBlueprintPrefabTypeIdentifier(ModelSegmentType type) {
        string identifier;
        if (TYPE_NAME_OVERRIDES.TryGetValue(type, out identifier))
            return identifier;

        return type.ToString();
    }

    void SetTypePrefab(ModelSegmentType type, string prefab) {
        var identifier = GetBlueprintPrefabTypeIdentifier(type);
        if (string.IsNullOrEmpty(identifier))
            return;

        // Example: for L_Wing a prefab named L_Wing_Delta is stored as _Delta. GetTypePrefab for
        // R_Wing strips R_Wing from R_Wing_Delta and finds the same _Delta. Callers pass only
        // non-empty names.
        _prefabForType[identifier] = prefab.Replace(type.ToString(), string.Empty);
    }

    /// <summary>
    /// Chooses in this order: the listed prefab matching the remembered stripped name, if it is
    /// unlocked; then the connector's current prefab, with no lock check; then the first unlocked
    /// prefab; and null if none remain.
    /// </summary>
    string GetTypePrefab(ModelSegmentType type, IList<string> prefabs, string current) {
        string last;
        var identifier = GetBlueprintPrefabTypeIdentifier(type);
        if (_prefabForType.TryGetValue(identifier, out last)) {
            var candidate = prefabs.Where(x => x.Replace(type.ToString(), string.Empty) == last).FirstOrDefault();
            if (!string.IsNullOrEmpty(candidate) && !IsLocked(candidate))
                return candidate;
        }

        if (!string.IsNullOrEmpty(current))
            return current;

        return prefabs.Where(x => !IsLocked(x)).FirstOrDefault();
    }

    #region Hint

    public IReadOnlyReactiveProperty<Vector3?> SelectedRelativeCenterPosition {
        get {
            // Starts with null. Each time ShouldShowHint turns true, it samples the detached
            // connector and stores the center of nearby geometry in the model root's local space.
            // PrepareHint turns that point back into world space every frame, so the hint follows
            // the model as it moves.
            return _selectedRelativeCenterPosition ?? (_selectedRelativeCenterPosition = Observable.Merge(
                Observable.Return(default(Transform)),
                ShouldShowHint.DistinctUntilChanged().Where(x => x).Select(x => SelectedDetachedConnector.Value)
            ).Select(connector =>
                connector == null ? default(Vector3?) :
                    (Vector3?)m_selection.modelRoot.transform.InverseTransformPoint(
                        ModelRecenter.FindCenter(
                            connector,
                            maxObjectCount: 15,
                            maxRadius: 0.9f,
                            mode: ModelRecenter.CenterMode.SphericalBounds
                        )
                    )
                ).ToReadOnlyReactiveProperty().AddTo(this));
        }
    }

    IReadOnlyReactiveProperty<Vector3?> _selectedRelativeCenterPosition;

    public IReadOnlyReactiveProperty<bool> ShouldShowHint {
        get {
            if (_shouldShowHint != null)
                return _shouldShowHint;

            // Emits on any change of the current selection, chosen prefab or detached connector,
            // and on every frame a touch is active.
            var temporaryFalse = Observable.Merge(
                CurrentSelection.AsUnitObservable(),
                SelectedPrefab.AsUnitObservable(),
                SelectedDetachedConnector.AsUnitObservable(),
                Observable.EveryUpdate().Where(x => m_selection.touchHandler.AnyActive.Value).AsUnitObservable()
            );

            // True only while there is a detached connector, the current selection is unlocked,
            // and HINT_DELAY seconds have passed since the last temporaryFalse event. A throttle
            // restarts on each event, so holding a touch keeps the hint hidden until 1.75 s after
            // the release.
            return _shouldShowHint = Observable.CombineLatest(
                SelectedDetachedConnector.Select(x => x != null),
                CurrentSelection.Select(x => x != null),
                (x, y) => x && y
            ).CombineLatest(
                Observable.Merge(
                    temporaryFalse.Select(x => false),
                    temporaryFalse.Throttle(TimeSpan.FromSeconds(HINT_DELAY)).Select(x => true)
                ),
                (x, y) => x && y
            ).ToReadOnlyReactiveProperty().AddTo(this);
        }
    }

    const float HINT_DELAY = 1.75f;
    const float HINT_FADE_DURATION = 0.5f;
    IReadOnlyReactiveProperty<bool> _shouldShowHint;

    public IReadOnlyReactiveProperty<float> HintTargetAlpha {
        get {
            // Maps the hint flag to a target alpha of 0 or 1. Because of DistinctUntilChanged,
            // only changes emit.
            return _hintTargetAlpha ?? (_hintTargetAlpha = ShouldShowHint
                   .DistinctUntilChanged()
                   .Select(x => x ? 1f : 0f)
                   .ToReadOnlyReactiveProperty().AddTo(this));
        }
    }

    IReadOnlyReactiveProperty<float> _hintTargetAlpha;

    public RectTransform pressHint;
    public Animator pressHintAnimator;

    protected virtual void PrepareHint() {
        if (pressHint == null)
            return;

        // Fades over HINT_FADE_DURATION and eases the value through x*x and then SmoothStep.
        // Halfway, 0.5 becomes 0.25 and then 0.15625, so the fade starts slowly.
        HintTargetAlpha
            .Interpolate(HINT_FADE_DURATION)
            .DistinctUntilChanged()
            .Select(x => Mathf.SmoothStep(0f, 1f, x * x))
            .Subscribe(x => HandleHintAnimation(x))
            .AddTo(this);

        // Every frame, re-projects the stored local center into world space and then into viewport
        // coordinates (0..1). Both anchors are set there, pinning the hint over the model. Frames
        // where the world point did not move are skipped.
        SelectedRelativeCenterPosition
            .Where(x => x != null)
            .Select(x => x.Value)
            .CombineLatest(Observable.EveryUpdate(), (center, frame) => m_selection.modelRoot.transform.TransformPoint(center))
            .DistinctUntilChanged()
            .Select(x => Camera.WorldToViewportPoint(x))
            .Subscribe(x => pressHint.anchorMin = pressHint.anchorMax = x)
            .AddTo(this);

        // Fires once per rise to 1, because repeats are dropped and then only values above 0.5 pass.
        HintTargetAlpha
            .DistinctUntilChanged()
            .Where(x => x > 0.5f)
            .Subscribe(x => SoundManager.instance.playSound(SoundEvent.BUILDER_SHOWHINT))
            .AddTo(this);
    }

    /// <summary>
    /// Previous eased alpha, used to tell whether the hint is rising or falling.
    /// </summary>
    float lastPressHintChange;

    /// <summary>
    /// Fires Normal once when the alpha starts rising and Pressed once when it starts falling. The
    /// flag starts true, so the first rise triggers Normal, and repeated moves in the same
    /// direction set no trigger.
    /// </summary>
    protected virtual void HandleHintAnimation(float x) {
        if (hidePressHintAnimator && x > lastPressHintChange) {
            hidePressHintAnimator = false;
            pressHintAnimator.SetTrigger("Normal");

        } else if (!hidePressHintAnimator && x < lastPressHintChange) {
            hidePressHintAnimator = true;
            pressHintAnimator.SetTrigger("Pressed");
        }

        lastPressHintChange = x;
    }

    #endregion

    /// <summary>
    /// Holds only the finger bindings for the current target item.
    /// </summary>
    IDisposable m_forceWithFingerSubscription;

    /// <summary>
    /// A null target re-enables scrolling. For each non-null target, ForceFollowsFinger turns true
    /// on a pointer-down on the item's Selectable. It turns false when the left mouse button is
    /// released, or when the target differs from the current item while the pointer is over the
    /// list.
    /// </summary>
    protected virtual void AllowForceOnSelectedBlueprint() {
        m_list.TargetItemTransform
            .Do(x => {
                if (x == null)
                    m_list.ScrollRect.enabled = true;
            })
            .Where(x => x != null)
            .Subscribe(target => {
                var targetSelectable = target.GetComponentInChildren<Selectable>();
                // Disposes the previous target's bindings first, so an old item can no longer set
                // the force flag.
                if (m_forceWithFingerSubscription != null) {
                    m_forceWithFingerSubscription.Dispose();
                    m_forceWithFingerSubscription = null;
                }

                m_forceWithFingerSubscription = Observable.Merge(
                    targetSelectable.OnPointerDownAsObservable().Select(x => true), // when blueprint is pressed on
                    this.ObserveEveryValueChanged(x => Input.GetMouseButton(0)).DistinctUntilChanged().Where(x => !x).Select(x => false), // end when released LMB
                    m_list.TargetItemTransform.CombineLatest(
                        m_list.CurrentItemTransform,
                        (t, c) => t != c && RectTransformUtility.RectangleContainsScreenPoint(m_list.transform as RectTransform, Input.mousePosition)
                    ).DistinctUntilChanged().Where(x => x).Select(x => false) // when we go from the current element to the side (and release mouse over the blueprint set at its place)
                ).Subscribe(x => m_selection.force.ForceFollowsFinger.Value = x).AddTo(this);

                // Drops null entries and any entry with the target's parent among its ancestors,
                // then appends the target. Of the items in this container, the touch handler skips
                // only the current one.
                m_selection.touchHandler.excludeUI =
                    m_selection.touchHandler.excludeUI.Where(x => x != null && !x.GetAncestors().Any(y => y == target.parent.transform))
                    .Concat(new RectTransform[] { target }).ToArray();
            })
            .AddTo(this);
    }

    private AudioSource audioSource;

    protected bool hidePressHintAnimator = true;

    /// <summary>
    /// Each subscription below reads state that the earlier ones set. The detached-connector stream
    /// fills m_prefabs before it sets the connector and prefab, so subscribers already see the new
    /// list.
    /// </summary>
    protected virtual void StartReactive() {
        // observe when a segment is disconnecting
        // change the prefab type pointer based on the existing prefab in case we're editing an existing one

        m_rootSegment.OnSegmentDisconnecting
            .Select(x => x.Item2) // parent
            .Select(x => ModelSegment.GetCurrentPrefab(x.ParentConnector.Value))
            .Where(x => !string.IsNullOrEmpty(x))
            .Select(x => Tuple.Create(x, ModelSegment.GetPrefabType(x))) // current parent prefab and its segment type
            .Where(x => x.Item2.HasValue && !Visible.Value)
            .Select(x => new {prefab = x.Item1, type = x.Item2.Value})
            .Subscribe(x => SetTypePrefab(x.type, x.prefab))
            .AddTo(this);

        // observe when a new connector is selected, or a detached attachment is removed
        // change the blueprint items to contain the compatible types

        SelectedDetachedConnector
            .Where(x => x != null)
            .Subscribe(x => {
                // The connector type decides which prefabs are listed and which memory slot is
                // used.
                var type = ModelSegment.GetConnectorType(x);
                var prefabs = ListBlueprintPrefabs(type);
                m_prefabs.Value = prefabs;
                _selectedConnector.Value = x;
                
                string prefab;
                var current = ModelSegment.GetCurrentPrefab(x);

                // On the first detached connector the first listed prefab (none if the list is
                // empty) is used without checking whether it is locked, and the remembered choice is left unchanged. After that
                // the flag stays false, so later connectors go through GetTypePrefab.
                if (ResetSelectedPrefab) {
                    // The first prefab listed, or null for an empty list, with no lock check.
                    prefab = m_prefabs.Value.FirstOrDefault();
                    ResetSelectedPrefab = false;

                } else {
                    prefab = GetTypePrefab(
                        type,
                        prefabs,
                        current
                    );

                    // Only a non-empty choice is remembered; a null result keeps the previous
                    // memory.
                    if (!string.IsNullOrEmpty(prefab))
                        SetTypePrefab(type, prefab);
                }

                // Set before the default-config switch below, so listeners see the new choice
                // first.
                _selectedPrefab.Value = prefab;

                // force switch to default config if the new selected connector candidate points to something else
                if (prefab != current)
                    m_rootSegment.SetConnectorPrefab(x, null);
            })
            .AddTo(this);

        // clear blueprint items when the model root extends/shrinks, or when there is no selected connector left
        // and also when a connector is attached, in case the one we were using gets to attach to it

        Observable.Merge(
            m_rootSegment.OnChildModelUnloading.AsUnitObservable(),
            m_rootSegment.OnConnectorDeselected.AsUnitObservable(),
            m_rootSegment.OnContainerAttached.AsUnitObservable()
        ).Subscribe(
            x => {
                // An empty list turns Visible false, which fades out the blueprint sounds, and it
                // also clears the connector and prefab.
                m_prefabs.Value = Enumerable.Empty<string>().ToArray();
                _selectedConnector.Value = null;
                _selectedPrefab.Value = null;
            }
        ).AddTo(this);

        // mark parts new
        Prefabs
            .Throttle(TimeSpan.FromSeconds(0.4f))
            .Where(x => x != null)
            .Select(x => x.Where(y => PartsManager.Instance.isPartNew(y, creationTime)).ToArray())
            .Where(x => x.Length > 0)
            .Subscribe(x => PartsManager.Instance.markAsDisplayed(x))
            .AddTo(this);

        // keep one active list item per prefab and assign the prefabs to them
        Prefabs
            .Where(x => x.Count > 0)
            .Select(prefabs =>
                Tuple.Create(
                    prefabs,
                    prefabs.Count -
                        m_list.ItemContainer.Cast<Transform>().Where(x => x != null && x.gameObject.activeSelf).Count()
                )
            )
            .Subscribe(items => {
                // Count is the number of prefabs minus the active items. Example: 5 prefabs and 3
                // active items give 2, so two inactive children are reused or instantiated. 2
                // prefabs and 3 active items give -1, so the last active item is destroyed.
                var prefabs = items.Item1;
                var count = items.Item2;

                // Inactive children are reused before a new item is instantiated.
                while (count > 0) {
                    var go = m_list.ItemContainer.Cast<Transform>().Select(x => x.gameObject).FirstOrDefault(x => !x.activeSelf)
                            ?? Instantiate(m_itemPrefab);

                    go.SetActive(true);
                    go.transform.SetParent(m_list.ItemContainer, false);
                    count--;
                }

                while (count < 0) {
                    DestroyImmediate(
                        m_list.ItemContainer.Cast<Transform>()
                            .Select(x => x.gameObject)
                            .Where(x => x.activeSelf)
                            .Last()
                    );
                    count++;
                }

                // Re-lays out the scroll rect after the item count changes and before prefabs are
                // assigned to items.
                ScrollAutoLayoutFix.ReLayout(m_list.ScrollRect);

                // Pairs each active BlueprintItem, in hierarchy order, with the prefab at the same
                // index. Items beyond the list length keep their old prefab.
                m_list
                    .GetComponentsInChildren<BlueprintItem>()
                    .Where(x => x != null && x.gameObject != null && x.gameObject.activeSelf)
                    .Select((x, i) => (i, x))
                    .Where(x => x.Item1 < prefabs.Count)
                    .Select(x => Tuple.Create(x.Item2, prefabs[x.Item1]))
                    .ForEach(x => x.Item1.Prefab.Value = x.Item2);
            })
            .AddTo(this);

        // Starts with false. Then each non-null prefab yields the current connector's type, and
        // Buffer(2,1) compares consecutive types: wing then wing gives false, wing then engine
        // gives true. The first selection alone emits nothing from this branch.
        var prefabChanges = Observable.Merge(
            Observable.Return(false), // to not show anything on start
            SelectedPrefab.Where(x => x != null).Select(x => ModelSegment.GetConnectorType(SelectedConnector.Value)) // we're getting the current selected connector again, preventing sync issues
                .Buffer(2, 1)
                .Select(x => x.FirstOrDefault() != x.LastOrDefault())
        );

        // observe whenever the selected item or list has changed
        // snap the item to the selected prefab
        Prefabs
            .CombineLatest(
                SelectedPrefab,
                (prefabs, selected) => prefabs.IndexOf(selected)
            )
            .CombineLatest(
                prefabChanges,
                (index, typeChanged) => new { index, typeChanged }
            )
            .ThrottleFrame(3)
            .Subscribe(x => m_list.Snap(Mathf.Max(x.index, 0), x.typeChanged))
            .AddTo(this);

        // whenever the selected connector, prefab, or the items change, show the model
        Observable.CombineLatest(
                SelectedConnector,
                CurrentSelection,
                (connector, selection) => Tuple.Create(connector, selection)
            ).CombineLatest(
                    SelectedPrefab,
                    (l, r) => Tuple.Create(l, r)
            )
            .Select(x => x.Item1)
            .Throttle(TimeSpan.FromSeconds(0.325f))
            .Merge(
                Observable
                .CombineLatest(
                    SelectedConnector,
                    CurrentSelection,
                    (connector, selection) => Tuple.Create(connector, selection)
                )
                .ThrottleFrame(1)
                .Throttle(TimeSpan.FromSeconds(0.075f)) // avoid passing through too-fast changing states
                .Buffer(2, 1) // ensure that we're trying to switch BETWEEN connectors, not to them
                .Where(x => (x.Count >= 2 && x[1].Item1 != null && x[0].Item1 == null) || (x.Count == 1 && x[0].Item1 != null))
                .Select(x => x.LastOrDefault()) // only get the most recent state (assuming it doesn't break the above condition
                .Where(x => x != null)
            )
            .DistinctUntilChanged()
            .Select(x => m_rootSegment.ToggleConnectorPrefabAsync(x.Item1, x.Item2, false, true))
            .Switch()
            .Subscribe()
            .AddTo(this);

        // remember selection parts
        SelectedConnector
            .Where(x => x != null)
            .CombineLatest(CurrentSelection.Where(x => !string.IsNullOrEmpty(x)), (l, r) => new {connector = l, selection = r})
            .Select(x => m_selection.modelRoot.OnContainerAttached
                .Where(y => y.transform == x.connector)
                .Select(y => x))
            .Switch()
            .Do(x => SetTypePrefab(ModelSegment.GetConnectorType(x.connector), x.selection)) // warp this in order to update after containers are instantiated
            .Subscribe()
        .AddTo(this);

        // The hint and finger wiring run after the list streams; both are virtual hooks.
        PrepareHint();
        AllowForceOnSelectedBlueprint();

        Visible.Subscribe(x => {
            if (x) {
                SoundManager.instance.playSound(SoundEvent.BUILDER_SHOW_BLUEPRINTS);
                SoundManager.instance.fadeIn(SoundEvent.BUILDER_BLUEPRINTS_AMBIENT);
                audioSource.Play();
                // Starts silent so that updateSounds can fade the volume up with scroll speed.
                audioSource.volume = 0f;

            } else {
                SoundManager.instance.fadeOut(SoundEvent.BUILDER_SHOW_BLUEPRINTS);
                SoundManager.instance.fadeOut(SoundEvent.BUILDER_BLUEPRINTS_AMBIENT);
                audioSource.Stop();
            }
        })
            .AddTo(this);

        // Plays a selection sound when the target item changes. It is skipped at time zero and
        // while the list is being dragged.
        m_list.TargetItemTransform
            .Where(x => Time.time > 0f)
            .Where(x => !m_list.Dragging.Value)
            .DistinctUntilChanged()
            .Subscribe(x => SoundManager.instance.playRandomSound(SoundEvent.BUILDER_SELECT_BLUEPRINT))
            .AddTo(this);
    }
}
