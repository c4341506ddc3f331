using System;

using UniRx;
using UnityEngine;

public class ObservableOnLevelWasLoaded : ObservableOnLevelWasLoadedTrigger
{
	static ObservableOnLevelWasLoaded Component
	{
		get
		{
			// Scene-wide search on every access; when none exists a new hidden object is created
			// and kept across scene loads.
			ObservableOnLevelWasLoaded p = UnityEngine.Object.FindObjectOfType<ObservableOnLevelWasLoaded>();
			if (p == null)
			{
				p = new GameObject(typeof(ObservableOnLevelWasLoaded).Name).AddComponent<ObservableOnLevelWasLoaded>();
				DontDestroyOnLoad(p.gameObject);
			}
			return p;
		}
	}

	// Subscriptions to this shared object's stream.
	int subscriptions;

	public static IObservable<int> Instance
	{
		get
		{
			ObservableOnLevelWasLoaded com = Component;

			// When the last subscription to this stream ends, the shared object is destroyed, so
			// the next access builds a fresh one.
			return Observable.Defer(() => { com.subscriptions++; return com.OnLevelWasLoadedAsObservable(); }).Finally(() =>
			{
				if (--com.subscriptions == 0)
					Destroy(com.gameObject);
			});
		}
	}
}
