/*
 * Turns pointer or touch motion into a smoothed velocity-like vector. Update adds up position
 * change and elapsed time while a touch is active but not down, and FixedUpdate turns that sum
 * into a scaled target and blends the published vector toward it. The lazy properties publish the
 * vector and its magnitude and squared magnitude, disposed with this component.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Diag = System.Diagnostics;

public class ReactiveTouchLowPassFilter : MonoBehaviour
{
    public ReactiveTouch reactiveTouch;
    private float _deltaTime;
    private Vector2 _prevMousePosition;
    private Vector2 _mouseOffset;
    private Vector2 _currentTarget;
    public float vectorScaleFactor = 0.1f;
    /// <summary>
    /// Weight kept from the previous vector in each fixed step: at 0.82 the vector keeps 82% of its
    /// old value and moves 18% toward the target.
    /// </summary>
    public float lowPassFilterAlpha = 0.82f;

    private readonly Vector2ReactiveProperty _currentVector = new Vector2ReactiveProperty();

    public IReadOnlyReactiveProperty<Vector2> _currentVectorRO;

    public IReadOnlyReactiveProperty<Vector2> Vector
    {
        get
        {
            if (_currentVectorRO == null)
                _currentVectorRO = _currentVector.Track().ToReadOnlyReactiveProperty().AddTo(this);
            return _currentVectorRO;
        }
    }

    public IReadOnlyReactiveProperty<float> _magnitude;

    public IReadOnlyReactiveProperty<float> Magnitude
    {
        get
        {
            if (_magnitude == null)
                _magnitude = Vector.DistinctUntilChanged().Select(x => x.magnitude).Track().ToReadOnlyReactiveProperty().AddTo(this);
            return _magnitude;
        }
    }

    public IReadOnlyReactiveProperty<float> _magnitudeSqr;

    public IReadOnlyReactiveProperty<float> MagnitudeSqr
    {
        get
        {
            if (_magnitudeSqr == null)
                _magnitudeSqr = Vector.DistinctUntilChanged().Select(x => x.sqrMagnitude).Track()
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this);
            return _magnitudeSqr;
        }
    }

    private void Update()
    {
        var pos = reactiveTouch.CurrentPosition.Value ?? reactiveTouch.LastPosition.Value;
        // Motion is not added on a down frame, but the previous position is still updated below.
        if (reactiveTouch.AnyActive.Value && !reactiveTouch.AnyDown.Value) {
            _deltaTime += Time.deltaTime;
            _mouseOffset += pos - _prevMousePosition;
        } else {
            // With no qualifying touch, the target is zero, so the vector decays toward zero.
            _currentTarget = Vector3.zero;
        }
        _prevMousePosition = pos;
    }

    void FixedUpdate()
    {
        if (_deltaTime > 0f) {
            // Example: an offset of (10,0) over 0.02 seconds with scale 0.1 gives a target of
            // (50,0).
            _currentTarget = _mouseOffset / _deltaTime * vectorScaleFactor;
            _deltaTime = 0f;
            _mouseOffset = Vector3.zero;
        }

        _currentVector.Value = Vector3.Lerp(_currentTarget, _currentVector.Value, lowPassFilterAlpha);
    }
}
