using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An on/off slider. A click flips it, slides the knob and calls switchUpdate with the new state.
/// Setting on from code moves nothing until UpdateForState is called, and calls no handler.
/// </summary>
public class Switch : MonoBehaviour
{
    public delegate void SwitchUpdateEvent(bool on);
    public SwitchUpdateEvent switchUpdate;

    public RectTransform knob;
    public float knobOffX = -30f;
    public float knobOnX = 30f;
    public GameObject onGraphic;
    public GameObject offGraphic;
    /// <summary>
    /// Knob speed in units per second when animating.
    /// </summary>
    public float knobSpeed = 300f;

    public bool on { get; set; }

    private bool animating;

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(toggle);
    }

    public void toggle()
    {
        on = !on;
        UpdateForState(true);
        if (switchUpdate != null)
            switchUpdate(on);
    }

    /// <summary>
    /// Shows the current state; animate slides the knob over the next frames instead of jumping.
    /// </summary>
    public void UpdateForState(bool animate)
    {
        if (onGraphic != null) onGraphic.SetActive(on);
        if (offGraphic != null) offGraphic.SetActive(!on);
        animating = animate;
        if (!animate && knob != null)
            knob.anchoredPosition = new Vector2(on ? knobOnX : knobOffX, knob.anchoredPosition.y);
    }

    void Update()
    {
        if (!animating || knob == null)
            return;
        float target = on ? knobOnX : knobOffX;
        float x = Mathf.MoveTowards(knob.anchoredPosition.x, target, knobSpeed * Time.deltaTime);
        knob.anchoredPosition = new Vector2(x, knob.anchoredPosition.y);
        animating = x != target;
    }
}
