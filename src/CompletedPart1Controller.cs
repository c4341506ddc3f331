/*
 * Shows the first completion screen: it types the mission's reward dialogue one character at a
 * time while a typing sound plays, spawns the mission character's minifig and a hovering ship, and
 * reveals the continue button once typing ends. A background tap sets printAllText, which makes
 * the running typeText coroutine show the whole message at its next step.
 */
using System.Collections;using System.Collections.Generic; using System.Linq; using UnityEngine; using System;using UnityEngine.UI;

public class CompletedPart1Controller : MonoBehaviour {
	public Text rewardDialogue;
	public ShipContainer shipContainer;
	public GameObject continueButton;
	public GameObject minifigSpawnPoint;
	public Text characterName;

	private bool printAllText;
	MinifigScript minifigScript;

    // Use this for initialization
    void Start () {
		continueButton.SetActive (false);
	}

	public void setUpForMission(Mission mission) {
        SoundManager.instance.playSound(SoundEvent.AMBIENT_TYPING);
		rewardDialogue.text = string.Empty;

		StartCoroutine (typeText(mission.rewardDialogue));

		characterName.text = mission.legoCharacter.characterName.ToUpper ();
		minifigScript = MinifigScript.spawnMinifigForCharacterAtSpawnPoint (mission.legoCharacter, minifigSpawnPoint);
		minifigScript.setUpForCompletedAnimations ();

		shipContainer.spawnShip (mission.completedSpecification, 12, false);
		shipContainer.startHovering ();
	}

	private IEnumerator typeText(string message) {
		foreach (char letter in message.ToCharArray()) {
			rewardDialogue.text += letter;
			// Checked after appending a letter, so a skip still writes the full text and reaches
			// the button and sound stop below; an empty message skips the loop and shows the
			// button at once.
			if (printAllText) {
				rewardDialogue.text = message;
				break;
			}
			yield return new WaitForSeconds (0.025f);
		}
		continueButton.SetActive (true);
		stopTypingSound ();
    }

	public void backgroundSelected() {
		printAllText = true;
		stopTypingSound ();
	}

    private void stopTypingSound() {
        SoundManager.instance.stopSound(SoundEvent.AMBIENT_TYPING);
    }
}
