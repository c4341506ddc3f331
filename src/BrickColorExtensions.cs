using System;
using System.Collections.Generic;
using UnityEngine;

public static class BrickColorExtensions
{
	private const string HEX_MARKER = "Hex0X";

	private static readonly Dictionary<BrickColor, Color32> _colors = new Dictionary<BrickColor, Color32>();

	/// <summary>
	/// The colour is read from the hex digits at the end of the name, e.g. Color020Hex0Xa1030C
	/// gives RGB A1030C, fully opaque.
	/// </summary>
	public static Color32 ToColor32(this BrickColor brickColor)
	{
		Color32 color;

		if (!_colors.TryGetValue(brickColor, out color))
		{
			uint rgb = Convert.ToUInt32(brickColor.ToHexString(), 16);
			color = ((rgb << 8) | 0xFFu).ToColor32();
			_colors[brickColor] = color;
		}

		return color;
	}

	public static Color ToColor(this BrickColor brickColor)
	{
		return brickColor.ToColor32();
	}

	/// <summary>
	/// Six upper-case hex digits, e.g. "A1030C".
	/// </summary>
	public static string ToHexString(this BrickColor brickColor)
	{
		var name = brickColor.ToString();

		return name.Substring(name.IndexOf(HEX_MARKER, StringComparison.Ordinal) + HEX_MARKER.Length).ToUpperInvariant();
	}

	/// <summary>
	/// Unpacks 0xRRGGBBAA, e.g. 2701331711u (0xA1030CFF) is red A1030C with alpha 255.
	/// </summary>
	public static Color32 ToColor32(this uint rgba)
	{
		return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
	}
}
