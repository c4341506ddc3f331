/*
 * Sets this rect's width to the label's width plus the parent's width divided by 1.2, all
 * multiplied by the label's x scale.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PlanetUI : MonoBehaviour {
    public Text infoText;
    public RectTransform parent;

    public void UpdateTextBox() {
        RectTransform rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2((infoText.rectTransform.sizeDelta.x + parent.sizeDelta.x / 1.2f) * infoText.rectTransform.localScale.x, rt.sizeDelta.y);
    }
}
