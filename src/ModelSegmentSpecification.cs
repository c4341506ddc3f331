using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One node of a saved ship: the prefab in this place, the parts in its connectors (by connector
/// name) and the paint of its materials. Only the core's node carries a palette.
/// </summary>
[Serializable]
public class ModelSegmentSpecification
{
	/// <summary>
	/// A material's paint. Older specifications store the colour as SavedColor, newer ones as the
	/// BrickColor's name; both are read, and both are written.
	/// </summary>
	[Serializable]
	public class SavedPaletteEntry
	{
		public string MaterialName;
		public Color32 OriginalColor;
		public Color32 SavedColor;
		public string BrickColor;
	}

	public Dictionary<string, ModelSegmentSpecification> Connectors = new Dictionary<string, ModelSegmentSpecification>();
	public string Model;
	public List<SavedPaletteEntry> Palette = new List<SavedPaletteEntry>();

	/// <summary>
	/// The brick colours of this node's palette in palette order, then those of its parts.
	/// </summary>
	public List<BrickColor> allColorsOnShip()
	{
		var colors = ToPalette().Select(x => x.BrickColor).ToList();
		if (Connectors != null) {
			foreach (var connector in Connectors.Values.Where(x => x != null)) {
				colors.AddRange(connector.allColorsOnShip());
			}
		}
		return colors;
	}

	public ModelSegmentColorScheme.PaletteEntry[] ToPalette()
	{
		return (Palette ?? new List<SavedPaletteEntry>()).Where(x => x != null).Select(x => new ModelSegmentColorScheme.PaletteEntry {
			MaterialName = x.MaterialName,
			OriginalColor = x.OriginalColor,
			BrickColor = ColorOf(x),
		}).ToArray();
	}

	public static List<SavedPaletteEntry> FromPalette(IEnumerable<ModelSegmentColorScheme.PaletteEntry> palette)
	{
		return palette.Select(x => new SavedPaletteEntry {
			MaterialName = x.MaterialName,
			OriginalColor = x.OriginalColor,
			SavedColor = x.BrickColor.ToColor32(),
			BrickColor = x.BrickColor.ToString(),
		}).ToList();
	}

	// The brick colour's name wins; a saved colour (alpha above 0 means it was written) maps to its
	// nearest brick colour, and without either the material keeps its original colour.
	static BrickColor ColorOf(SavedPaletteEntry entry)
	{
		BrickColor brickColor;
		if (!string.IsNullOrEmpty(entry.BrickColor) && Enum.TryParse(entry.BrickColor, out brickColor)) {
			return brickColor;
		}
		return BrickColorUtils.GetClosest(entry.SavedColor.a > 0 ? entry.SavedColor : entry.OriginalColor);
	}

	/// <summary>
	/// Adds this node's part and its parts' parts, keyed by their path from the core
	/// ("Core/Connector_L_Wing/Connector_Flap 1"), so two equal parts never share a key.
	/// </summary>
	public void AddParts(string path, Dictionary<string, Part> parts)
	{
		var part = string.IsNullOrEmpty(Model) ? null : PartsManager.Instance.partForName(Model);
		if (part != null) {
			parts[path] = part;
		}
		if (Connectors != null) {
			foreach (var connector in Connectors.Where(x => x.Value != null)) {
				connector.Value.AddParts(path + "/" + connector.Key, parts);
			}
		}
	}
}
