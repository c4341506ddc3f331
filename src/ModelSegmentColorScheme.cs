using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// The paint of a model: which brick colour each named material of its renderers wears. The
/// palette is saved with the specification; UpdatePalette repaints the renderers, fading from
/// their current colours, and tells the ship that its paint changed.
/// </summary>
public class ModelSegmentColorScheme
{
	private const string INSTANCE_SUFFIX = " (Instance)";

	[Serializable]
	public class PaletteEntry
	{
		public string MaterialName;
		public Color32 OriginalColor;
		public BrickColor BrickColor;
	}

	private readonly Transform _root;
	private readonly IObserver<Unit> _changed;
	private IDisposable _fade = null;

	public PaletteEntry[] Palette { get; private set; }

	/// <summary>
	/// The colours the model was made with, each as its nearest brick colour.
	/// </summary>
	public PaletteEntry[] DefaultPalette
	{
		get
		{
			return Palette.Select(x => new PaletteEntry { MaterialName = x.MaterialName, OriginalColor = x.OriginalColor, BrickColor = BrickColorUtils.GetClosest(x.OriginalColor) }).ToArray();
		}
	}

	public ModelSegmentColorScheme(Transform root, PaletteEntry[] palette, IObserver<Unit> changed)
	{
		_root = root;
		Palette = palette ?? new PaletteEntry[0];
		_changed = changed;
	}

	/// <summary>
	/// Gives palette entry i the colour colors[i] and repaints every material of that name under
	/// the root; with animate the colours fade over duration seconds, otherwise they change at
	/// once. Colours beyond the palette are ignored.
	/// </summary>
	public void UpdatePalette(IList<BrickColor> colors, bool animate, float duration)
	{
		for (int i = 0; i < Palette.Length && i < colors.Count; i++)
		{
			Palette[i].BrickColor = colors[i];
		}
		_changed.OnNext(Unit.Default);

		if (_fade != null)
		{
			_fade.Dispose();
			_fade = null;
		}

		var fades = Palette.SelectMany(entry => Materials(entry.MaterialName).Select(material => new { material, from = material.color, to = entry.BrickColor.ToColor() })).ToArray();

		if (!animate || duration <= 0f)
		{
			foreach (var fade in fades) fade.material.color = fade.to;
			return;
		}

		float start = Time.time;

		_fade = Observable.EveryUpdate()
			.Select(x => Mathf.Clamp01((Time.time - start) / duration))
			.TakeWhile(t => t < 1f)
			.Concat(Observable.Return(1f))
			.Subscribe(t =>
			{
				foreach (var fade in fades)
				{
					if (fade.material != null) fade.material.color = Color.Lerp(fade.from, fade.to, t);
				}
			});
	}

	/// <summary>
	/// Paints the model with the palette's colours at once, e.g. after parts were loaded.
	/// </summary>
	public void Apply()
	{
		UpdatePalette(Palette.Select(x => x.BrickColor).ToList(), false, 0f);
	}

	private IEnumerable<Material> Materials(string materialName)
	{
		if (_root == null) return new Material[0];

		return _root.GetComponentsInChildren<Renderer>(true)
			.SelectMany(x => x.materials)
			.Where(x => x != null && BaseName(x.name) == materialName);
	}

	private static string BaseName(string materialName)
	{
		return materialName.EndsWith(INSTANCE_SUFFIX) ? materialName.Substring(0, materialName.Length - INSTANCE_SUFFIX.Length) : materialName;
	}
}
