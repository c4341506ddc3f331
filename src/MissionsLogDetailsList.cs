/*
 * Lays out a vertical list of mission rows. Unlocked and locked missions use different prefabs.
 * Each row gets its index for placement, and the container is sized to fit every row.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionsLogDetailsList : MonoBehaviour {

	public MissionsLogDetailsListItem enabledItem;
	public MissionsLogDetailsListItem disabledItem;

	List<MissionsLogDetailsListItem> missionItems = new List<MissionsLogDetailsListItem>();

	public void setUpForMissions(List<Mission> missions) {
		missionItems = new List<MissionsLogDetailsListItem>();
		int index = 0;
		foreach (Mission mission in missions) {
			MissionsLogDetailsListItem missionsLogRow;

			// The unlocked flag chooses the prefab; locked missions get the disabled row.
			if (mission.unlocked) {
				missionsLogRow = Instantiate (enabledItem);
			} else {
				missionsLogRow = Instantiate (disabledItem);
			}
			missionsLogRow.transform.SetParent(this.transform);
			// The index places the row at y = -220 × index in MissionsLogDetailsListItem.
			missionsLogRow.setUpForMission (mission, index++);
			missionItems.Add (missionsLogRow);
		}

		RectTransform rt = gameObject.GetComponent<RectTransform> ();
		// 220 units per row matches the row spacing; 5 missions give a height of 1100 at a fixed
		// width of 1099.
		rt.sizeDelta = new Vector2 (1099.0f, 220 * missions.Count);
	}

	public void clearAllMissions() {
		foreach (MissionsLogDetailsListItem item in missionItems) {
			DestroyImmediate(item.gameObject);
		}
		missionItems.Clear ();
	}
}
