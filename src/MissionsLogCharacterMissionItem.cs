/*
 * One cell in a character's mission grid. setUpForMission picks the frame from the mission's
 * state, gives a pressed sprite only to completed or unlocked missions, shows the lock icon
 * otherwise, and sets the portrait for the mission's location. selectedMission passes the mission
 * back to the MissionsLogDetails it was given.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsLogCharacterMissionItem : MonoBehaviour {

	public Image _portrait;
	public Image _frame;
	public Image _lock;
	public Button _button;

	public Sprite _emptyFrame;
	public Sprite _openFrame;
	public Sprite _doneFrame;
	public Sprite _pressedFrame;

	private bool isSet;
	private Mission mission;
	private MissionsLogDetails callback;

	public void setUpForMission(MissionsLogDetails callback, Mission mission) {
		this.callback = callback;
		this.mission = mission;

		// Completed is checked before unlocked, so a mission that has both flags gets the done
		// frame.
		if (mission.completed) {
			SpriteState spriteState = _button.spriteState;
			spriteState.pressedSprite = _pressedFrame;
			_button.spriteState = spriteState;
			_frame.sprite = _doneFrame;
		} else if (mission.unlocked) {
			SpriteState spriteState = _button.spriteState;
			spriteState.pressedSprite = _pressedFrame;
			_button.spriteState = spriteState;
			_frame.sprite = _openFrame;
		} else {
			_frame.sprite = _emptyFrame;
			_lock.gameObject.SetActive(true);
		}

		_portrait.sprite = mission.legoCharacter.GetSpriteAtLocation(mission.location, _portrait.gameObject);
		isSet = true;
	}

	public void selectedMission() {
		// Padding cells are never set up and keep isSet false, so pressing one does nothing;
		// locked missions are ignored as well.
		if (isSet && mission.unlocked) {
			callback.missionSelected(mission);
		}
	}
}
