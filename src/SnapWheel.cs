/*
 * Drives a UI wheel that the user spins by dragging and that settles on one of SnapSteps evenly
 * spaced slots. Pointer streams on TouchSource feed lazily built reactive properties (Touching,
 * TargetAngle, LastTouch), which StartReactive turns into the rotation of m_target while dragging.
 * On release a SnapData is stored in _currentSnap, and a per-frame loop rotates m_target along it
 * until the next touch. A separate Update/FixedUpdate pair estimates AngularVelocity, which sets
 * how far a release throws the wheel. Each lazy property is built once on first read and is
 * disposed with the component.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SnapWheel : MonoBehaviour
{
    public const float SNAP_DURATION_DEFAULT = 1;

    /// <summary>
    /// Indexed by slot (modulo SnapSteps): a non-null entry moves the final angle by that many
    /// half-slots; slots beyond the array get no offset.
    /// </summary>
    public readonly int?[] SnapSpans = {-1, null, null, null};
    /// <summary>
    /// Indexed by slot: a non-null entry replaces the rounded slot with that slot before the angle
    /// is computed.
    /// </summary>
    public readonly int?[] SnapPositions = {null, null, null, 0};

    public RectTransform m_target = null;
    public Selectable m_touchSource = null;

    public IntReactiveProperty SnapSteps = new IntReactiveProperty(4);
    public FloatReactiveProperty DeadZoneRadiusInner = new FloatReactiveProperty(8);
    public FloatReactiveProperty DeadZoneRadiusOuter = new FloatReactiveProperty(64);
    public FloatReactiveProperty AngularVelocityFilterAlpha = new FloatReactiveProperty(0.75f);
    public FloatReactiveProperty DecelerationRate = new FloatReactiveProperty(0.135f);
    public FloatReactiveProperty SnapDuration = new FloatReactiveProperty(SNAP_DURATION_DEFAULT);
    public BoolReactiveProperty AutoSnap = new BoolReactiveProperty(true);
    public BoolReactiveProperty TapRotate = new BoolReactiveProperty(true);

    public Selectable TouchSource => m_touchSource != null ? m_touchSource : GetComponent<Selectable>();
    public RectTransform TouchRect => TouchSource.transform as RectTransform;
    private readonly ReactiveProperty<float> _targetAngle = new ReactiveProperty<float>();
    private readonly FloatReactiveProperty _angularVelocity = new FloatReactiveProperty();
    private ReactiveProperty<SnapData?> _currentSnap = new ReactiveProperty<SnapData?>();
    
    private IReadOnlyReactiveProperty<float> _radius;
    private IReadOnlyReactiveProperty<bool> _enabled;
    private IReadOnlyReactiveProperty<float> _currentRotation;
    private IReadOnlyReactiveProperty<bool> _touching;
    private IReadOnlyReactiveProperty<float> _startRotation;
    private IReadOnlyReactiveProperty<float> _startTouchAngle;
    private IReadOnlyReactiveProperty<Vector2> _lastTouch;
    private IReadOnlyReactiveProperty<float> _lastTouchAngle;
    private IReadOnlyReactiveProperty<float> _targetAngleRO;
    public IReadOnlyReactiveProperty<float> _angularVelocityRO;
    private IReadOnlyReactiveProperty<SnapData?> _currentSnapRO;
    private IReadOnlyReactiveProperty<bool> _snapping;
    private IReadOnlyReactiveProperty<int> _currentItem;
    private IReadOnlyReactiveProperty<int> _targetItem;
    private IReadOnlyReactiveProperty<float> _targetRotation;

    /// <summary>
    /// One snap animation, fixed at creation: start angle, target, launch velocity and timing, all
    /// in degrees.
    /// </summary>
    public struct SnapData
    {
        public float Time { get; private set; }
        public float Origin { get; private set; }
        public float Target { get; private set; }
        public float InitialVelocity { get; private set; }
        public float DecelerationRate { get; private set; }
        public float SnapVelocity { get; private set; }
        public float SnapDuration { get; private set; }
        public bool Immediate { get; private set; }
        
        /// <summary>
        /// Throws from the current rotation by the distance the current angular velocity covers
        /// (radians converted to degrees, times DecelerationRate), then snaps it.
        /// </summary>
        public SnapData(SnapWheel wheel) 
            : this(wheel, wheel.CurrentRotation.Value + CalculateTravel(wheel.AngularVelocity.Value * Mathf.Rad2Deg, wheel.DecelerationRate.Value))
        {}

        public SnapData(SnapWheel wheel, float targetRotation, bool snap = true, bool immedate = false)
        {
            // When snapping, the raw target is rounded to a slot and then remapped and offset by
            // SnapPositions and SnapSpans.
            if (snap)
            {
                var angleOffset = targetRotation;
                angleOffset = wheel.GetSnappedAngle(angleOffset);
                targetRotation = GetSnapSpannedRotation(angleOffset, wheel);
            }

            // An immediate snap is back-dated by SnapDuration, so the elapsed time is already past
            // the blend window.
            Time = UnityEngine.Time.time - (immedate ? wheel.SnapDuration.Value : 0);
            Origin = wheel.CurrentRotation.Value;
            Target = targetRotation;
            InitialVelocity = -wheel.AngularVelocity.Value * Mathf.Rad2Deg;
            DecelerationRate = wheel.DecelerationRate.Value;
            SnapDuration = wheel.SnapDuration.Value;

            var angleToTarget = Mathf.DeltaAngle(Origin, Target);
            // Chosen so that -SnapVelocity * DecelerationRate equals the shortest signed distance
            // to Target: origin 10, target 90, rate 0.135 gives a distance of 80 and SnapVelocity
            // of about -592.6.
            SnapVelocity = -angleToTarget / DecelerationRate;
            Immediate = immedate;
        }

        internal static float GetSnapSpannedRotation(float targetRotation, SnapWheel wheel)
        {
            var anglePerItem = 360.0f / wheel.SnapSteps.Value;
            var snapOffset = Mathf.RoundToInt(targetRotation / anglePerItem);
            // The double modulo maps a negative slot into 0..SnapSteps-1; with 4 steps, slot -1
            // reads index 3.
            snapOffset = wheel.SnapPositions.Skip((snapOffset % wheel.SnapSteps.Value + wheel.SnapSteps.Value) % wheel.SnapSteps.Value).FirstOrDefault() ?? snapOffset;
            targetRotation = anglePerItem * snapOffset;
            snapOffset = (snapOffset % wheel.SnapSteps.Value + wheel.SnapSteps.Value) % wheel.SnapSteps.Value;
            // Example with 4 steps (90 degrees each): 270 rounds to slot 3, SnapPositions[3] turns
            // it into 0, SnapSpans[0] adds -1 half-slot, giving -45; 90 stays 90 because both
            // entries for slot 1 are null.
            var spanSize = wheel.SnapSpans.Skip(snapOffset).FirstOrDefault() ?? 0;
            var spanRotation = anglePerItem / 2 * spanSize;
            targetRotation += spanRotation;
            return targetRotation;
        }

        /// <summary>
        /// Exponential decay of the launch velocity over the time since creation.
        /// </summary>
        public float CurrentVelocity => CalculateVelocity(InitialVelocity, DecelerationRate, UnityEngine.Time.time - Time);

        public float CurrentPosition
        {
            get 
            {
                float travel;
                if (Immediate)
                {
                    // Lands exactly on Origin plus the signed distance, which is Target modulo
                    // 360.
                    travel = -SnapVelocity * DecelerationRate;
                }
                else
                {
                    var passedTime = UnityEngine.Time.time - Time;
                    // The velocity used blends from the throw velocity to SnapVelocity over
                    // SnapDuration.
                    var lerped = Mathf.SmoothStep(InitialVelocity, SnapVelocity, Mathf.Clamp01(passedTime / SnapDuration));
                    // At passedTime 0 the two terms cancel, so motion starts at Origin; as time
                    // grows the first term falls to zero and the travel approaches -lerped *
                    // DecelerationRate, which equals the distance to Target once the blend has
                    // finished.
                    travel = lerped * Mathf.Pow(DecelerationRate, passedTime + 1) / (passedTime + 1) - lerped * DecelerationRate;
                }
                return Origin + travel;
            }
        }
    }
    /// <summary>
    /// Half the larger side of the touch rect, seeded at once and recomputed whenever its
    /// dimensions change; it is the radius of the circle that accepts touches.
    /// </summary>
    public IReadOnlyReactiveProperty<float> Radius => _radius ?? (_radius = LeakTrackingRx.Track(Observable.Merge(
        Observable.Return(Unit.Default),
        TouchSource.OnRectTransformDimensionsChangeAsObservable()
    ).Select(_ => Mathf.Max(TouchRect.rect.width, TouchRect.rect.height) / 2)).ToReadOnlyReactiveProperty().AddTo(this));

    public Canvas Canvas => transform.GetAncestors().Select(x => x.GetComponent<Canvas>()).FirstOrDefault(x => x != null);

    /// <summary>
    /// Seeded with the current enabled flag, then follows enable and disable events.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Enabled => _enabled ?? (_enabled = LeakTrackingRx.Track(Observable.Merge(
        Observable.Return(enabled),
        this.OnEnableAsObservable().Select(_ => true),
        this.OnDisableAsObservable().Select(_ => false)
    )).ToReadOnlyReactiveProperty().AddTo(this));

    public IReadOnlyReactiveProperty<float> CurrentRotation => _currentRotation ?? (_currentRotation = LeakTrackingRx.Track(this.ObserveEveryValueChanged(x => x.m_target.localEulerAngles.z)).ToReadOnlyReactiveProperty().AddTo(this));

    /// <summary>
    /// Becomes true only for a pointer-down inside the Radius circle around the touch rect's pivot
    /// while the component is enabled; pointer-up or disabling the component sets it back to false.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Touching => _touching ?? ( _touching = LeakTrackingRx.Track(Observable.Merge(
        Observable.Return(false),
        TouchSource.OnPointerDownAsObservable().Where(x => enabled).Select(x => ScreenToLocalPosition(x.position)).Where(x => x.magnitude < Radius.Value).Select(x => true),
        Enabled.Where(x => !x).AsUnitObservable().Merge(TouchSource.OnPointerUpAsObservable().AsUnitObservable()).Select(x => false)
    )).ToReadOnlyReactiveProperty().AddTo(this));

    /// <summary>
    /// The Return(true) records the rotation at subscription time; after that, each touch start
    /// records the z rotation the drag is measured from.
    /// </summary>
    public IReadOnlyReactiveProperty<float> StartRotation => _startRotation ?? (_startRotation = LeakTrackingRx.Track(Observable.Merge(Observable.Return(true), Touching).Where(x => x).Select(x => m_target.localEulerAngles.z)).ToReadOnlyReactiveProperty().AddTo(this));

    /// <summary>
    /// Angle in radians of the accepted pointer-down, using the same filters as Touching.
    /// </summary>
    public IReadOnlyReactiveProperty<float> StartTouchAngle => _startTouchAngle ?? (_startTouchAngle = LeakTrackingRx.Track(TouchSource.OnPointerDownAsObservable().Where(x => enabled).Select(x => ScreenToLocalPosition(x.position)).Where(x => x.magnitude < Radius.Value).Select(x => Mathf.Atan2(x.y, x.x))).ToReadOnlyReactiveProperty().AddTo(this));

    /// <summary>
    /// Polls the mouse position each frame while touching; Skip(1) drops the first combined value
    /// and non-touching states are filtered out, so the value keeps the last touched point.
    /// </summary>
    public IReadOnlyReactiveProperty<Vector2> LastTouch => _lastTouch ?? (_lastTouch = LeakTrackingRx.Track(Touching.CombineLatest(Observable.EveryUpdate().Select(x => Input.mousePosition).DistinctUntilChanged(), (touching, point) => !touching ? (Vector2?)null : new Vector2(point.x, point.y)).Skip(1).Where(x => x.HasValue).Select(x => x.Value).Select(x => ScreenToLocalPosition(x))).ToReadOnlyReactiveProperty().AddTo(this));

    public IReadOnlyReactiveProperty<float> LastTouchAngle => _lastTouchAngle ?? (_lastTouchAngle = LeakTrackingRx.Track(LastTouch.Select(x => Mathf.Atan2(x.y, x.x))).ToReadOnlyReactiveProperty().AddTo(this));

    public IReadOnlyReactiveProperty<float> TargetAngle
    {
        get
        {
            if (_targetAngleRO == null)
            {
                // Each new touch resets the smoothed angle to where the press landed, so the drag
                // starts with no jump.
                LeakTrackingRx.Track(StartTouchAngle)
                    .Subscribe(x => _targetAngle.Value = x)
                    .AddTo(this);
                LeakTrackingRx.Track(Observable.EveryFixedUpdate().Where(x => Touching.Value).Select(x => LastTouch.Value))
                    .Subscribe(x =>
                    {
                        // The dead-zone factor is 0 within DeadZoneRadiusInner of the centre and 1
                        // beyond DeadZoneRadiusOuter; raising it to the power 1/fixedDeltaTime
                        // makes intermediate radii follow the finger very weakly: at radius 36
                        // with defaults and a 0.02 s step, 0.87^50 is about 0.001.
                        var deadZoneFactor = Mathf.Clamp01(Mathf.Pow(Mathf.InverseLerp(DeadZoneRadiusInner.Value, DeadZoneRadiusOuter.Value, x.magnitude), 0.2f));
                        var lerpFactor = Mathf.Pow(deadZoneFactor, 1 / Time.fixedDeltaTime);
                        // LerpAngle works in degrees and takes the short way round; the result is
                        // stored back in radians.
                        _targetAngle.Value = Mathf.LerpAngle(_targetAngle.Value * Mathf.Rad2Deg, Mathf.Atan2(x.y, x.x) * Mathf.Rad2Deg, lerpFactor) * Mathf.Deg2Rad;
                    })
                    .AddTo(this);
                _targetAngleRO = LeakTrackingRx.Track(_targetAngle).ToReadOnlyReactiveProperty().AddTo(this);
            }
            return _targetAngleRO;
        }
    }

    public IReadOnlyReactiveProperty<float> AngularVelocity => _angularVelocityRO ?? (_angularVelocityRO = LeakTrackingRx.Track(_angularVelocity).ToReadOnlyReactiveProperty().AddTo(this));

    public IReadOnlyReactiveProperty<SnapData?> CurrentSnap => _currentSnapRO ?? (_currentSnapRO = LeakTrackingRx.Track(_currentSnap).ToReadOnlyReactiveProperty().AddTo(this));

    /// <summary>
    /// True whenever a SnapData is stored; it does not turn false when the animation finishes, only
    /// when AbortSnap clears it.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Snapping => _snapping ?? ( _snapping = LeakTrackingRx.Track(_currentSnap.Select(x => x != null).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));

    public IReadOnlyReactiveProperty<int> CurrentItem => _currentItem ?? ( _currentItem = LeakTrackingRx.Track(CurrentRotation.CombineLatest(SnapSteps, (rot, steps) => GetSnappedPosition(rot, steps)).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));

    /// <summary>
    /// Reports the slot the wheel is heading to: the snap target while one is stored, otherwise the
    /// current rotation.
    /// </summary>
    public IReadOnlyReactiveProperty<int> TargetItem => _targetItem ?? ( _targetItem = LeakTrackingRx.Track(CurrentRotation.CombineLatest(CurrentSnap, (rot, snap) => snap != null ? snap.Value.Target : rot).CombineLatest(SnapSteps, (rot, steps) => GetSnappedPosition(rot, steps)).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));

    public IReadOnlyReactiveProperty<float> TargetRotation => _targetRotation ?? ( _targetRotation = LeakTrackingRx.Track(CurrentRotation.CombineLatest(CurrentSnap, (rot, snap) => snap != null ? snap.Value.Target : rot).DistinctUntilChanged()).ToReadOnlyReactiveProperty().AddTo(this));


    void Start()
    {
        StartReactive();
    }

    protected virtual void StartReactive()
    {
        // While dragging, the wheel turns by the finger's angular change since the touch began,
        // added to the rotation at touch start.
        LeakTrackingRx.Track(TargetAngle.Where(x => Touching.Value)
            .Select(x => StartRotation.Value + ((x - StartTouchAngle.Value) * Mathf.Rad2Deg)))
            .Subscribe(x => m_target.localEulerAngles = (Vector3.forward * x))
            .AddTo(this);
        // Skip(1) ignores the initial false, so only a real release creates a snap; AutoSnap false
        // keeps the projected angle without rounding it to a slot.
        LeakTrackingRx.Track(Touching.Skip(1).Where(x => !x).Select(x => new SnapData(this, CurrentRotation.Value + CalculateTravel(AngularVelocity.Value * Mathf.Rad2Deg, DecelerationRate.Value), AutoSnap.Value)))
            .Subscribe(x => _currentSnap.Value = x)
            .AddTo(this);

        // A tap converts its position to an angle relative to the current rotation and then to a
        // slot index.
        LeakTrackingRx.Track(TouchSource.OnPointerClickAsObservable().Where(x => TapRotate.Value)
            .Select(x => x.position)
            .Select(x => ScreenToLocalPosition(x))
            .Select(x => Mathf.Atan2(x.y, x.x))
            .Select(x => x * Mathf.Rad2Deg - CurrentRotation.Value)
            .Select(x => this.GetSnappedPosition(x))
            .DelayFrame(1)
            .Where(x => CurrentSnap.Value != null && 0 == Mathf.DeltaAngle(GetSnappedAngle(SnapData.GetSnapSpannedRotation(GetSnappedAngle(StartRotation.Value), this)), GetSnappedAngle(CurrentSnap.Value.Value.Target))))
            .Subscribe(x => Snap(x))
            .AddTo(this);

        // Outside a touch, the stored snap is sampled every frame and written to m_target, so a
        // new touch takes over immediately.
        LeakTrackingRx.Track(Observable.EveryUpdate().Where(x => !Touching.Value)
            .Select(x => CurrentSnap.Value)
            .Where(x => x.HasValue)
            .Select(x => x.Value)
            .Select(x => x.CurrentPosition))
            .Subscribe(x => m_target.localEulerAngles = (Vector3.forward * x))
            .AddTo(this);

        InitAngularVelocityFilter();
    }

    /// <summary>
    /// Update accumulates the raw change of TargetAngle (radians) and elapsed time during a touch;
    /// FixedUpdate turns the totals into a rate and smooths it. The first touched frame only
    /// records the angle, so no step is counted across the press.
    /// </summary>
    protected virtual void InitAngularVelocityFilter()
    {
        var _prevTouching = false;
        var _prevTargetAngle = 0f;
        var _cumulativeAngleOffset = 0f;
        var _deltaTime = 0f;
        var _targetAngularVelocity = 0f;
        LeakTrackingRx.Track(Observable.EveryUpdate()).Subscribe(x =>
        {
            if (Touching.Value)
            {
                if (!_prevTouching)
                {
                    _prevTargetAngle = TargetAngle.Value;
                }
                else
                {
                    _cumulativeAngleOffset += TargetAngle.Value - _prevTargetAngle;
                    _deltaTime += Time.deltaTime;
                }
            }
            else
            {
                // Outside a touch the pending totals and target rate are cleared, so the filtered
                // velocity decays toward zero.
                _targetAngularVelocity = 0;
                _cumulativeAngleOffset = 0;
                _deltaTime = 0;
            }
            _prevTouching = Touching.Value;
            _prevTargetAngle = TargetAngle.Value;
        }).AddTo(this);
        LeakTrackingRx.Track(Observable.EveryFixedUpdate()).Subscribe(x =>
        {
            if (_deltaTime > 0)
            {
                // Averages over every Update since the last FixedUpdate; with no new time the
                // previous rate is kept.
                _targetAngularVelocity = _cumulativeAngleOffset / _deltaTime;
                _deltaTime = 0;
                _cumulativeAngleOffset = 0;
            }
            // Lerp(target, current, alpha) keeps alpha of the old value each step: target 4,
            // current 0, alpha 0.75 gives 1.
            _angularVelocity.Value = Mathf.Lerp(_targetAngularVelocity, _angularVelocity.Value, AngularVelocityFilterAlpha.Value);
        }).AddTo(this);
    }

    Vector2 ScreenToLocalPosition(Vector2 screenPoint)
    {
        var localPoint = Vector2.zero;
        var c = Canvas;
        // Screen Space Overlay canvases must pass a null camera; other modes use the canvas
        // camera.
        var camera = c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
        // The result is relative to the touch rect's pivot, which the radius and angle checks
        // treat as the wheel centre.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(TouchRect, screenPoint, camera, out localPoint);
        return localPoint;
    }

    private float GetSnappedAngle(float angle)
    {
        var anglePerItem = 360.0f / SnapSteps.Value;
        // With 4 steps, 130 degrees becomes 90 and 140 becomes 180.
        angle = anglePerItem * Mathf.Round(angle / anglePerItem);
        return angle;
    }

    private int GetSnappedPosition(float angle)
    {
        return GetSnappedPosition(angle, SnapSteps.Value);
    }

    private static int GetSnappedPosition(float angle, int steps)
    {
        // Adding steps * 100 keeps the left operand positive for angles down to -100 turns: -90
        // degrees with 4 steps gives -1 + 400, so item 3.
        return (Mathf.RoundToInt(angle / 360.0f * steps) + steps * 100) % steps;
    }

    public void Snap()
    {
        _currentSnap.Value = new SnapData(this);
    }

    public void Snap(int item, bool immediate = false)
    {
        // The item's angle is negated before snapping: item 1 with 4 steps starts as -90, which
        // the default SnapPositions and SnapSpans turn into -45.
        _currentSnap.Value = new SnapData(this, -GetSnappedAngle(item * 360f / SnapSteps.Value), true, immediate);
        if (immediate)
        {
            // An immediate snap is applied at once instead of waiting for the next per-frame
            // update.
            m_target.localEulerAngles = Vector3.forward * _currentSnap.Value.Value.CurrentPosition;
        }
    }

    public void AbortSnap()
    {
        _currentSnap.Value = null;
    }

    private static float CalculateTravel(float velocity, float decelerationRate)
    {
        // A linear projection of the throw distance: 400 degrees per second with rate 0.135
        // travels 54 degrees.
        return velocity * decelerationRate;
    }

    private static float CalculateVelocity(float initialVelocity, float decelerationRate, float elapsedTime)
    {
        // With rate 0.135, one second later the velocity is 13.5% of the initial one.
        return initialVelocity * Mathf.Pow(decelerationRate, elapsedTime);
    }

}
