using UnityEngine;

public static class BrickColorCategoryExtensions
{
	/// <summary>
	/// True when the brick colour belongs to the family. The family is judged from the colour
	/// itself: greys that are dark enough are Black and light enough are White, other colours go
	/// by hue, with dark or dull oranges and yellows counted as Brown. NONE contains nothing.
	/// </summary>
	public static bool colorCategoryContainsColor(this BrickColorCategory category, BrickColor brickColor)
	{
		return category != BrickColorCategory.NONE && CategoryOf(brickColor.ToColor()) == category;
	}

	private static BrickColorCategory CategoryOf(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float saturation = max > 0f ? (max - min) / max : 0f;

		if (saturation < 0.2f)
		{
			if (max < 0.25f) return BrickColorCategory.Black;
			if (max > 0.75f) return BrickColorCategory.White;
			return BrickColorCategory.NONE;
		}

		float hue;
		if (max == color.r) hue = 60f * (color.g - color.b) / (max - min);
		else if (max == color.g) hue = 60f * (2f + (color.b - color.r) / (max - min));
		else hue = 60f * (4f + (color.r - color.g) / (max - min));
		if (hue < 0f) hue += 360f;

		if (hue >= 10f && hue < 60f && (max < 0.65f || saturation < 0.45f)) return BrickColorCategory.Brown;
		if (hue < 10f || hue >= 330f) return BrickColorCategory.Red;
		if (hue < 40f) return BrickColorCategory.Orange;
		if (hue < 70f) return BrickColorCategory.Yellow;
		if (hue < 170f) return BrickColorCategory.Green;
		if (hue < 260f) return BrickColorCategory.Blue;
		return BrickColorCategory.NONE;
	}
}
