/*
 * Builds the pilot picker when it starts. It takes the active characters from CharactersManager
 * and puts them in reverse sorted order; outside the missions log it also moves one unlocked
 * character to the front. Each character gets a CharacterPickerItem, placed in alternating columns
 * of two and three and animated in one after another. The frame is then sized to fit the columns.
 * In missions-log mode the items are kept so that dropdown changes can refilter them, and a choice
 * goes to MissionsLog. Otherwise a choice sets the tunnel pilot, fires SelectPilot's event and
 * closes that panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;


public class CharacterPicker : MonoBehaviour {
	
	public CharacterPickerItem		_characterContainer;
	public List<LegoCharacter>		_characters;
	public bool 					usedInMissionsLog;

	public MissionsLog				missionsLog;
	
	private List<CharacterPickerItem> pickerItems = new List<CharacterPickerItem>();
	private static float			sideMargins = 100f;
	private static float			topMargin = 50f;
	private static float			bottomMargin = 100f;
	private static float			itemXSpacing = 350f;
	private static float			itemYSpacing = 25f;

	private void Start() {
		// create a list of all characters to display
		_characters = CharactersManager.Instance.allActiveCharacters(Location.None);
		
		_characters.Sort();
		// Sort uses the characters' default comparison, and Reverse turns that into descending
		// order.
		_characters.Reverse();

		// Outside the missions log, the character with ID R2D2 is unlocked and put first on every
		// start. It is taken from the list if it is there, or fetched from CharactersManager if
		// not.
		if (!usedInMissionsLog){
			LegoCharacter r2d2 = _characters.Find(x => x.characterID == LegoCharacterID.R2D2);
			if (r2d2 != null){
				_characters.Remove(r2d2);
			}
			else{
				r2d2 = CharactersManager.Instance.characterForID(LegoCharacterID.R2D2);
			}
			r2d2.unlockCharacter();
			_characters.Insert(0, r2d2);
		}

		float availableHeight = transform.parent.GetComponent<RectTransform>().sizeDelta.y - topMargin - bottomMargin;
		int currentPage = 0;
		int itemCount = 0;
		float index = 0;
		
		foreach (LegoCharacter legoCharacter in _characters) {
			index++;
			// Even columns hold two items and odd columns three. With a parent 800 high (650
			// available), column 0 gets y values -318.25 and -561. Column 1 gets -211, -452.67 and
			// -694.33. The x values are 289, then 639.
			int itemsPerColumn = currentPage % 2 == 0 ? 2 : 3;
			float xPos = itemXSpacing * currentPage + sideMargins + (378f / 2);
			float yPos;
			if (itemsPerColumn == 2 && itemCount == 0)
			{
				yPos = -availableHeight / itemsPerColumn * 0.33f - topMargin - (itemYSpacing  * itemCount) - (322f / 2);
			}
			else
			{
				yPos = -availableHeight / itemsPerColumn * itemCount - topMargin - (itemYSpacing  * itemCount) - (322f / 2);
			}

			CharacterPickerItem pickerItem = Instantiate(_characterContainer);
			pickerItem.transform.SetParent(transform);
			pickerItem.displayForLegoCharacter(legoCharacter);
			pickerItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(xPos, yPos, 0);

			// index is incremented before this call, so the first item waits 0.06 s and each later
			// item waits 0.06 s more.
			pickerItem.startInAnimation(index * 0.06f);

			if (usedInMissionsLog)
				pickerItems.Add(pickerItem);

			itemCount++;
			// The index check stops a full last column from opening an empty one. For example, 5
			// characters fill columns 0 and 1, and the frame is 2*350+200 = 900 wide.
			if (itemCount >= itemsPerColumn && index < _characters.Count) {
				currentPage ++;
				itemCount = 0;
			}
		}
		
		// frame size
		GetComponent<RectTransform>().sizeDelta = new Vector2((currentPage + 1) * itemXSpacing + sideMargins * 2, 0);
	}

	private void OnEnable()
	{
		if (usedInMissionsLog) {
			missionsLog.dropDown.onValueChanged.AddListener(OnFilterUpdated);
		}
	}

	private void OnDisable()
	{
		if (usedInMissionsLog) { 
			// Listener removed while hidden (a pilot's missions are shown) and added again by
			// OnEnable; the items stay.
			missionsLog.dropDown.onValueChanged.RemoveListener(OnFilterUpdated);
		}
	}

	private void OnFilterUpdated(int index)
	{
		foreach (CharacterPickerItem item in pickerItems){
			item.filterLegoCharacter(index);
			item.startInAnimation(0);
		}
	}

	public void legoCharacterSelected(LegoCharacter legoCharacter) {
		if (usedInMissionsLog) {
			missionsLog.selectedPilot(legoCharacter);
		}
		else {
			GameStateManager.instance.tunnelCharacter = legoCharacter;
			GetComponentInParent<SelectPilot>().OnCharacterSelected.Invoke();
			
			GetComponentInParent<SelectPilot>().gameObject.SetActive(false);

			AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_TEST_TUNNEL_PILOT, new Dictionary<string, string> {{AnalyticsManager.PARAM_PILOT_ID, legoCharacter.characterID.ToString()}});
		}
	}

}
