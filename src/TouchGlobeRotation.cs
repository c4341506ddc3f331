/*
 * Rotates this object like a grabbed globe in response to touch or pointer input, built as a chain
 * of reactive properties that are each created on first access and then cached. When a press
 * begins, TrackStartPosition casts a ray from the screen point to find a grab point on the model
 * or on a helper sphere collider. That grab point gives the start normal, the grab radius and the
 * starting rotation. While the touch stays active, TrackCurrentPosition projects the pointer onto
 * that sphere, and the rotation between the start and current normals, multiplied by
 * TrackCurrentScale, gives a target rotation. Each fixed update filters the step toward that
 * target into RotationVelocity and applies it, so the spin decays toward identity after release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

/// <summary>
/// Unity rejects a second instance of this component on the same GameObject.
/// </summary>
[DisallowMultipleComponent]
public class TouchGlobeRotation : ReactiveTouch
{
    /// <summary>
    /// Weight kept from the previous velocity in each fixed-step blend: 85% old velocity, 15% new
    /// step.
    /// </summary>
    private const float ORBIT_FILTER_ALPHA = 0.85f;
    /// <summary>
    /// Fraction of the remaining rotation toward the target taken as the new step each fixed
    /// update.
    /// </summary>
    private const float ORBIT_VELOCITY_FILTER_ALPHA = 0.2f;
    private const float ORBIT_Z_FILTER_ALPHA = 0.6f;

    /// <summary>
    /// When true, colliders on children that have a MeshFilter are force-enabled for the grab
    /// raycast and then restored. This lets model parts that are currently disabled still be
    /// grabbed.
    /// </summary>
    public bool checkDisabledColliders;

    //Disabled colliders cache between frames
    Dictionary<Collider, bool> _colliderEnabledCache;

    /// <summary>
    /// Helper sphere added lazily by whichever of GlobeRadius or TrackStartPosition runs first. It
    /// is left disabled except around its own raycasts, its radius is rewritten in local units, and
    /// it is destroyed in OnDestroy.
    /// </summary>
    SphereCollider _trackCollider;
    /// <summary>
    /// Optional; the Camera property falls back to Camera.main when this is unset.
    /// </summary>
    public Camera m_camera;

    public IReadOnlyReactiveProperty<bool> RotationAllowed
    {
        get
        {
            // True only when AllowRotation is set and either a single touch is active or
            // RotateDuringMultitouch is set. For example, two fingers with RotateDuringMultitouch
            // false gives false.
            return _rotationAllowed ?? (_rotationAllowed =
                Observable.CombineLatest(
                    AllowRotation,
                    Observable.CombineLatest(
                        MultiTouching,
                        RotateDuringMultitouch,
                        (mt, allow)=> !mt || allow),
                    (explicitallow, mtallow)=> explicitallow && mtallow)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<bool> _rotationAllowed;
    public BoolReactiveProperty RotateDuringMultitouch = new BoolReactiveProperty(false);
    public BoolReactiveProperty AllowRotation = new BoolReactiveProperty(true);

    public FloatReactiveProperty MinimumGlobeRadius = new FloatReactiveProperty(0.25f);
    public FloatReactiveProperty RotationScale = new FloatReactiveProperty(1);

    public IReadOnlyReactiveProperty<float?> TrackingRadius
    {
        get
        {
            // Distance of the grab point from the center while any touch is active, and null
            // otherwise.
            return _TrackingRadius ?? (_TrackingRadius =
                AnyActive
                .CombineLatest(TrackStartRadius, (active, radius) => active ? radius : null)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<float?> _TrackingRadius;

    public IReadOnlyReactiveProperty<bool> Tracking
    {
        get
        {
            // True exactly when TrackingRadius carries a value.
            return _Tracking ?? (_Tracking =
                TrackingRadius
                .Select(x => x.HasValue)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<bool> _Tracking;

    public IReadOnlyReactiveProperty<Vector3?> TrackStartPosition
    {
        get
        {
            // Presses with no position are filtered out before the radii are combined. Because of
            // CombineLatest, a new radius value re-runs the lambda with the last pressed point.
            return _TrackStartPosition ?? (_TrackStartPosition =
                AnyDown
                .CombineLatest(CurrentPosition, (down, pos) => down ? pos : null)
                .Where(x => x.HasValue)
                .Select(x => x.Value)
                .CombineLatest(
                    new[] {
                        WorldMinimumGlobeRadius,
                        WorldScreenGlobeRadius
                    }.CombineLatest(),
                    (pt, radii) => {
                        // A press over a matching UI element produces null, so no grab starts.
                        if (IsOverUIElement(pt, inclusiveUI, includeUI, excludeUI))
                        {
                            return null;
                        }
                        // The radii arrive in the order of the array above: the minimum radius
                        // first, then the screen radius.
                        var minRadius = radii[0];
                        var screenRadius = radii[1];

                        var wpt = Camera.ScreenPointToRay(pt);

                        if (_trackCollider == null)
                            _trackCollider = gameObject.AddComponent<SphereCollider>();

                        // Converts the world radius into the collider's local radius by
                        // inverse-transforming a world up vector. With a uniform scale of 2, a
                        // world radius of 1 becomes a local radius of 0.5.
                        _trackCollider.radius = transform.InverseTransformVector(Vector3.up * minRadius).magnitude;
                        _trackCollider.enabled = true;
                        // Records each collider's enabled state and then enables them all, so the
                        // raycast can hit model parts; the state is restored right after the
                        // raycast.
                        if (checkDisabledColliders) {
                            var collidersList =
                                GetComponentsInChildren<MeshFilter>().AsSafeEnumerable().Select(y => y.GetComponent<Collider>())
                                                                                     .Where(y => y != null)
                                                                                     .ToArray();

                            if (_colliderEnabledCache == null) {
                                _colliderEnabledCache = collidersList.AsSafeEnumerable().ToDictionary(y => y, y => y.enabled);
                            } else {
                                _colliderEnabledCache.Clear();
                                collidersList.ToList().ForEach(y => _colliderEnabledCache.Add(y, y.enabled));
                            }

                            collidersList.ToList().ForEach(y => y.enabled = true);
                        }

                        RaycastHit hit;
                        // The press counts as a grab when the ray hits something for which
                        // GetAncestors yields a transform carrying ModelSegment, or when it hits
                        // the helper sphere itself.
                        var touched = Physics.Raycast(wpt, out hit) &&
                            (hit.transform.GetAncestors().FirstOrDefault(y => y.GetComponent<ModelSegment>()) != null ||
                            hit.transform == _trackCollider.transform);
                        if (checkDisabledColliders) {
                            _colliderEnabledCache.ToList().ForEach(y => y.Key.enabled = y.Value);
                        }

                        if (touched)
                        {
                            // Resizes the sphere so its surface passes through the hit point,
                            // making the grab radius equal to the distance from the center to that
                            // hit.
                            _trackCollider.radius = transform.InverseTransformVector(Vector3.up * Vector3.Distance(hit.point, transform.position)).magnitude;
                            RaycastHit hit2;
                            // Casts again against the resized sphere, limited to the first hit's
                            // distance; if the sphere is reached first its point wins, otherwise
                            // the original hit is used. Either way the collider is disabled before
                            // returning.
                            if (_trackCollider.Raycast(wpt, out hit2, hit.distance)) {
                                _trackCollider.enabled = false;
                                return (Vector3?)hit2.point;
                            } else {
                                _trackCollider.enabled = false;
                                return (Vector3?)hit.point;
                            }
                        }
                        else
                        {
                            //Figure out scale factor at depth of center of globe
                            var scale = Vector3.Distance(transform.position, wpt.GetPoint(Vector3.Distance(Camera.transform.position, transform.position))) / screenRadius;
                            // The radius becomes max(minRadius, RotationScale times the pointer's
                            // offset from the center at the center's depth). For example, an
                            // offset of 3 with RotationScale 1 and minRadius 1 gives a radius of
                            // 3. The ray origin is then pulled back by screenRadius so the ray
                            // starts well outside the sphere.
                            _trackCollider.radius = transform.InverseTransformVector(Mathf.Max(minRadius, scale * RotationScale.Value * screenRadius) * Vector3.up).magnitude;
                            //Figure out where a ray cast a far ways onto the primary globe collider will contact
                            wpt = new Ray(wpt.origin - wpt.direction * screenRadius, wpt.direction);
                            RaycastHit hit2;
                            // If this ray misses the sphere the result is null and no grab starts.
                            if (_trackCollider.Raycast(wpt, out hit2, float.MaxValue))
                            {
                                _trackCollider.enabled = false;
                                return (Vector3?)hit2.point;
                            }
                            _trackCollider.enabled = false;
                            return null;
                        }
                    })
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Vector3?> _TrackStartPosition;

    /// <summary>
    /// Unit vector from the center to the grab point.
    /// </summary>
    public IReadOnlyReactiveProperty<Vector3?> TrackStartNormal
    {
        get
        {
            return _TrackStartNormal ?? (_TrackStartNormal =
                TrackStartPosition
                .Select(x => x.HasValue ? (Vector3?)(x.Value - transform.position).normalized : null)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Vector3?> _TrackStartNormal;

    /// <summary>
    /// Grab radius, which feeds TrackingRadius and through it GlobeRadius.
    /// </summary>
    public IReadOnlyReactiveProperty<float?> TrackStartRadius
    {
        get
        {
            return _TrackStartRadius ?? (_TrackStartRadius =
                TrackStartPosition
                .Select(x => x.HasValue ? (float?)Vector3.Distance(x.Value, transform.position) : null)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<float?> _TrackStartRadius;

    /// <summary>
    /// Snapshot of the object's rotation taken whenever the start position emits.
    /// </summary>
    public IReadOnlyReactiveProperty<Quaternion?> TrackStartRotation
    {
        get
        {
            return _TrackStartRotation ?? (_TrackStartRotation =
                TrackStartPosition
                .Select(x => x.HasValue ? (Quaternion?)transform.rotation : null)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Quaternion?> _TrackStartRotation;

    public IReadOnlyReactiveProperty<Vector3?> TrackCurrentPosition
    {
        get
        {
            return _TrackCurrentPosition ?? (_TrackCurrentPosition =
                AnyActive.CombineLatest(CurrentPosition, (active, pos) => active && pos.HasValue ? pos : null)
                .CombineLatest(RotationAllowed.CombineLatest(SkipCurrentClick, (allowed, skip) => allowed && !skip),
                    (pos, allowed) => pos.HasValue && allowed ? (Vector2?)pos.Value : null)
                .Select(x => {

                        if (x.HasValue)
                        {
                            var wpt = Camera.ScreenPointToRay(x.Value);
                            // Pulls the ray origin back along its own direction so the ray begins
                            // outside the sphere.
                            wpt = new Ray(wpt.origin - wpt.direction * WorldScreenGlobeRadius.Value, wpt.direction);

                            RaycastHit hit;
                            bool touched;
                            // The helper is enabled only around this raycast; if it does not exist
                            // yet, the fallback below is used.
                            if (_trackCollider != null) {
                                _trackCollider.enabled = true;
                                touched = _trackCollider.Raycast(wpt, out hit, float.MaxValue);
                                _trackCollider.enabled = false;
                            } else {
                                touched = false;
                                hit = default(RaycastHit);
                            }
                            if (touched)
                            {
                                return (Vector3?)hit.point;
                            }
                            else
                            {
                                // On a miss, b is the tangent length from the ray origin to a
                                // sphere of GlobeRadius, and the point at that distance along the
                                // ray is used. For example, an origin 5 from the center with a
                                // radius of 3 gives b = 4.
                                var offset = transform.position - wpt.origin;

                                var b = Mathf.Sqrt(Vector3.Dot(offset, offset) - GlobeRadius.Value * GlobeRadius.Value);
                                return (Vector3?)wpt.GetPoint(b);
                            }
                        }
                        else
                        {
                            return null;
                        }
                    })
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Vector3?> _TrackCurrentPosition;

    /// <summary>
    /// Unit vector from the center to the current drag point.
    /// </summary>
    public IReadOnlyReactiveProperty<Vector3?> TrackCurrentNormal
    {
        get
        {
            return _TrackCurrentNormal ?? (_TrackCurrentNormal =
                TrackCurrentPosition
                .Select(x => x.HasValue ? (Vector3?)(x.Value - transform.position).normalized : null)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Vector3?> _TrackCurrentNormal;

    public IReadOnlyReactiveProperty<Quaternion?> TrackCurrentRotation
    {
        get
        {
            // Applies the start-to-current rotation scale times. Slerp clamps t to [0,1], so with
            // a scale of 2.5 the passes use t = 1, 1 and 0.5, giving 2.5 times the drag rotation.
            // The scale is at least 1, so at least one full pass is applied.
            return _TrackCurrentRotation ?? (_TrackCurrentRotation =
                TrackStartNormal.CombineLatest(TrackCurrentNormal,
                    (start, cur) => start.HasValue && cur.HasValue ? (Quaternion?)Quaternion.FromToRotation(start.Value, cur.Value) : null)
                    .CombineLatest(TrackCurrentScale, (rot, scale) => {
                    if (rot.HasValue && scale.HasValue) {
                        var normalizedRot = Quaternion.identity;
                        var stepCount = scale.Value;
                        while (stepCount > 0) {
                            normalizedRot *= Quaternion.Slerp(Quaternion.identity, rot.Value, stepCount);
                            stepCount--;
                        }
                        return (Quaternion?)normalizedRot;
                    } else {
                        return null;
                    }
                })
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Quaternion?> _TrackCurrentRotation;

    public IReadOnlyReactiveProperty<Quaternion?> TrackTargetRotation
    {
        get
        {
            // The target is the drag rotation applied in world space after the rotation held when
            // the grab began.
            return _TrackTargetRotation ?? (_TrackTargetRotation =
                TrackStartRotation
                .CombineLatest(TrackCurrentRotation, (start, cur)
                    => start.HasValue && cur.HasValue ? (Quaternion?)(cur.Value * start.Value) : null)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<Quaternion?> _TrackTargetRotation;

    /// <summary>
    /// Local rotation applied per fixed step; it is reset to identity on every emission of
    /// TrackStartPosition.
    /// </summary>
    private readonly QuaternionReactiveProperty RotationVelocity = new QuaternionReactiveProperty(Quaternion.identity);

    public IReadOnlyReactiveProperty<float?> TrackCurrentScale {
        get {
            // Polled every frame and emitted on change: max(1, current distance / GlobeRadius).
            // For example, a point 6 from the center with a radius of 3 gives 2. The result is
            // null when not tracking or when the radius is zero, which avoids a division by zero.
            return _TrackCurrentScale ?? (_TrackCurrentScale =
                this.ObserveEveryValueChanged(x => {
                    if (!Tracking.Value || GlobeRadius.Value == 0) {
                        return null;
                    } else {
                        return (float?)Mathf.Max(1, Vector3.Distance(TrackCurrentPosition.Value ?? transform.position, transform.position) / GlobeRadius.Value);
                    }
                })
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<float?> _TrackCurrentScale;

    public IReadOnlyReactiveProperty<float> WorldMinimumGlobeRadius
    {
        get
        {
            // Converts MinimumGlobeRadius, a fraction of (width + height) / 4 in pixels, into
            // world units at the center's depth. For 1920x1080 with 0.25 that is 187.5 px. The
            // value is frozen while any touch is active.
            return _WorldMinimumGlobeRadius ?? (_WorldMinimumGlobeRadius =
                this.ObserveEveryValueChanged(
                    x => {
                        var camdist = Vector3.Distance(transform.position, Camera.transform.position);
                        var screenDistance = (Camera.pixelWidth + Camera.pixelHeight) * 0.25f * MinimumGlobeRadius.Value;
                        var screenpos = Camera.WorldToScreenPoint(transform.position);
                        var ray = Camera.ScreenPointToRay(screenpos + Vector3.up * screenDistance);
                        return Vector3.Distance(transform.position, ray.GetPoint(camdist));
                    })
                .Where(x => !AnyActive.Value)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<float> _WorldMinimumGlobeRadius;

    public IReadOnlyReactiveProperty<float> WorldScreenGlobeRadius
    {
        get
        {
            // Half the larger screen dimension, 960 px for 1920x1080, in world units at the
            // center's depth; it is used as the distance rays are pulled back. The value is frozen
            // while any touch is active.
            return _WorldScreenGlobeRadius ?? (_WorldScreenGlobeRadius =
                this.ObserveEveryValueChanged(
                    x => {
                        var camdist = Vector3.Distance(transform.position, Camera.transform.position);
                        var screenDistance = Mathf.Max(Camera.pixelWidth, Camera.pixelHeight) * 0.5f;
                        var screenpos = Camera.WorldToScreenPoint(transform.position);
                        var ray = Camera.ScreenPointToRay(screenpos + Vector3.up * screenDistance);
                        return Vector3.Distance(transform.position, ray.GetPoint(camdist));
                    })
                .Where(x => !AnyActive.Value)
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<float> _WorldScreenGlobeRadius;

    public IReadOnlyReactiveProperty<float> GlobeRadius
    {
        get
        {
            // The largest of the minimum radius and the tracking radius. As a side effect it
            // resizes the helper sphere, creating it disabled if it does not exist.
            return _GlobeRadius ?? (_GlobeRadius =
                WorldMinimumGlobeRadius
                .CombineLatest(TrackingRadius, (min, track) => Mathf.Max(min, track.HasValue ? track.Value : min))
                .Do(
                    radius => {
                        if (_trackCollider == null) {
                            _trackCollider = gameObject.AddComponent<SphereCollider>();
                            _trackCollider.enabled = false;
                        }
                        _trackCollider.radius = transform.InverseTransformVector(Vector3.up * radius).magnitude;
                    })
                .Track()
                .ToReadOnlyReactiveProperty()
                .AddTo(this));
        }
    } IReadOnlyReactiveProperty<float> _GlobeRadius;

    protected Camera Camera
    {
        get { return m_camera != null ? m_camera : Camera.main; }
    }

    protected override void AwakeReactive()
    {
        base.AwakeReactive();
        // Subscribing here keeps the GlobeRadius chain and its collider resizing live even when
        // nothing else reads it.
        GlobeRadius.Track().Subscribe().AddTo(this);

        // Any new start emission, including null, clears the leftover spin.
        TrackStartPosition.Track().Subscribe(
            x => {
                RotationVelocity.Value = Quaternion.identity;
            })
            .AddTo(this);
    }

    protected override void StartReactive()
    {
        base.StartReactive();

        Observable.EveryFixedUpdate()
            .Select(x => TrackTargetRotation.Value)
            .Track()
            .Subscribe(
                x => {
                    // Expresses the target as a local delta from the current rotation and takes
                    // 20% of it; with no target the step is identity.
                    var rotation = x.HasValue ? Quaternion.Slerp(Quaternion.identity, Quaternion.Inverse(transform.rotation) * x.Value, ORBIT_VELOCITY_FILTER_ALPHA) : Quaternion.identity;
                    var oldVelocity = RotationVelocity.Value;
                    // Blends 15% of the new step with 85% of the old velocity, which smooths the
                    // motion and makes it decay after release.
                    RotationVelocity.Value = Quaternion.Slerp(rotation, oldVelocity, ORBIT_FILTER_ALPHA);
                    // Slerp clamps t, so a RotationScale above 1 applies the full velocity here
                    // and no more.
                    transform.rotation = transform.rotation * Quaternion.Slerp(Quaternion.identity, RotationVelocity.Value, RotationScale.Value);
                })
            .AddTo(this);
    }

    /// <summary>
    /// Removes the helper sphere this component added to its GameObject.
    /// </summary>
    void OnDestroy()
    {
        if (_trackCollider != null)
        {
            Destroy(_trackCollider);
        }
    }
}
