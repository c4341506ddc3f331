/*
 * Returns a stream of level-loaded events for a GameObject, or for a component's GameObject. It
 * reuses the ObservableOnLevelWasLoadedTrigger already attached or adds one, so repeated calls
 * share one trigger.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public static class ObservableLevelWasLoadedTriggerExtensions
{
	public static IObservable<int> OnLevelWasLoadedAsObservable(this Component component)
	{
		return OnLevelWasLoadedAsObservable(component.gameObject);
	}

	public static IObservable<int> OnLevelWasLoadedAsObservable(this GameObject gameObject)
	{
		ObservableOnLevelWasLoadedTrigger trigger = gameObject.GetComponent<ObservableOnLevelWasLoadedTrigger>();
		if (trigger == null)
		{
			trigger = gameObject.AddComponent<ObservableOnLevelWasLoadedTrigger>();
		}
		return trigger.OnLevelWasLoadedAsObservable();
	}
}
