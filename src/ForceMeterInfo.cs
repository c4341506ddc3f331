/*
 * The info screen is built from the prefab, or from a bare object when loading fails, then filled
 * once from ForcePointsManager. It is not refreshed while open. close and any other destruction,
 * such as a scene unload, all end in OnDestroy, which runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Force meter's info screen, made from Resources/Prefabs/ForceMeterInfo: it explains the
/// current level and the points to the next. OnDestroyCallBack runs when it is closed.
/// </summary>
public class ForceMeterInfo : MonoBehaviour
{
    public const string PREFAB = "Prefabs/ForceMeterInfo";

    /// <summary>
    /// Assigned by the caller after showForceMeterInfo returns, and run once when the screen is
    /// destroyed.
    /// </summary>
    public Action OnDestroyCallBack;

    public Text levelText;
    public Text pointsText;
    public Image badgeFrame;
    public Image badgeIcon;
    public Button closeButton;

    public static ForceMeterInfo showForceMeterInfo()
    {
        GameObject prefab = Resources.Load<GameObject>(PREFAB);
        ForceMeterInfo info = prefab != null
            ? Instantiate(prefab).GetComponent<ForceMeterInfo>()
            : new GameObject("ForceMeterInfo").AddComponent<ForceMeterInfo>();
        if (info.closeButton != null)
            info.closeButton.onClick.AddListener(info.close);
        info.display();
        return info;
    }

    private void display()
    {
        ForcePointsManager manager = ForcePointsManager.Instance;
        ForceLevel current = manager.currentForceLevel();
        ForceLevel next = manager.nextForceLevel(current);
        if (levelText != null)
            levelText.text = current.displayName.ToUpper();
        // When nextForceLevel returns the current level itself, only the total shows. Otherwise it
        // shows, for example, a total of 120 and a requirement of 200 as "120 / 200".
        if (pointsText != null)
            pointsText.text = next == current
                ? manager.totalForcePoints().ToString()
                : manager.totalForcePoints() + " / " + next.requiredPoints;
        if (badgeFrame != null)
            badgeFrame.sprite = current.badgeFrameSprite;
        if (badgeIcon != null)
            badgeIcon.sprite = current.badgeIconSprite;
    }

    public void close()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (OnDestroyCallBack != null)
            OnDestroyCallBack();
    }
}
