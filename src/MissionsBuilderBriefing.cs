using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The briefing overlay of the mission builder: the pilot's name and the mission text. It is
/// shown while gameObject is active; FadeOutBriefing fades it out and deactivates it. Its restart
/// button hides the rest of the builder UI while the confirmation is up; ShowRestOfUI brings it
/// back when the restart is cancelled.
/// </summary>
public class MissionsBuilderBriefing : MonoBehaviour
{
    public MissionsBuilderController controller;
    public Text characterNameText;
    public Text objectivesText;
    public CanvasGroup canvasGroup;
    public GameObject[] restOfUI;
    public float fadeTime = 0.3f;

    private bool fading;

    public void displayObjectivesForMisison(Mission mission)
    {
        if (characterNameText != null)
            characterNameText.text = mission.legoCharacter.characterName.ToUpper();
        if (objectivesText != null)
            objectivesText.text = mission.missionDialogue;
        redisplayBriefing();
    }

    public void redisplayBriefing()
    {
        fading = false;
        gameObject.SetActive(true);
        if (canvasGroup != null)
            canvasGroup.alpha = 1f;
    }

    public void FadeOutBriefing()
    {
        if (canvasGroup == null)
            gameObject.SetActive(false);
        else
            fading = true;
    }

    /// <summary>
    /// Restart button: hides the rest of the UI and asks the controller to confirm the restart.
    /// </summary>
    public void restartSelected()
    {
        setRestOfUIActive(false);
        controller.backToMissionBriefingSelected();
    }

    public void ShowRestOfUI()
    {
        setRestOfUIActive(true);
    }

    private void setRestOfUIActive(bool active)
    {
        if (restOfUI == null)
            return;
        foreach (GameObject ui in restOfUI)
        {
            if (ui != null)
                ui.SetActive(active);
        }
    }

    void Update()
    {
        if (!fading)
            return;
        canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, Time.deltaTime / fadeTime);
        if (canvasGroup.alpha <= 0f)
        {
            fading = false;
            gameObject.SetActive(false);
        }
    }
}
