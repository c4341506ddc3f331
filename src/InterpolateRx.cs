/*
 * Turns a stream of target values into a per-frame stream that eases from the current value toward
 * each new target over a fixed duration, using Unity's Time.time as the clock. The float, vector
 * and quaternion overloads pass one-item Tuples through the generic Interpolate with a Lerp or
 * Slerp blender, then read Item1 back out. The shared core keeps per-subscription state: the last
 * settled value, the last emitted value and a list of in-flight targets. A per-frame loop blends
 * these targets in order and retires each one once its duration has passed.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public static class InterpolateRx
{
	/// <summary>
	/// Easing curves map progress in [0,1] to a blend weight. All three map 0 to 0, and LINEAR and
	/// SINE map 1 to 1.
	/// </summary>
	public static readonly Func<float, float> LINEAR = x => x;
	/// <summary>
	/// SINE starts and ends slowly: 0 gives 0, 0.5 gives 0.5 and 1 gives 1.
	/// </summary>
	public static readonly Func<float, float> SINE = x => 0.5f - 0.5f * Mathf.Cos(x * Mathf.PI); // 0.5 (1 + sin(PI(t - 0.5))
	public static readonly Func<float, float> ELASTIC = x => EaseOutElastic(x, 0.3f);

	public static float EaseOutElastic(float t, float p = 0.3f)
	{
		// With p = 0.3, t = 0 gives sin(-π/2) + 1 = 0. Near t = 1 the decaying 2^(-10t) factor
		// leaves about 1.0005, so the weight overshoots and swings around 1. A target at full
		// progress is assigned directly and never passed through this curve.
		return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - p / 4) * (2 * Mathf.PI) / p) + 1;
	}

	// for T = Tuple<float> and so on
	static IObservable<T> InterpolateInternal<T>(IObservable<T> source, Func<T, T, float, T> interpolator, float duration, Func<float, float> interpolation, T initialValue, bool useInitialValue) where T : class
	{
		IObservable<T> first;
		IObservable<T> remaining;
		// With an initial value, that value is emitted at once and every distinct source value
		// animates from it. Without one, the source's first value is emitted unchanged and only
		// later distinct values animate.
		if (useInitialValue)
		{
			first = Observable.Return(initialValue);
			remaining = source.DistinctUntilChanged();
		}
		else
		{
			first = source.Take(1);
			remaining = source.DistinctUntilChanged().Skip(1);
		}

		if (interpolation == null) interpolation = LINEAR;

		var resultTrajectory = Observable.Create<T>(observer =>
		{
			// Each subscription has its own composite, so one ending leaves the others running.
			var composite = new CompositeDisposable();
			// value is the last fully reached target and serves as the base each frame blends
			// from. prev is the last emitted value, used to suppress repeats. stack holds (start
			// time, target) pairs with the newest at index 0.
			T value = null;
			T prev = null;
			var stack = new List<Tuple<float, T>>();
			var completionFlag = false;

			// Each arriving item switches to a fresh ticker that fires once at once and then every
			// frame, stopping when the stack is empty, so a new target replaces the running ticker
			// rather than adding one. Errors reach the observer through Catch, and the Subscribe
			// error handler ignores them.
			var d = first.Do(x => { value = prev = x; observer.OnNext(x); })
				.Merge(remaining.Do(x => stack.Insert(0, Tuple.Create(Time.time, x))))
				.Catch<T, Exception>(x => { observer.OnError(x); return Observable.Throw<T>(x); })
				.Select(x => Observable.Merge(Observable.Return (Unit.Default), Observable.EveryUpdate().AsUnitObservable()).Select(y => Time.time).TakeWhile(y => stack.Count > 0))
				.Switch()
				.Do(x =>
				{
					var v = value;
					// Walks from the oldest target to the newest, chaining blends. Example with
					// the float overload, LINEAR easing and duration 2: value 0 and target 10
					// started at time 0 give v = 5 at time 1. A second target 20 started at 0.5
					// has t = 0.25, giving v = 5 + 0.25·15 = 8.75.
					for (var i = stack.Count - 1; i >= 0; i--)
					{
						var y = stack[i];
						var t = Mathf.Clamp01((Time.time - y.Item1) / duration);
						// A target that has run its full duration becomes the new settled value
						// and the base for newer entries. Iterating downward keeps RemoveAt from
						// shifting entries not yet visited.
						if (t >= 1f)
						{
							v = value = y.Item2;
							stack.RemoveAt(i);
						}
						else
						{
							v = interpolator(v, y.Item2, interpolation(t));
						}
					}
					// This is a reference comparison, since T is a class. The shown blenders build
					// a new Tuple on each call, so a value is emitted every frame while targets
					// are in flight.
					if (v != prev)
					{
						prev = v;
						observer.OnNext(v);
					}
					// Completion waits for in-flight targets: the completion handler sets the flag
					// and completes at once only if the stack is empty. Otherwise the frame that
					// empties the stack completes the stream.
					if (stack.Count == 0 && completionFlag) observer.OnCompleted();
				})
				.Track()
				.Subscribe(_ => { },
				_ => { }, () =>
				{
					completionFlag = true;
					if (stack.Count == 0) observer.OnCompleted();
				});

			composite.Add(d);

			// Disposal tears down the pipeline, swallows any exception thrown while doing so, and
			// drops pending targets.
			return Disposable.Create(() =>
			{
				try
				{
					composite.Dispose();
				}
				catch (Exception)
				{
				}
				stack.Clear();
			});
		});

		// A subscription's composite is disposed when it terminates or is disposed.
		return resultTrajectory;
	}

	// Generic Interpolation
	public static IObservable<T> Interpolate<T>(this IObservable<T> source, Func<T, T, float, T> interpolator, float duration, Func<float, float> interpolation = null) where T : class
	{
		return InterpolateInternal(source, interpolator, duration, interpolation, null, false);
	}

	// values for warm starts

	public static IObservable<T> Interpolate<T>(this IObservable<T> source, Func<T, T, float, T> interpolator, float duration, Func<float, float> interpolation, T initialValue) where T : class
	{
		return InterpolateInternal(source, interpolator, duration, interpolation, initialValue, true);
	}

	/// <summary>
	/// The blend for floats is (1 - t)·from + t·to, which is not clamped. For example, 0 to 10 at
	/// weight 0.25 gives 2.5, and an ELASTIC overshoot carries past the target.
	/// </summary>
	public static IObservable<float> Interpolate(this IObservable<float> source, float duration, Func<float, float> interpolation = null)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create((1f - t) * from.Item1 + t * to.Item1), duration, interpolation)
			.Select(x => x.Item1);
	}

	public static IObservable<float> Interpolate(this IObservable<float> source, float duration, Func<float, float> interpolation, float initialValue)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create((1f - t) * from.Item1 + t * to.Item1), duration, interpolation, Tuple.Create(initialValue))
			.Select(x => x.Item1);
	}

	/// <summary>
	/// Vector2.Lerp clamps its weight to [0,1], so the ELASTIC overshoot flattens at the target
	/// here. The same holds for the Vector3 and Vector4 overloads.
	/// </summary>
	public static IObservable<Vector2> Interpolate(this IObservable<Vector2> source, float duration, Func<float, float> interpolation = null)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Vector2.Lerp(from.Item1, to.Item1, t)), duration, interpolation)
			.Select(x => x.Item1);
	}

	public static IObservable<Vector2> Interpolate(this IObservable<Vector2> source, float duration, Func<float, float> interpolation, Vector2 initialValue)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Vector2.Lerp(from.Item1, to.Item1, t)), duration, interpolation, Tuple.Create(initialValue))
			.Select(x => x.Item1);
	}

	// Vector3

	public static IObservable<Vector3> Interpolate(this IObservable<Vector3> source, float duration, Func<float, float> interpolation = null)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Vector3.Lerp(from.Item1, to.Item1, t)), duration, interpolation)
			.Select(x => x.Item1);
	}

	public static IObservable<Vector3> Interpolate(this IObservable<Vector3> source, float duration, Func<float, float> interpolation, Vector3 initialValue)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Vector3.Lerp(from.Item1, to.Item1, t)), duration, interpolation, Tuple.Create(initialValue))
			.Select(x => x.Item1);
	}

	// Vector4

	public static IObservable<Vector4> Interpolate(this IObservable<Vector4> source, float duration, Func<float, float> interpolation = null)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Vector4.Lerp(from.Item1, to.Item1, t)), duration, interpolation)
			.Select(x => x.Item1);
	}

	public static IObservable<Vector4> Interpolate(this IObservable<Vector4> source, float duration, Func<float, float> interpolation, Vector4 initialValue)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Vector4.Lerp(from.Item1, to.Item1, t)), duration, interpolation, Tuple.Create(initialValue))
			.Select(x => x.Item1);
	}

	// Quaternion

	public static IObservable<Quaternion> Interpolate(this IObservable<Quaternion> source, float duration, Func<float, float> interpolation = null)
	{
		// Quaternion.Slerp interpolates rotations spherically, and its weight is also clamped to
		// [0,1].
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Quaternion.Slerp(from.Item1, to.Item1, t)), duration, interpolation)
			.Select(x => x.Item1);
	}

	public static IObservable<Quaternion> Interpolate(this IObservable<Quaternion> source, float duration, Func<float, float> interpolation, Quaternion initialValue)
	{
		return source
			.WrapValueToClass()
			.Interpolate((from, to, t) => Tuple.Create(Quaternion.Slerp(from.Item1, to.Item1, t)), duration, interpolation, Tuple.Create(initialValue))
			.Select(x => x.Item1);
	}
}
