/*
 * Steps through the three-part mission-completed sequence for the current mission. Awake turns
 * every part on, and Start then sets them up and leaves only part1 active. part1's continue hides
 * part1, starts part2's flight animation and swaps the ship ambience for the space sound. part2's
 * continue then either shows part3 or loads the Wheel hangar. When part3 exists and the mission is
 * not at the Wheel, its wheel and planet click events are routed to handlers here, which log
 * analytics and load the next scene.
 */
using UnityEngine;

public class MissionsCompletedController : MonoBehaviour {

    public CompletedPart1Controller part1;
    public CompletedPart2Controller part2;
    public CompletedPart3Controller part3;

    /// <summary>
    /// Set in Start; part2ContinueSelected and OnDestroy read it, so they rely on Start having run.
    /// </summary>
    private Mission mission;

    public void Awake() {
        part1.gameObject.SetActive(true);
        part2.gameObject.SetActive(true);
        if (part3 != null) {
            part3.gameObject.SetActive(true);
        }
    }

    public void Start() {
        mission = GameStateManager.instance.currentMission;
        part1.setUpForMission(mission);
        part2.setUpForMission(mission);
        // Part3 is hidden and not set up at the Wheel. Its click events are hooked only here, and
        // OnDestroy unhooks them under the same check.
        if (part3 != null && mission.location != Location.Wheel) {
            part3.setUpForMission(mission);
            // Configured now but kept hidden until part2ContinueSelected shows it.
            part3.gameObject.SetActive(false);
            part3.OnClickWheel += part3WheelSelected;
            part3.OnClickPlanet += part3PlanetSelected;
        } else if (part3 != null) {
            part3.gameObject.SetActive(false);
        }
        part1.gameObject.SetActive(true);
        part2.gameObject.SetActive(false);
    }

    public void part1ContinueSelected() {
        part1.gameObject.SetActive(false);
        part2.performFlightAnimation();
        part2.gameObject.SetActive(true);
        SoundManager.instance.fadeOut(SoundEvent.MISSIONSBAY_AMBIENT, 0.25f);
        SoundManager.instance.fadeOut(SoundEvent.MISSIONSBAY_SHIP_AMBIENT, 0.25f);
		SoundManager.instance.fadeIn(SoundEvent.MISSIONSBAY_SPACE,0.25f);
    }

    public void part2ContinueSelected() {
        // Replayed missions, Wheel missions and scenes without a part3 all skip straight to the
        // Wheel hangar.
        if (part3 != null && mission.location != Location.Wheel && !mission.replaying) {
            part2.gameObject.SetActive(false);
            part3.gameObject.SetActive(true);
            part3.Show();
        } else {
			GameStateManager.instance.loadLocationSceneDelayed(Location.Wheel, Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
        }
    }

    public void part3PlanetSelected() {
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_MISSION_STAY);
        // Stays at the current location and returns to its missions overview.
        GameStateManager.instance.loadLocationSceneDelayed(GameStateManager.instance.getCurrentLocationScene().location, Scene.MISSIONSOVERVIEW, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
    }

    public void part3WheelSelected() {
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_MISSION_HOME);
        // Already at the Wheel, the hangar is loaded directly; from anywhere else the route goes
        // through the hyperspace scene.
        if (GameStateManager.instance.currentLocationScene.location == Location.Wheel) {
            GameStateManager.instance.loadLocationSceneDelayed(Location.Wheel, Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
        } else {
            GameStateManager.instance.loadHyperSpaceScene(Location.Wheel, Scene.HANGAR, GameStateManager.LoadingScreenMode.ExcludeFromTransition, useTransition: true);
        }
    }

    void OnDestroy() {
        if (part3 != null && mission.location != Location.Wheel) {
            part3.OnClickWheel -= part3WheelSelected;
            part3.OnClickPlanet -= part3PlanetSelected;
        }
    }
}
