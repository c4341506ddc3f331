/*
 * Exposes a ReactiveCollection as a read-only reactive property that emits a fresh
 * ReadOnlyCollection wrapper over it on creation and after each count change, move or replace,
 * optionally throttled by frames.
 */
using UniRx;

public static class SchemeReactiveCollectionExtensions
{
    public static UniRx.IReadOnlyReactiveProperty<System.Collections.ObjectModel.ReadOnlyCollection<T>> AsReadOnlyCollectionProperty<T>(this UniRx.ReactiveCollection<T> reactiveCollection, int throttleFrames = 0, UniRx.FrameCountType frameCountType = UniRx.FrameCountType.Update)
    {
        var addObservable = reactiveCollection.ObserveCountChanged().AsUnitObservable();
        var moveObservable = reactiveCollection.ObserveMove().AsUnitObservable();
        // Replace does not change the count, so it needs its own stream beside
        // ObserveCountChanged.
        var replaceObservable = reactiveCollection.ObserveReplace().AsUnitObservable();
        var mergedObservable = UniRx.Observable.Merge(addObservable, moveObservable, replaceObservable);
        // Zero or negative throttleFrames leaves changes unthrottled.
        if (throttleFrames > 0)
        {
            mergedObservable = mergedObservable.ThrottleFrame(throttleFrames, frameCountType);
        }
        // The leading Return gives the property an initial value right away, without waiting for a
        // change.
        return UniRx.Observable.Merge(
                UniRx.Observable.Return(UniRx.Unit.Default),
                mergedObservable
            ).Select(x => new System.Collections.ObjectModel.ReadOnlyCollection<T>(reactiveCollection))
            .Track()
            .ToReadOnlyReactiveProperty();
    }
}
