using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// Emits the level index each time Unity sends OnLevelWasLoaded to this object, and completes
/// when the object is destroyed.
/// </summary>
public class ObservableOnLevelWasLoadedTrigger : ObservableTriggerBase
{
    Subject<int> onLevelWasLoaded;

    void OnLevelWasLoaded(int level)
    {
        if (onLevelWasLoaded != null) onLevelWasLoaded.OnNext(level);
    }

    public IObservable<int> OnLevelWasLoadedAsObservable()
    {
        return onLevelWasLoaded ?? (onLevelWasLoaded = new Subject<int>());
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
        if (onLevelWasLoaded != null)
        {
            onLevelWasLoaded.OnCompleted();
        }
    }
}
