/*
 * Fades the pilot selection panel in and out through its CanvasGroup over 0.5 s and switches the
 * droid background with it. OnCharacterSelected is the parameterless event that CharacterPicker
 * fires when a pilot is chosen.
 */
using UnityEngine;

public class SelectPilot : MonoBehaviour
{

    public Hangar hangar;
    public DroidBackground droidBackground;

    private CanvasGroup canvasGroup;

    [SerializeField]
    public CharacterSelectedEvent OnCharacterSelected;


    [System.Serializable]
    public class CharacterSelectedEvent : UnityEngine.Events.UnityEvent
    {

    }

    /// <summary>
    /// Uses the CanvasGroup cached by Show, so Show must run first. Ship info shows at once, not
    /// after the fade, and the ambient sound fades are requested on every tween update.
    /// </summary>
    public void Hide()
    {
        droidBackground.gameObject.SetActive(false);
        LeanTween.value(gameObject, 1f, 0, .5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(
            (float alpha) =>
            {
                canvasGroup.alpha = alpha;
                SoundManager.instance.fadeIn(SoundEvent.GENERAL_AMBIENT);
                SoundManager.instance.fadeOut(SoundEvent.TUNNELTEST_PILOT_SELECT_AMBIENT);
            }
            ).setOnComplete(
                (object qwe) =>
                {
                    gameObject.SetActive(false);
                }
        );

        hangar.ShipInfoShow();
    }

    public void Show()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        droidBackground.gameObject.SetActive(true);
        droidBackground.show();
        gameObject.SetActive(true);

        LeanTween.value(gameObject, 0f, 1f, .5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(
            (float alpha) =>
            {
                canvasGroup.alpha = alpha;
            }
           );

        SoundManager.instance.playSound(SoundEvent.HANGAR_CHOOSE_PILOT_APPEAR);
    }

}
