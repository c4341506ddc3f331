using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using ArabicSupport;
using System.Linq;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;



/// <summary>
/// A component which implements selectable item list snapping behaviour to a ScrollRect component and a
/// Content component which has its children items align to one side - top, bottom, left, or right.
/// Listens to scroll events from the ScrollRect component and at each step determines the possible
/// snap point the ScrollRect is moving towards, then calculating the appropriate velocity multiplier using the calculated
/// duration and distance PER supplied velocity to ensure the given snap time is consistent with regard to the find
/// that the user has chosen if the flick velocity were to be maintained during the duration of the snap.
/// </summary>
public class SnapScrollList : MonoBehaviour {
    // Inspector 
    public ScrollRect m_scrollRect;
    public RectTransform m_itemContainer;

    public const float SNAP_DURATION_DEFAULT = 2f;
    public BoolReactiveProperty Vertical = new BoolReactiveProperty(true);
    public BoolReactiveProperty AutoSnap = new BoolReactiveProperty(true);
    public BoolReactiveProperty ClickSelection = new BoolReactiveProperty(false);
    public FloatReactiveProperty SnapDuration = new FloatReactiveProperty(SNAP_DURATION_DEFAULT);

    // Defines a direct-linear multiplier for fling velocity.
    public FloatReactiveProperty FlingVelocityMultiplier = new FloatReactiveProperty(1f);
    // Defines a time-linear multiplier for fling velocity.
    public FloatReactiveProperty FlingTimeMultiplier = new FloatReactiveProperty(1f);
    // Defines an exponent for the tween between the time-based velocity and the snap destination.
    public FloatReactiveProperty FlingSnapTweenExponent = new FloatReactiveProperty(1f);

    private IReadOnlyReactiveProperty<float> _flingVelocityMultiplierAdjusted;
    /// <summary>
    /// Provides a transformation on FlingVelocityMultiplier which should result in an equivalent snap velocity,
    /// regardless of list velocity / canvas scale.
    /// </summary>
    private IReadOnlyReactiveProperty<float> FlingVelocityMultiplierAdjusted
    {
        get
        {
            return _flingVelocityMultiplierAdjusted ?? (_flingVelocityMultiplierAdjusted =
                    Observable.CombineLatest(
                        Observable.Return(Unit.Default).Concat(transform.OnTransformParentChangedAsObservable())
                        .Select(_ => TransformAncestry.GetAncestors(transform).Select(x => x.GetComponent<Canvas>()).Where(x => x != null && x.renderMode != RenderMode.ScreenSpaceOverlay && x.worldCamera != null).Select(x => x.worldCamera.pixelHeight).FirstOrDefault())
                        ,
                        Vertical
                        , (l, r) => new { canvasHeight = l, vertical = r }
                    )
                    .CombineLatest(
                        Observable.Return(Unit.Default).Concat(transform.OnRectTransformDimensionsChangeAsObservable()) //RectTransform should only be changed when mask changes but that occurs too early and the span is not correct. Using a tick here based on the parent Canvas pixel height seems to be both cheap and appropriate.
                        , (l, r) => l.canvasHeight <= 0 ? 1 : GetWorldSpan(transform as RectTransform, l.vertical) / l.canvasHeight
                    )
                    .CombineLatest(
                        FlingVelocityMultiplier
                        , (l, r) => l * r
                    )
                    .DistinctUntilChanged()
                    .ToReadOnlyReactiveProperty(1f)
                );
        }
    }

    public ScrollRect ScrollRect
    {
        get
        {
            return m_scrollRect != null ? m_scrollRect : GetComponent<ScrollRect>();
        }
    }

    public RectTransform ItemContainer
    {
        get
        {
            // Inspector supplied value for ItemContainer is first priority.
            if (m_itemContainer != null)
            {
                return m_itemContainer;
            }
            // If ScrollRect has children, its child's child..., its ItemContainer child responsibilities can be delegated.
            if (ScrollRect != null && ScrollRect.transform.childCount > 0)
            {
                return ScrollRect.content.transform as RectTransform;
            }
            // Otherwise assume that the SnapScrollList game object is the ScrollRect and has a child ItemContainer.
            if (transform.childCount > 0)
            {
                return transform.GetChild(0) as RectTransform;
            }

            return null;
        }
    }

    private IReadOnlyReactiveProperty<bool> _dragging;
    public IReadOnlyReactiveProperty<bool> Dragging
    {
        get
        {
            return _dragging ?? (_dragging = Observable.Merge(
                        Observable.Return(false),
                        ScrollRect.OnBeginDragAsObservable().Select(x => true),
                        ScrollRect.OnPointerDownAsObservable().Select(x => false),
                        ScrollRect.OnEndDragAsObservable().Select(x => false)
                    )
                    .DistinctUntilChanged()
                    .Track()
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this)
            );
        }
    }

    public struct SnapData {
        public SnapData(SnapScrollList list, bool immediate = false)
            : this(list, list.GetSnappedTransform(list.ItemContainer, SnapScrollList.CalculateTravel(list.BaseVelocity.Value, list.ScrollRect.decelerationRate)),  immediate) { }
        public SnapData(SnapScrollList list, RectTransform snapItem, bool immediate = false) : this() {
            _scrollRange = list.CalculateScrollRange();

            Time = UnityEngine.Time.time;
            Origin = list.NormalizedPosition.Value;

            // Dividing by the scroll range converts world-space velocity into normalized-position
            // units. CurrentGlobalVelocity multiplies it back. A zero range gives 0.
            InitialVelocity = _scrollRange > 0 ? list.BaseVelocity.Value / _scrollRange : 0;
            DecelerationRate = list.ScrollRect.decelerationRate;

            FlingTimeMultiplier = list.FlingTimeMultiplier.Value;
            SnapTweenExponent = list.FlingSnapTweenExponent.Value;
            
            SnapItem = snapItem;

            Immediate = immediate;

            // An immediate snap gets zero duration. Without a target item the snap just follows
            // the fling velocity.
            SnapDuration = immediate ? 0f : list.SnapDuration.Value;
            if (snapItem == null) {
                SnapVelocity = InitialVelocity;
            } else {
                float targetDistance = list.CalculateNormalizedOffset(snapItem);
                // Dividing by the deceleration rate makes the Immediate path in
                // CurrentNormalizedPosition land exactly on this item's normalized offset.
                SnapVelocity = -targetDistance / DecelerationRate;
            }
        }
        public float Time { get; private set; }
        public float Origin { get; private set; }
        public float InitialVelocity { get; private set; }
        public float DecelerationRate { get; private set; }
        public RectTransform SnapItem { get; private set; }
        public float SnapVelocity { get; private set; }
        public float SnapDuration { get; private set; }
        public float FlingTimeMultiplier { get; private set; }
        public float SnapTweenExponent { get; private set; }

        public bool Immediate { get; private set; }
        public float CurrentVelocity { get { return SnapScrollList.CalculateVelocity(InitialVelocity, DecelerationRate, UnityEngine.Time.time - Time); } }
        public float CurrentGlobalVelocity { get { return CurrentVelocity * _scrollRange; } }

        public float CurrentNormalizedPosition {
            get {
                float traveled;
                if (Immediate) {
                    // Cancels the division in the constructor: SnapVelocity = -offset / rate, so
                    // traveled = offset. With offset 0.25 and rate 0.135, SnapVelocity is about
                    // -1.85 and traveled is back to 0.25.
                    traveled = -SnapVelocity * DecelerationRate;
                } else {
                    float t = UnityEngine.Time.time - Time;
                    t *= FlingTimeMultiplier;
                    t = TransformTime(t, SnapTweenExponent); // Fit travel curve to snap curve.
                    // SmoothStep blends from the fling velocity to the snap velocity, and squaring
                    // the clamped progress makes the blend start slowly. Past SnapDuration the
                    // velocity stays at SnapVelocity. If SnapDuration is 0, t / SnapDuration is
                    // infinite or NaN rather than a clean 1.
                    float velocity = Mathf.SmoothStep(InitialVelocity, SnapVelocity, Mathf.Pow(Mathf.Clamp01(t / SnapDuration), 2f));
                    // The term velocity * rate^(t+1)/(t+1) - velocity * rate is 0 at t = 0, so the
                    // list starts exactly at Origin. With rate 0.135 and t = 1 it gives velocity *
                    // (0.0182/2 - 0.135), which is about -0.126 * velocity.
                    traveled = velocity * Mathf.Pow(DecelerationRate, t + 1f) / (t + 1f) - velocity * DecelerationRate;
                }

                return Origin + traveled;
            }
        }

        // Substitutes the time along the predicted travel path for the time along the snap path.
        private float TransformTime(float time, float exponent) {
            // A rate of 0 or less would make Log(DecelerationRate) undefined. A zero velocity
            // would make extraV 0 and the division by it below infinite, so time is passed through
            // unchanged.
            if (Immediate || DecelerationRate <= 0f || InitialVelocity == 0f) {
                return time;
            }

            // This introduces a squash near the 'end' of the duration by adding linear velocity to the travel time.
            float extraV = UnityEngine.Mathf.Abs(UnityEngine.Mathf.Log(2) / UnityEngine.Mathf.Log(DecelerationRate) * InitialVelocity) * 2f;

            float n = time / extraV;
            // With exponent 1 both Lerp ends equal n, so the time is left unchanged. Other
            // exponents bend the curve more strongly as n grows.
            float tween = UnityEngine.Mathf.Lerp(n, UnityEngine.Mathf.Pow(n, exponent), UnityEngine.Mathf.Pow(n, 1f / exponent));
            return extraV * tween;
        }

        private readonly float _scrollRange;
    }
    private ReactiveProperty<SnapData?> _currentSnap = new ReactiveProperty<SnapData?>();
    private IReadOnlyReactiveProperty<SnapData?> _currentSnapRO;
    public IReadOnlyReactiveProperty<SnapData?> CurrentSnap
    {
        get
        {
            return _currentSnapRO ?? (_currentSnapRO = _currentSnap.Track().ToReadOnlyReactiveProperty().AddTo(this));
        }
    }
    private IReadOnlyReactiveProperty<bool> _snapping;
    public IReadOnlyReactiveProperty<bool> Snapping
    {
        get
        {
            return _snapping ?? (_snapping = _currentSnap.Select(x => x != null).DistinctUntilChanged().Track().ToReadOnlyReactiveProperty().AddTo(this));
        }
    }

    private IReadOnlyReactiveProperty<float> _baseVelocity;
    public IReadOnlyReactiveProperty<float> BaseVelocity
    {
        get
        {
            return _baseVelocity ?? (_baseVelocity = 
                Observable.Merge(Observable.Return(Unit.Default), Observable.EveryUpdate().AsUnitObservable()).Select(x => ScrollRect)
                    .Select(x => x != null ? x.velocity : Vector2.zero)
                    .CombineLatest(Vertical, (velocity, vertical) => vertical ? velocity.y : velocity.x)
                    .DistinctUntilChanged()
                    .CombineLatest(FlingVelocityMultiplierAdjusted, (vel, mul) => vel * mul)
                    .Track().ToReadOnlyReactiveProperty().AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<float> _currentVelocity;
    public IReadOnlyReactiveProperty<float> CurrentVelocity
    {
        get
        {
            return _currentVelocity ?? (_currentVelocity =
                Observable.Merge(CurrentSnap, Observable.EveryUpdate().Select(x => CurrentSnap.Value))
                    .CombineLatest(BaseVelocity, (snap, baseVelocity) => snap.HasValue ? snap.Value.CurrentGlobalVelocity : baseVelocity)
                    .DistinctUntilChanged().Track().ToReadOnlyReactiveProperty().AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<float> _normalizedPosition;
    public IReadOnlyReactiveProperty<float> NormalizedPosition
    {
        get
        {
            return _normalizedPosition ?? (_normalizedPosition =
                ScrollRect.OnValueChangedAsObservable()
                    .CombineLatest(Vertical, (normalized, vertical) => vertical ? normalized.y : normalized.x)
                    .DistinctUntilChanged()
                    .Track()
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<RectTransform> _currentItemTransform;
    public IReadOnlyReactiveProperty<RectTransform> CurrentItemTransform
    {
        get
        {
            return _currentItemTransform ?? (_currentItemTransform =
                Observable.Merge(
                    Observable.Return(Unit.Default),
                    Observable.Merge(
                        ItemContainer.OnTransformChildrenChangedAsObservable(),
                        ItemContainer.OnRectTransformDimensionsChangeAsObservable(),
                        ScrollRect.OnValueChangedAsObservable().AsUnitObservable()
                    ).Where(x => gameObject.activeInHierarchy && enabled)
                )
                .CombineLatest(
                    Observable.Return(ItemContainer),
                    (l, r) => r
                )
                .Select(x => GetSnappedTransform(x))
                .Track().ToReadOnlyReactiveProperty().AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<int> _currentItemIndex;
    public IReadOnlyReactiveProperty<int> CurrentItemIndex
    {
        get
        {
            return _currentItemIndex ?? (_currentItemIndex =
                CurrentItemTransform
                    .Select(x => x != null ? IndexOf(x, 0) : -1)
                    .Track().ToReadOnlyReactiveProperty().AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<RectTransform> _targetItemTransform;
    public IReadOnlyReactiveProperty<RectTransform> TargetItemTransform
    {
        get
        {
            return _targetItemTransform ?? (_targetItemTransform =
                CurrentSnap
                .CombineLatest(CurrentItemTransform, (snap, current) => snap.HasValue && snap.Value.SnapItem != null ? snap.Value.SnapItem : current)
                .DistinctUntilChanged()
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<int> _targetItemIndex;
    public IReadOnlyReactiveProperty<int> TargetItemIndex
    {
        get
        {
            return _targetItemIndex ?? (_targetItemIndex =
                TargetItemTransform
                    .CombineLatest(CurrentItemIndex, (target, curIndex) => target != null ? IndexOf(target, curIndex) : curIndex)
                    .Select(x => Mathf.Max(0, x))
                    .DistinctUntilChanged()
                    .Track()
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this)
            );
        }
    }

    private IReadOnlyReactiveProperty<float> _scrollRange;
    public IReadOnlyReactiveProperty<float> ScrollRange
    {
        get
        {
            return _scrollRange ?? (_scrollRange =
                this.ObserveEveryValueChanged(x => x.CalculateScrollRange())
                    .Track().ToReadOnlyReactiveProperty().AddTo(this)
            );
        }
    }

    private RectTransform GetSnappedTransform(RectTransform container, float offset = 0f) {
        var worldCenter = GetWorldCenter((RectTransform)ScrollRect.transform, Vertical.Value);
        // The offset shifts every item's centre before comparing, so a predicted travel distance
        // selects the item that will be centred after the move. An empty container yields null.
        return container.transform.Cast<RectTransform>().OrderBy(x => Mathf.Abs(GetWorldCenter(x, Vertical.Value) + offset - worldCenter)).FirstOrDefault();
    }

    private float CalculateScrollRange() {
        // The range is how far the content can move: content span minus viewport span, clamped at
        // 0 when the content fits. For example, 1500 - 500 = 1000.
        return ItemContainer == null || ScrollRect == null ? 0f : Mathf.Max(0, GetWorldSpan(ItemContainer, Vertical.Value) - GetWorldSpan((RectTransform)ScrollRect.transform, Vertical.Value));
    }
    public float CalculateOffset(RectTransform itemTransform) {
        return ItemContainer == null || ScrollRect == null || itemTransform == null ? 0f : GetWorldCenter(itemTransform, Vertical.Value) - GetWorldCenter((RectTransform)ScrollRect.transform, Vertical.Value);
    }
    public float CalculateNormalizedOffset(RectTransform itemTransform) {
        var scrollRange = CalculateScrollRange();
        var offset = CalculateOffset(itemTransform);
        // With a range of 1000 and an offset of 250, the result is 0.25. A zero range gives 0,
        // which avoids dividing by zero.
        return scrollRange > 0 && offset != 0 ? offset / scrollRange : 0;
    }

    /// <summary>
    /// A single shared buffer is reused by every corner query, so each result must be read before
    /// the next Get*Corners call.
    /// </summary>
    private static Vector3[] CORNERS = new Vector3[4];
    public static float GetWorldCenter(RectTransform rt, bool vertical) {
        rt.GetWorldCorners(CORNERS);
        return GetCenter(ref CORNERS, vertical);
    }
    public static float GetLocalCenter(RectTransform rt, bool vertical) {
        rt.GetLocalCorners(CORNERS);
        return GetCenter(ref CORNERS, vertical);
    }
    public static float GetWorldSpan(RectTransform rt, bool vertical) {
        rt.GetWorldCorners(CORNERS);
        return GetSpan(ref CORNERS, vertical);
    }
    public static float GetLocalSpan(RectTransform rt, bool vertical) {
        rt.GetLocalCorners(CORNERS);
        return GetSpan(ref CORNERS, vertical);
    }
    private static float GetCenter(ref Vector3[] corners, bool vertical) {
        // Unity returns corners as bottom-left, top-left, top-right, bottom-right. So 0 and 1
        // share x but differ in y, and 0 and 2 differ in x.
        return (vertical ? corners[0].y + corners[1].y : corners[0].x + corners[2].x) / 2f;
    }
    private static float GetSpan(ref Vector3[] corners, bool vertical) {
        return Mathf.Abs(vertical ? corners[1].y - corners[0].y : corners[2].x - corners[0].x);
    }
    private static float CalculateTravel(float velocity, float decelerationRate) {
        return velocity * decelerationRate;
    }
    private static float CalculateVelocity(float initialVelocity, float decelerationRate, float elapsedTime) {
        return initialVelocity * Mathf.Pow(decelerationRate, elapsedTime);
    }

    /// <summary>
    /// Moves the list to its start and sets up the reactive bindings.
    /// </summary>
    void Awake() {
        // 1 is the top of a vertical list (and the right end of a horizontal one) in Unity's
        // normalized position.
        SetNormalizedPosition(1f);

        AwakeReactive();
    }

    protected virtual void AwakeReactive()
    {
        // Skip(1) drops the initial false, so only a real drag release (or pointer down) starts a
        // snap. With AutoSnap off, a release clears any snap.
        this.Dragging.Skip(1).Where(x => !x).Select(x => AutoSnap.Value ? (SnapData?)new SnapData(this) : null).Track().Subscribe(x => _currentSnap.Value = x).AddTo(this);
        // The snapped position is driven only while not dragging, so the user's drag is never
        // overridden mid-gesture.
        Observable.EveryUpdate().Where(x => !Dragging.Value).Select(x => CurrentSnap.Value).Where(x => x.HasValue).Select(x => x.Value).Select(x => x.CurrentNormalizedPosition).DistinctUntilChanged().Track().Subscribe(x => SetNormalizedPosition(x)).AddTo(this);

        Observable.Merge(Observable.Return(Unit.Default), this.ItemContainer.OnTransformChildrenChangedAsObservable())
            .CombineLatest(
                ClickSelection,
                (changed, add) => this.ItemContainer.Cast<Transform>().Select(x => UniRx.Tuple.Create(add, x))
            )
            .SelectMany(
                x => x
            ).Where(
                x => (x.Item2.GetComponent<SnapScrollListItemClickSelection>() != null && x.Item2.GetComponent<SnapScrollListItemClickSelection>().enabled) != x.Item1
            ).Track().Subscribe(
                x => {
                    if (x.Item1) {
                        if (x.Item2.GetComponent<SnapScrollListItemClickSelection>() == null)
                        {
                            x.Item2.gameObject.AddComponent<SnapScrollListItemClickSelection>();
                        }
                        else
                        {
                            x.Item2.gameObject.GetComponent<SnapScrollListItemClickSelection>().enabled = true;
                        }
                    }
                    else
                    {
                        x.Item2.GetComponent<SnapScrollListItemClickSelection>().enabled = false;
                    }
                }
            ).AddTo(this);
    }

    public void SetNormalizedPosition(float position) {
        if (ScrollRect == null) {
            return;
        }

        if (Vertical.Value) {
            ScrollRect.verticalNormalizedPosition = position;
        } else {
            ScrollRect.horizontalNormalizedPosition = position;
        }
    }

    /// <summary>
    /// Sets the destination snap point to the item nearest the predicted travel position.
    /// </summary>
    public void Snap() {
        _currentSnap.Value = new SnapData(this);
    }
    public void SnapImmediate()
    {
        _currentSnap.Value = new SnapData(this, true);
    }
    /// <summary>
    /// Sets the destination snap point to the item at a given position.
    /// </summary>
    public void Snap(int position, bool immediate = false) {
        // The position counts active children only. An index past the end gives null, which snaps
        // along the fling instead of to an item.
        Snap(ItemContainer.Cast<Transform>().Where(x => x.gameObject.activeSelf).Skip(position).FirstOrDefault() as RectTransform, immediate);
    }
    /// <summary>
    /// Sets the destination snap point to a given RectTransform.
    /// </summary>
    public void Snap(RectTransform item, bool immediate = false) {
        _currentSnap.Value = new SnapData(this, item, immediate);
    }

    /// <summary>
    /// Clears the destination snap point.
    /// </summary>
    public void AbortSnap() {
        _currentSnap.Value = null;
    }

    /// <summary>
    /// Returns index of a given transform within the parent container and of a given transform.
    /// </summary>
    /// <param name="transform">The transform from which to derive an index value.</param>
    /// <param name="fallback">The index to result in the even the given transform is not a child of the parent container.</param>
    /// <param name="activeOnly">If set, indexing only takes active transforms into account.</param>
    /// <returns>The index of the given transform in the parent's list of children if it is a child and either its game object is active or active only is false, fallback otherwise.</returns>
    private static int IndexOf(Transform transform, int fallback = -1, bool activeOnly = true) {
        var index = fallback;
        var v = 0;
        // Only active siblings are counted, so the index matches Snap(int). The transform must
        // have a parent. If it is not found, the fallback is returned.
        foreach (var rectTransform in transform.parent.Cast<RectTransform>().ToList().Where(x => !activeOnly || x.gameObject.activeSelf)) {
            index = rectTransform == transform ? v : index;
            v++;
        }

        return index;
    }
}
