using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

[Serializable]
public class Theme {
	public Location type;
	public GameObject[] sceneObjects = new GameObject[0];
}

public class BuilderThemeController : MonoBehaviour
{
	public ReactiveProperty<Location> CurrentThemeType = new ReactiveProperty<Location>(Location.Wheel);
	public Location defaultThemeType;
	public List<Theme> themes = new List<Theme>();

	void Start ()
	{
		// Replaces the initial Wheel value with the current scene's location before subscribing.
		CurrentThemeType.Value = GameStateManager.instance.getCurrentLocationScene().location;
		StartReactive();
	}

	protected virtual void StartReactive()
	{
		// Merge subscribes to the "off" stream first, so other themes' objects are switched off
		// before the matching theme's objects are switched on. An object listed in both therefore
		// ends up active. A location without a theme shows the default theme, if listed.
		Observable.Merge(
				CurrentThemeType.SelectMany(themeType => themes.FindAll(x => themeType != x.type)).SelectMany(theme =>
					theme.sceneObjects.Select(themeObj => Tuple.Create(themeObj, false)).ToList().ToObservable()),
				CurrentThemeType.Select(themeType => themes.Find(x => themeType == x.type) ?? themes.Find(x => defaultThemeType == x.type)).Where(theme => theme != null).SelectMany(theme =>
					theme.sceneObjects.Select(themeObj => Tuple.Create(themeObj, true)).ToList().ToObservable()))
			.Subscribe(x => x.Item1.SetActive(x.Item2)).AddTo(this);
	}
}
