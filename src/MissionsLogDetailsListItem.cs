/*
 * Fills one mission row: a translated title with the mission number, and a position from its
 * index. A press hands the stored mission to missionsLogDetails.missionSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsLogDetailsListItem : MonoBehaviour {

	public MissionsLogDetails missionsLogDetails;
	public Text missionTitle;

	private Mission mission;

	public void setUpForMission(Mission mission, int index) {
		this.mission = mission;
		gameObject.SetActive (true);

        string replace = LocalizationManager.Instance.Translate("MYMISSIONS/MISSION").ToUpper();
        string afterMissionNumberString = replace;
        // A "#" or "NR." in the translated text is replaced by the number. If neither one is
        // present, the text does not change and the number is appended, so a template "MISSION"
        // with number 3 becomes "MISSION3".
        afterMissionNumberString = afterMissionNumberString.Replace("#", mission.missionNumber.ToString());
        afterMissionNumberString = afterMissionNumberString.Replace("NR.", mission.missionNumber.ToString());

        if (replace == afterMissionNumberString)
        {
            missionTitle.text = replace + mission.missionNumber.ToString();

        }
        else
        {
            missionTitle.text = afterMissionNumberString;
        }

        RectTransform rt = GetComponent<RectTransform> ();
		rt.localScale = Vector3.one;
		// Unlocked rows are shifted 5 units to the right; row i sits at y = -220 × i.
		rt.anchoredPosition3D = new Vector3(mission.unlocked ? 5 : 0, -220 * index, 0);
	}

	public void selectedMission() {
		missionsLogDetails.missionSelected (mission);
	}
}
