/*
 * Runs the detail view for one character. showDetailsForCharacter spawns the minifig at the spawn
 * point, fills the mission grid and turns on the spinner. backButtonSelected tears these down and
 * calls MissionsLog.detailsBackSelected. That depends on showDetailsForCharacter having run first,
 * because otherwise currentMinifg is null. missionSelected logs a replay analytics event and loads
 * the briefing scene for the mission's location.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;
using System.Linq;
using System.IO;

public class MissionsLogDetails : MonoBehaviour {

	public MinifigSpinner minifigSpinner;
	public MissionsLog missionsLog;
	public MissionsLogCharacterMissionList missionLogList;
	public GameObject spawnPoint;

	private MinifigScript currentMinifg;

	public void showDetailsForCharacter(LegoCharacter legoCharacter) {
		currentMinifg = MinifigScript.spawnMinifigForCharacterAtSpawnPoint (legoCharacter, spawnPoint);
		currentMinifg.setUpForMissionsLogAnimations ();
		missionLogList.setUpForMissions (MissionsManager.Instance.missionsForCharacter (legoCharacter));
		minifigSpinner.gameObject.SetActive (true);

		// The Wampa minifig alone is rescaled to 20 on each axis after spawning.
		if (legoCharacter.characterID == LegoCharacterID.Wampa) {
			currentMinifg.transform.localScale = new Vector3 (20, 20, 20);
		}
	}

	public void backButtonSelected() {
		// The order is minifig, then grid, then parent view, then spinner, which mirrors how
		// showDetailsForCharacter set them up.
		Destroy (currentMinifg.gameObject);
		missionLogList.clearAllMissions ();
		missionsLog.detailsBackSelected ();
		minifigSpinner.gameObject.SetActive (false);
	}

	public void missionSelected(Mission mission) {
		GameStateManager.instance.currentMission = mission;

        // Turns a single tuple into a dictionary with one entry, mapping the mission id parameter
        // to the mission number as text.
        var analyticsData = new System.Tuple<string, string>[]
        {
            UniRx.Tuple.Create(AnalyticsManager.PARAM_MISSION_ID, mission.missionNumber.ToString())
        }.ToDictionary(k => k.Item1, v => v.Item2);

        var isReplay = true;
        var shouldLog = true;
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_MISSIONS_LOG_REPLAY, 
                                            analyticsData,
                                            isReplay,
                                            shouldLog);

        // Stores the mission as current in GameStateManager first, so the briefing scene loaded
        // here can read it.
        GameStateManager.instance.loadLocationScene (mission.location, Scene.MISSIONSBRIEFING, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
	}

}
