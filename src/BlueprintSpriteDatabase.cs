using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Blueprint drawings by name (a part prefab such as "XW_Engine" or a replica ship such as
/// "XWing"), loaded once from Resources/Blueprints. An unknown name gives null.
/// </summary>
public static class BlueprintSpriteDatabase
{
	private const string RESOURCES_PATH = "Blueprints/";

	private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	public static Sprite Get(string name)
	{
		Sprite sprite;

		if (!_sprites.TryGetValue(name, out sprite))
		{
			sprite = Resources.Load<Sprite>(RESOURCES_PATH + name);
			_sprites[name] = sprite;
		}

		return sprite;
	}

	/// <summary>
	/// Loads when subscribed and emits the sprite once.
	/// </summary>
	public static IObservable<Sprite> GetAsync(string name)
	{
		return Observable.Return(name).Select(x => Get(x));
	}
}
