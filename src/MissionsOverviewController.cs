/*
 * Builds the missions overview scene for the current location. It chooses or reuses the mission
 * list, shows per-era totals and completed counts plus the chosen mission numbers, and spawns one
 * figure per mission. The first mission also gets a hovering ship when it has a start
 * specification. A tap is raycast into the scene; hitting a figure, its mission icon or the ship
 * stores that mission as GameStateManager.currentMission and loads the briefing scene. The static
 * missions list survives scene loads, so returning from a briefing shows the same set until the
 * back button, loadNewMissions or a finished or cleared current mission forces a new pick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionsOverviewController : MonoBehaviour {

    public Billboard billBoard;
    public BillboardUI billboardUI;
    public GameObject[] spawnPoints;
    public ShipContainer shipContainer;

    private List<MinifigScript> spawnedMinifigs = new List<MinifigScript>();
    public CameraSwipeController cameraSwipeController;

    private bool displayingBillboardUI;

    private Location location;

    private Mission shipMission;

    /// <summary>
    /// Static so the chosen set outlives scene reloads.
    /// </summary>
    static List<Mission> missions = null;

    public Text era1Mission;
    public Text era1Completed;
    public Text era2Mission;
    public Text era2Completed;
    public Text era3Mission;
    public Text era3Completed;

    public Text currentEra;
    public Text currentMission1;
    public Text currentMission2;
    public Text currentMission3;

    private bool willTransition = false;

    public bool menuUp = false;

    void Start() {
        location = GameStateManager.instance.getCurrentLocationScene().location;

        // A new set is picked when no list exists, no mission is selected, or the selected one is
        // completed; coming back with an unfinished mission selected reuses the old set.
        if (missions == null || GameStateManager.instance.currentMission == null || (GameStateManager.instance.currentMission != null && GameStateManager.instance.currentMission.completed)) {
            missions = MissionsManager.Instance.getMissionsForMissionsOverview(location);
        }

        era1Mission.text = MissionsManager.Instance.missionsForEra(1).Count.ToString();
        era1Completed.text = MissionsManager.Instance.missionsForEra(1).FindAll(x => x.completed).Count.ToString();
        era2Mission.text = MissionsManager.Instance.missionsForEra(2).Count.ToString();
        era2Completed.text = MissionsManager.Instance.missionsForEra(2).FindAll(x => x.completed).Count.ToString(); ;
        era3Mission.text = MissionsManager.Instance.missionsForEra(3).Count.ToString();
        era3Completed.text = MissionsManager.Instance.missionsForEra(3).FindAll(x => x.completed).Count.ToString(); ;

        // An empty list means nothing is left to play, and the two completion messages are shown
        // one after the other.
        if (missions.Count > 0) {
            currentEra.text = missions[0].era.ToString();
            currentMission1.text = missions.Count > 0 ? missions[0].missionNumber.ToString() : string.Empty;
            currentMission2.text = missions.Count > 1 ? missions[1].missionNumber.ToString () : string.Empty;
            currentMission3.text = missions.Count > 2 ? missions[2].missionNumber.ToString() : string.Empty;



            float xOffset = 0;
            // spawnPoints needs at least as many entries as missions, because figure i is placed
            // at spawn point i.
            for (int i = 0; i < missions.Count; i++) {
                // spawn all lego minifigs to play the missions
                MinifigScript minifig = MinifigScript.spawnMinifigForMissionAtSpawnPoint(missions[i], spawnPoints[i]);
                minifig.spawnPointIndex = i;
                spawnedMinifigs.Add(minifig);
                minifig.setUpForMissionsOverviewAnimations();

                // spawn a mission ship for mission 1
                if (missions[i].startSpecification != null && i == 0) {
                    shipContainer.spawnShip(missions[i].startSpecification, 30f, false);
                    shipContainer.startHovering();
                    shipMission = missions[i];
                }
                // shift the spawnpoints for the wampa
                spawnPoints[i].transform.Translate(xOffset, 0, 0);

				if (missions [i].legoCharacter.characterID == LegoCharacterID.Wampa) {
					xOffset++;
				}

            }
            if (missions[missions.Count - 1].legoCharacter.characterID == LegoCharacterID.Wampa) {
                spawnPoints[missions.Count - 1].transform.Translate(xOffset, 0, 0);
            }
        } else {
            InfoText message = InfoText.showMessage("MISSIONBAY/ALLMISSIONSCOMPLETE1");
            message.OnClose += nextCompleteMessage;
        }
    }

    void nextCompleteMessage() {
        InfoText message = InfoText.showMessage("MISSIONBAY/ALLMISSIONSCOMPLETE2");
    }

    void Update() {
        // Taps are ignored while a transition is pending or a menu is up; billBoardSelected
        // disables this component, which also stops Update.
        if (InputHelper.didTap() && !willTransition && !menuUp) {
            var mousePosition = InputHelper.inputPosition();

            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            RaycastHit hit;
            // The hit result is not checked, but a miss leaves hit.transform null, which each
            // check below tests.
            Physics.Raycast(ray, out hit);

            if (hit.transform) {
                Debug.Log(hit.transform.gameObject);
            }

            foreach (MinifigScript character in spawnedMinifigs) {
                if (hit.transform) {
                    if (hit.transform.gameObject == character.gameObject || hit.transform.gameObject == character.missionIcon) {
                        if (character.mission != null) {
                            loadNewMissionScene(character.mission);
                        }
                    }
                }
            }

            // user tapped a ship instead of a character
            if (hit.transform && hit.transform.gameObject == shipContainer.gameObject) {
                if (shipMission != null) {
                    loadNewMissionScene(shipMission);
                }
            }
        }
    }

    void loadNewMissionScene(Mission mission) {
        SoundManager.instance.playSound(SoundEvent.GENERIC_OK);
        GameStateManager.instance.currentMission = mission;
        GameStateManager.instance.loadScene(Scene.MISSIONSBRIEFING, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
    }

    public void backButtonSelected() {
        willTransition = true;
        // Clearing both values makes the next overview visit pick a new set.
        missions = null;
        GameStateManager.instance.currentMission = null;
        if (GameStateManager.instance.currentLocationScene.location == Location.Wheel) {
            GameStateManager.instance.loadLocationSceneDelayed(Location.Wheel, Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
        } else {
            GameStateManager.instance.loadHyperSpaceScene(Location.Wheel, Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
        }
    }

    public void billBoardSelected() {
        billboardUI.showDisclaimer(true);
        cameraSwipeController.enabled = false;
        enabled = false;
    }

    public void billBoardCloseSelected() {
        billboardUI.showDisclaimer(false);
        cameraSwipeController.enabled = true;
        enabled = true;
    }

    /// <summary>
    /// Reloads this scene with the static list cleared, so Start picks new missions.
    /// </summary>
    public void loadNewMissions() {
        missions = null;
        GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSOVERVIEW, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
    }
}
