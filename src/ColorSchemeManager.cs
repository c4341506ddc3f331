using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the player's colour schemes, one list per set of target material names, and saves them
/// as ColorSchemeEntry records.
/// </summary>
public class ColorSchemeManager
{
	private const string colorSchemesKey = "/ColorSchemeManagerSchemes";

	private readonly List<ColorSchemeEntry> entries;

	protected ColorSchemeManager()
	{
		entries = DataManager.loadEntityAtPath<List<ColorSchemeEntry>>(colorSchemesKey) ?? new List<ColorSchemeEntry>();
	}

	private static ColorSchemeManager _instance = null;

	public static ColorSchemeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ColorSchemeManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Loads the saved schemes before the painting screen first asks for them.
	/// </summary>
	public static void Initialize()
	{
		var instance = Instance;
	}

	/// <summary>
	/// The saved schemes for this set of materials, in saved order; empty when none are saved.
	/// Colours are given in the order of targetMaterials even if they were saved in another.
	/// </summary>
	public IList<IList<BrickColor>> LoadColorSchemes(string[] targetMaterials)
	{
		return entries.Where(x => IsSameSet(x.TargetMaterials, targetMaterials))
			.Select(x => (IList<BrickColor>)Reorder(x.Colors.Select(y => BrickColorUtils.GetClosest(y)).ToArray(), x.TargetMaterials, targetMaterials))
			.ToList();
	}

	/// <summary>
	/// Replaces the saved schemes of this set of materials with the given ones and writes the file.
	/// </summary>
	public void SaveColorSchemes(string[] targetMaterials, IList<IList<BrickColor>> schemes)
	{
		entries.RemoveAll(x => IsSameSet(x.TargetMaterials, targetMaterials));
		entries.AddRange(schemes.Select(x => new ColorSchemeEntry { TargetMaterials = targetMaterials.ToArray(), Colors = x.Select(y => y.ToColor32()).ToArray() }));

		DataManager.saveEntityAtPath(entries, colorSchemesKey);
	}

	private static bool IsSameSet(string[] materials1, string[] materials2)
	{
		return materials1 != null && materials2 != null && materials1.OrderBy(x => x).SequenceEqual(materials2.OrderBy(x => x));
	}

	/// <summary>
	/// Moves each material's colour to that material's place in the wanted order; slots past the
	/// material names (a scheme is padded to four colours) stay where they are.
	/// </summary>
	private static BrickColor[] Reorder(BrickColor[] colors, string[] savedOrder, string[] wantedOrder)
	{
		var reordered = colors.ToArray();

		for (int i = 0; i < wantedOrder.Length && i < colors.Length; i++)
		{
			int from = System.Array.IndexOf(savedOrder, wantedOrder[i]);

			if (from >= 0 && from < colors.Length) reordered[i] = colors[from];
		}

		return reordered;
	}
}
