using UnityEngine;
using UnityEngine.UI;

public static class ScrollAutoLayoutFix
{
    /// <summary>
    /// Lays out the scroll view's content at once instead of at the end of the frame, so items
    /// added or removed this frame already have their final order and positions. The scroll
    /// position is kept.
    /// </summary>
    public static void ReLayout(ScrollRect scrollRect)
    {
        if (scrollRect == null || scrollRect.content == null)
            return;

        Vector2 position = scrollRect.normalizedPosition;
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content);
        scrollRect.normalizedPosition = position;
    }
}
