using UnityEngine;

/// <summary>
/// The hologram backdrop behind droid menus. show flickers it in: the alpha jumps at random for
/// flickerTime seconds, then settles on full.
/// </summary>
public class DroidBackground : MonoBehaviour
{
    public float flickerTime = 0.4f;
    public CanvasGroup canvasGroup;

    private float flickerEnd;

    public void show()
    {
        gameObject.SetActive(true);
        flickerEnd = Time.time + flickerTime;
        setAlpha(0f);
    }

    void Update()
    {
        if (Time.time < flickerEnd)
            setAlpha(Random.value < 0.5f ? Random.Range(0.2f, 0.6f) : 1f);
        else
            setAlpha(1f);
    }

    private void setAlpha(float alpha)
    {
        CanvasGroup group = canvasGroup != null ? canvasGroup : GetComponent<CanvasGroup>();
        if (group != null)
            group.alpha = alpha;
    }
}
