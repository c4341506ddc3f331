/*
 * Builds the dialog from the prefab, or from a bare GameObject when the prefab fails to load, then
 * stores both actions and wires the buttons to confirm and cancel, which share close. The bare
 * fallback has no Text or Buttons, hence the null checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no dialog made from Resources/Prefabs/ConfirmationScreen. Either button closes it and
/// runs its action.
/// </summary>
public class ConfirmationScreen : MonoBehaviour
{
    public const string PREFAB = "Prefabs/ConfirmationScreen";

    public Text messageText;
    public Button confirmButton;
    public Button cancelButton;

    private Action onConfirm;
    private Action onCancel;

    public static ConfirmationScreen showConfirmation(string message, Action onConfirm, Action onCancel)
    {
        GameObject prefab = Resources.Load<GameObject>(PREFAB);
        ConfirmationScreen screen = prefab != null
            ? Instantiate(prefab).GetComponent<ConfirmationScreen>()
            : new GameObject("ConfirmationScreen").AddComponent<ConfirmationScreen>();
        screen.onConfirm = onConfirm;
        screen.onCancel = onCancel;
        if (screen.messageText != null)
            screen.messageText.text = message;
        if (screen.confirmButton != null)
            screen.confirmButton.onClick.AddListener(screen.confirm);
        if (screen.cancelButton != null)
            screen.cancelButton.onClick.AddListener(screen.cancel);
        return screen;
    }

    public void confirm()
    {
        close(onConfirm);
    }

    public void cancel()
    {
        close(onCancel);
    }

    private void close(Action action)
    {
        // Both actions are cleared before anything runs, so a second click in the same frame,
        // while Destroy is still pending, runs nothing.
        onConfirm = null;
        onCancel = null;
        Destroy(gameObject);
        if (action != null)
            action();
    }
}
