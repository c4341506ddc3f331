/*
 * Builds the scrollable grid of mission cells for one character. There is one set-up cell per
 * mission, and empty cells pad the grid to at least nine and to a multiple of three. Each created
 * cell is tracked in missionItems so clearAllMissions can destroy the whole grid before the next
 * character.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionsLogCharacterMissionList : MonoBehaviour {

	public ScrollRect _scrollRect;
	public MissionsLogDetails _missionsLogDetails;
	public MissionsLogCharacterMissionItem _characterMissionItem;
	List<MissionsLogCharacterMissionItem> missionItems = new List<MissionsLogCharacterMissionItem>();

	public void setUpForMissions(List<Mission> missions) {

		missionItems = new List<MissionsLogCharacterMissionItem>();
		for (int i = 0; i < missions.Count; i++) {
			MissionsLogCharacterMissionItem item = CreateItem ();
			item.setUpForMission (_missionsLogDetails, missions[i]);
		}

		// fill in empty slots
		int newCount = missions.Count > 9 ? 0 : 9 - missions.Count;
		// Rounds the total up to a whole row of three. With 4 missions: newCount 5, total 9, no
		// extra. With 11 missions: newCount 0, then (3 - 2) % 3 = 1 blank cell, total 12.
		newCount += (3 - (missions.Count + newCount) % 3) % 3;

		for (int j = 0; j < newCount; j++) {
			CreateItem ();
		}

		// Scrolling is on only when the missions pass the nine cells a short list is padded to.
		_scrollRect.vertical = missions.Count > 9;
	}

	public void clearAllMissions() {
		foreach (MissionsLogCharacterMissionItem item in missionItems) {
			// DestroyImmediate takes the old cells out of the hierarchy right away, before a new
			// grid is built in the same frame.
			DestroyImmediate(item.gameObject);
		}
		missionItems.Clear ();

	}


	MissionsLogCharacterMissionItem CreateItem() {

		MissionsLogCharacterMissionItem item = Instantiate (_characterMissionItem);
		// SetParent keeps the world transform, so local z and scale are reset next to make the
		// cell sit flat and at unit size in the layout.
		item.transform.SetParent(this.transform);

		RectTransform rect = item.GetComponent<RectTransform>();
		rect.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 0.0f);
		rect.localScale = new Vector3(1.0f, 1.0f, 1.0f);	
		missionItems.Add (item);	

		return item;
	}

}
