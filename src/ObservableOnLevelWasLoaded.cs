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

	public static IObservable<int> Instance
	{
		get
		{
			ObservableOnLevelWasLoaded com = Component;

			// When this stream terminates, the shared object is destroyed, so the next access
			// builds a fresh one.
			return com.OnLevelWasLoadedAsObservable().Finally(() =>
			{
				Destroy(com.gameObject);
			});
		}
	}
}
