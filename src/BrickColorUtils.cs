using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BrickColorUtils
{
	/// <summary>
	/// All brick colours; byHue sorts them for the colour list: greys from dark to light first,
	/// then the others by hue.
	/// </summary>
	public static IList<BrickColor> GetOrdered(bool byHue)
	{
		var colors = ((BrickColor[])Enum.GetValues(typeof(BrickColor))).ToList();

		if (!byHue) return colors;

		return colors.OrderBy(x => SortKey(x.ToColor())).ToList();
	}

	/// <summary>
	/// The brick colour nearest to the given colour in RGB; alpha is ignored.
	/// </summary>
	public static BrickColor GetClosest(Color32 color)
	{
		return GetOrdered(false).OrderBy(x => Distance(x.ToColor32(), color)).First();
	}

	/// <summary>
	/// Text for a colour requirement label; NONE has none.
	/// </summary>
	public static string nameForBrickColorCategory(BrickColorCategory category)
	{
		return category == BrickColorCategory.NONE ? string.Empty : category.ToString();
	}

	private static int Distance(Color32 a, Color32 b)
	{
		int r = a.r - b.r, g = a.g - b.g, bl = a.b - b.b;

		return r * r + g * g + bl * bl;
	}

	private static float SortKey(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));

		if (max - min < 0.1f) return max;

		float hue = Mathf.Atan2(Mathf.Sqrt(3f) * (color.g - color.b), 2f * color.r - color.g - color.b) * Mathf.Rad2Deg;

		return 2f + (hue < 0f ? hue + 360f : hue);
	}
}
