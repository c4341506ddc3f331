using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A mission requirement label, such as a colour the ship must carry. CELEBRATION marks it as met.
/// </summary>
public class RequirementLabel : MonoBehaviour
{
    public const string PREFAB = "Prefabs/RequirementLabel";

    public enum LabelStates
    {
        STANDARD,
        CELEBRATION
    }

    public Text label;
    public Color standardColor = Color.white;
    public Color celebrationColor = Color.green;
    /// <summary>
    /// Shown only while the requirement is met, e.g. a tick.
    /// </summary>
    public GameObject celebration;

    public static RequirementLabel InstantiateLabel(string text, Transform parent)
    {
        GameObject prefab = Resources.Load<GameObject>(PREFAB);
        RequirementLabel requirementLabel = prefab != null
            ? Instantiate(prefab).GetComponent<RequirementLabel>()
            : new GameObject("RequirementLabel", typeof(RectTransform)).AddComponent<RequirementLabel>();
        requirementLabel.transform.SetParent(parent, false);
        if (requirementLabel.label != null)
            requirementLabel.label.text = text;
        requirementLabel.setState(LabelStates.STANDARD);
        return requirementLabel;
    }

    public void setState(LabelStates newState)
    {
        if (label != null)
            label.color = newState == LabelStates.CELEBRATION ? celebrationColor : standardColor;
        if (celebration != null)
            celebration.SetActive(newState == LabelStates.CELEBRATION);
    }

    public void setPosition(Vector2 position)
    {
        GetComponent<RectTransform>().anchoredPosition = position;
    }
}
