using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tutorial or info bubble with a localized message, made from Resources/Prefabs/InfoText. While
/// it is open the behaviours in disabledDuringTutorial are switched off; closing it switches them
/// back on, raises OnClose and destroys the bubble.
/// </summary>
public class InfoText : MonoBehaviour
{
    public const string PREFAB = "Prefabs/InfoText";

    public delegate void OnCloseEvent();
    public event OnCloseEvent OnClose;

    /// <summary>
    /// Number of bubbles open right now.
    /// </summary>
    public static int showing;

    public Text messageText;
    /// <summary>
    /// The dimmed backdrop; it also catches taps so the scene below cannot be used.
    /// </summary>
    public GameObject background;
    public Button closeButton;

    /// <summary>
    /// Usually set right after showMessage; they are switched off in Start.
    /// </summary>
    public MonoBehaviour[] disabledDuringTutorial;

    private bool closed;

    public static InfoText showMessage(string localizationKey)
    {
        GameObject prefab = Resources.Load<GameObject>(PREFAB);
        InfoText info = prefab != null
            ? Instantiate(prefab).GetComponent<InfoText>()
            : new GameObject("InfoText").AddComponent<InfoText>();
        showing++;
        if (info.messageText != null)
            info.messageText.text = LocalizationManager.Instance.Translate(localizationKey);
        if (info.closeButton != null)
            info.closeButton.onClick.AddListener(info.removeMessage);
        return info;
    }

    void Start()
    {
        setBehavioursEnabled(false);
    }

    /// <summary>
    /// True hides the backdrop, so the scene stays usable while the message shows.
    /// </summary>
    public void setDisableBackground(bool disable)
    {
        if (background != null)
            background.SetActive(!disable);
    }

    /// <summary>
    /// Closes the bubble; the close button calls this too. Only the first call has an effect.
    /// </summary>
    public void removeMessage()
    {
        if (closed)
            return;
        closed = true;
        showing--;
        setBehavioursEnabled(true);
        if (OnClose != null)
            OnClose();
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Destroyed with its scene while still open: count it closed and give the behaviours back.
        if (!closed)
        {
            closed = true;
            showing--;
            setBehavioursEnabled(true);
        }
    }

    private void setBehavioursEnabled(bool enabled)
    {
        if (disabledDuringTutorial == null)
            return;
        foreach (MonoBehaviour behaviour in disabledDuringTutorial)
        {
            if (behaviour != null)
                behaviour.enabled = enabled;
        }
    }
}
