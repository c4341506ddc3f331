/*
 * Runs the mission briefing screen for the mission stored in GameStateManager. Start unlocks the
 * mission and its character, spawns the character's figure, fills in the name and difficulty,
 * starts the typing sound and side-specific music, and then types the dialogue out one letter at a
 * time. Typing ends either when the coroutine runs out of letters or when backgroundSelected cuts
 * it short. Both paths show the full text, reveal the OK or replay button and stop the typing
 * sound. The back and start buttons leave the scene; the start button also fades out both music
 * tracks and logs an analytics event carrying the mission number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MissionsBriefingController : MonoBehaviour {

    public GameObject spawnPoint;
    public Image difficultyImage;
    public Text difficultyText;
    public Sprite spriteHard;
    public Sprite spriteMedium;
    public Sprite spriteEasy;
    public Text briefingText;
    public Text characterName;
    public RectTransform okButton;
    public RectTransform replayButton;

    /// <summary>
    /// Handle kept so that a screen tap can stop the typing coroutine before it finishes.
    /// </summary>
    private Coroutine typeTextCoroutine;

    private Mission currentMission;

    private Vector2 okOriginalPosition;

	void Start () {
        currentMission = GameStateManager.instance.currentMission;
        // With no current mission, Start returns before anything is set up, and backgroundSelected
        // returns early for the same reason.
        if (currentMission == null) {
            Debug.Log("Warning: currentMission is null in missions briefing controller");
            return;
        }

        // make sure it's unlocked
        MissionsManager.Instance.unlockMission(currentMission);
        CharactersManager.Instance.unlockCharacter(currentMission.legoCharacter);

        MinifigScript minifig = MinifigScript.spawnMinifigForMissionAtSpawnPoint(currentMission, spawnPoint);
        minifig.setUpForBriefingAnimations();

        // Cleared because typeText builds the text by appending to this field.
        briefingText.text = string.Empty;

        characterName.text = currentMission.legoCharacter.characterName.ToUpper();
        // A difficulty other than these three leaves the image and label as they were in the
        // scene.
        if (currentMission.missionDifficulty == Mission.Difficulty.Easy) {
            difficultyImage.sprite = spriteEasy;
            difficultyText.text = LocalizationManager.Instance.Translate("MISSIONBAY/EASY").ToUpper();
        } else if(currentMission.missionDifficulty == Mission.Difficulty.Medium) {
            difficultyImage.sprite = spriteMedium;
            difficultyText.text = LocalizationManager.Instance.Translate("MISSIONBAY/MEDIUM").ToUpper();
        } else if (currentMission.missionDifficulty == Mission.Difficulty.Hard) {
            difficultyImage.sprite = spriteHard;
            difficultyText.text = LocalizationManager.Instance.Translate("MISSIONBAY/HARD").ToUpper();
        }


        SoundManager.instance.playSound(SoundEvent.AMBIENT_TYPING);
        // Either track may be the one playing, which is why startMissionSelected fades out both of
        // them.
        if (currentMission.legoCharacter.isGoodSide()) {
            SoundManager.instance.fadeIn(SoundEvent.MISSIONSBAY_MUSIC_LIGHT_SIDE);
        } else {
            SoundManager.instance.fadeIn(SoundEvent.MISSIONSBAY_MUSIC_DARK_SIDE);
        }

        typeTextCoroutine = StartCoroutine(typeText(currentMission.missionDialogue));
    }

    /// <summary>
    /// Appends one character every 0.025 s, so a 200-character dialogue takes about 5 s; the
    /// finishing steps match those in backgroundSelected.
    /// </summary>
    IEnumerator typeText(string text) {
        foreach (char letter in text.ToCharArray()) {
            briefingText.text += letter;
            yield return new WaitForSeconds(0.025f);
        }

        animateOkButton();
        stopTypingSound();
    }

    /// <summary>
    /// Activates exactly one of the two buttons: replay for an already completed mission, OK
    /// otherwise.
    /// </summary>
    void animateOkButton() {
        if (currentMission.completed) {
            replayButton.gameObject.SetActive(true);
        } else {
            okButton.gameObject.SetActive(true);
        }
    }

    public void backButtonSelected() {
        // Clearing the mission means the missions overview, on its next Start, picks a fresh set
        // of missions.
        GameStateManager.instance.currentMission = null;
        GameStateManager.instance.loadSceneDelayed(Scene.BACK, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
    }

    public void startMissionSelected() {
        SoundManager.instance.fadeOut(SoundEvent.MISSIONSBAY_MUSIC_LIGHT_SIDE);
        SoundManager.instance.fadeOut(SoundEvent.MISSIONSBAY_MUSIC_DARK_SIDE);
        // currentMission stays set on this path, unlike in backButtonSelected.
        GameStateManager.instance.loadSceneDelayed(Scene.BUILDER, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
        var parameters = new Dictionary<string, string>(){
            {AnalyticsManager.PARAM_MISSION_ID, currentMission.missionNumber.ToString()}
        };

        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_MISSION_BUILDER, parameters);
    }

    // this is called whenever the user touches the screen
    public void backgroundSelected() {
        if (currentMission == null) {
            return;
        }
        // Stopping the coroutine keeps it from appending letters after the full text is set; later
        // taps repeat these steps and reset the text to the full dialogue again.
        StopCoroutine(typeTextCoroutine);
        briefingText.text = currentMission.missionDialogue;
        animateOkButton();
        stopTypingSound();
    }

    void stopTypingSound() {
        SoundManager.instance.stopSound(SoundEvent.AMBIENT_TYPING);
    }
}
