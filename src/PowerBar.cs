/*
 * Builds and drives a segmented stat bar. InstantiateBar loads the prefab, or makes a bare
 * PowerBar if it is missing, then resizes the segments and sets the title, threshold and mode
 * before the first refresh. Every power assignment runs refresh, which colours the segments,
 * places the threshold marker and plays the increase sound. litSegments carries the lit count from
 * one refresh to the next, so the sound plays only when that count rises.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stat bar of lit segments. power (0..1) lights that share of the segments. In ThresholdDisplay
/// mode a marker shows the target share and the lit segments change colour once the target is
/// met; a negative threshold is a target of at most its size.
/// </summary>
public class PowerBar : MonoBehaviour
{
    public const string PREFAB = "Prefabs/PowerBar";

    public enum DisplayMode
    {
        Plain,
        ThresholdDisplay
    }

    public Text title;
    /// <summary>
    /// The segments, left to right. InstantiateBar copies the first one to reach the count asked.
    /// </summary>
    public Image[] segments;
    public float segmentSpacing = 4f;
    public RectTransform thresholdMarker;
    public Color offColor = new Color(1f, 1f, 1f, 0.2f);
    public Color onColor = Color.white;
    public Color metColor = Color.green;
    /// <summary>
    /// Played when more segments light up, while playSound is true.
    /// </summary>
    public AudioSource increaseSound;
    public bool playSound = true;

    public DisplayMode displayMode = DisplayMode.Plain;
    public float threshold;

    private float _power;
    private int litSegments;

    public static PowerBar InstantiateBar(int segmentCount, string titleKey, float threshold, Transform parent, DisplayMode mode)
    {
        GameObject prefab = Resources.Load<GameObject>(PREFAB);
        // The bare fallback has no segments, title or marker, so it draws nothing.
        PowerBar bar = prefab != null
            ? Instantiate(prefab).GetComponent<PowerBar>()
            : new GameObject("PowerBar", typeof(RectTransform)).AddComponent<PowerBar>();
        bar.transform.SetParent(parent, false);
        bar.setSegmentCount(segmentCount);
        if (bar.title != null)
            bar.title.text = LocalizationManager.Instance.Translate(titleKey).ToUpper();
        bar.threshold = threshold;
        bar.displayMode = mode;
        bar.refresh();
        return bar;
    }

    public float power
    {
        get { return _power; }
        set
        {
            // NaN lights no segments; values outside 0..1 are clamped, so 1.4 lights every
            // segment.
            _power = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
            refresh();
        }
    }

    public void setPosition(Vector2 position)
    {
        GetComponent<RectTransform>().anchoredPosition = position;
    }

    private void setSegmentCount(int count)
    {
        // With no segments there is no first segment to copy, so the count stays as it is.
        if (segments == null || segments.Length == 0 || segments.Length == count)
            return;
        Image first = segments[0];
        RectTransform firstRect = first.rectTransform;
        Image[] resized = new Image[count];
        for (int i = 0; i < count; i++)
        {
            if (i < segments.Length)
            {
                resized[i] = segments[i];
                continue;
            }
            resized[i] = Instantiate(first, first.transform.parent);
            // Each copy sits i steps to the right of the first. With width 20 and spacing 4, copy
            // 3 sits 72 units right.
            resized[i].rectTransform.anchoredPosition = firstRect.anchoredPosition + new Vector2(i * (firstRect.sizeDelta.x + segmentSpacing), 0f);
        }
        // When shrinking, the segments beyond count are destroyed, and the ones kept do not move.
        for (int i = count; i < segments.Length; i++)
            Destroy(segments[i].gameObject);
        segments = resized;
    }

    private void refresh()
    {
        int count = segments != null ? segments.Length : 0;
        // For example, power 0.44 on 10 segments gives 4.4, which rounds to 4 lit segments.
        int lit = Mathf.RoundToInt(_power * count);
        bool showThreshold = displayMode == DisplayMode.ThresholdDisplay && !float.IsNaN(threshold);
        float target = Mathf.Abs(showThreshold ? threshold : 0f);
        // A threshold of 0.6 is met at power 0.6 or more. A threshold of -0.3 is met at power 0.3
        // or less.
        bool met = showThreshold && (threshold >= 0f ? _power >= target : _power <= target);

        for (int i = 0; i < count; i++)
            segments[i].color = i < lit ? (met ? metColor : onColor) : offColor;

        if (thresholdMarker != null)
        {
            thresholdMarker.gameObject.SetActive(showThreshold);
            if (showThreshold && count > 0)
            {
                RectTransform first = segments[0].rectTransform;
                float step = first.sizeDelta.x + segmentSpacing;
                // Starts half a segment left of the first segment's position and adds the target
                // share of the full width. With x 10, width 20, spacing 4, 10 segments and target
                // 0.5, x is 120.
                float x = first.anchoredPosition.x - first.sizeDelta.x / 2f + Mathf.Clamp01(target) * count * step;
                thresholdMarker.anchoredPosition = new Vector2(x, thresholdMarker.anchoredPosition.y);
            }
        }

        // When power is set again without raising the lit count, no sound plays.
        if (lit > litSegments && playSound && increaseSound != null)
            increaseSound.Play();
        litSegments = lit;
    }
}
