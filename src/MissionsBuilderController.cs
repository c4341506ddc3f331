/*
 * Runs the mission builder scene. On start it checks the stored current mission and the previous
 * scene. It then either enters mission mode or opens the core picker and deactivates its own
 * GameObject. In mission mode it spawns the minifig, sets up MissionsBuilderUI and shows the
 * briefing. It then subscribes to ship changes, the mission's start ship and the painting and
 * blueprint states, which drive progress checks and button visibility. The public handlers for
 * complete, abort, restart and continue share the confirmation and click-timing flags, which
 * decide whether a minifig click may reopen the briefing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.IO;
using System.Linq;
using UniRx;

public class MissionsBuilderController : MonoBehaviour
{

    public Canvas missionsUI;
    public Canvas paintingUI;
    public Canvas builderUI;
    public Canvas corePickerUI;

    public MissionsBuilderBriefing missionsBriefing;

    public ModelSegment Ship;

    public MissionsBuilderUI missionsBuilderUI;
    public BlueprintPicker blueprintPicker;
    public PaintingModeController colorController;

    public GameObject minifigSpawnPoint;

    /// <summary>
    /// Set while an abort or restart confirmation is open, and minifigSelected ignores clicks while
    /// it is true. Only the cancel callbacks clear it, because confirming leaves the scene.
    /// </summary>
    private bool showingConfirmationScreen = false;
    /// <summary>
    /// Time.time when the briefing was last opened or closed. A minifig click within 0.1 s of that
    /// moment is dropped.
    /// </summary>
    private float closedBriefingTime = 0.0f;
    private MinifigScript minifigScript;

    public CoreSelectionTransition coreSelectionTransition;

    /// <summary>
    /// Written only by the third subscription in StartReactive. It is true only when painting mode
    /// is off, the blueprint picker is hidden and the ship has a model.
    /// </summary>
    private bool minifigClickable = true;

    /// <summary>
    /// Set once completion begins and never reset here, so further taps on complete do nothing.
    /// </summary>
    private bool _completeMissionPending;

    private IReadOnlyReactiveProperty<Mission> currentMissionRO;
    /// <summary>
    /// Built on first access by wrapping currentMission in a read-only property that is disposed
    /// with this component. UniRx read-only properties replay their current value to each new
    /// subscriber.
    /// </summary>
    public IReadOnlyReactiveProperty<Mission> CurrentMission {
        get {
            if (currentMissionRO == null) {
                currentMissionRO = LeakTrackingRx.Track(currentMission).ToReadOnlyReactiveProperty().AddTo(this);
            }
            return currentMissionRO;
        }
    }

    private ReactiveProperty<Mission> currentMission = new ReactiveProperty<Mission>().AutoDispose();

    void Start() 
    {
        // Mission mode requires a stored mission and arrival from the briefing or recap scene. Any
        // other route, including from the hangar, goes to the core picker branch instead.
        if (GameStateManager.instance.currentMission != null  &&
            (GameStateManager.instance.getPreviousScene() == Scene.MISSIONSBRIEFING ||
             GameStateManager.instance.getPreviousScene() == Scene.MISSIONRECAP)) 
        {
            currentMission.Value = GameStateManager.instance.currentMission;
            
            spawnMinifigForMission(currentMission.Value);
            missionsBuilderUI.setUpForMission(currentMission.Value, Ship, minifigScript);
            // All four canvases stay disabled while the briefing shows. briefingContinueSelected
            // turns them back on.
            missionsUI.enabled = false;
            paintingUI.enabled = false;
            builderUI.enabled = false;
            corePickerUI.enabled = false;
            missionsBriefing.displayObjectivesForMisison(GameStateManager.instance.currentMission);
            // For the two character-without-ship mission types, the core picker and its transition
            // are activated as well as the mission UI.
            if (currentMission.Value.missionType == Mission.MissionTypes.CharactersWithoutShip_FreeBuild
                || currentMission.Value.missionType == Mission.MissionTypes.CharactersWithoutShip_ConstraintBased)
            {
                corePickerUI.gameObject.SetActive(true);
                coreSelectionTransition.enabled = true;
            }
            SoundManager.instance.fadeIn(SoundEvent.BUILDER_MISSIONS_AMBIENT);
            // Called after setUpForMission, so the UI already holds the mission when ship changes
            // arrive. Before that, updateMissionStateForShip returns at once.
            StartReactive();
        } else 
        {
            corePickerUI.gameObject.SetActive(true);
            coreSelectionTransition.enabled = true;
            missionsBriefing.gameObject.SetActive(false);
            // In the picker path this controller deactivates itself, so none of the mission
            // subscriptions are created. The core intro sound is skipped when coming back from the
            // hangar.
            gameObject.SetActive(false);
            SoundManager.instance.fadeIn(SoundEvent.BUILDER_PICKER_AMBIENT);
            if (GameStateManager.instance.getPreviousScene() != Scene.HANGAR) {
                SoundManager.instance.playSoundDelayed(SoundEvent.BUILDER_CORE_INTRO, 1.25f);
            }
        }
    }

    protected virtual void StartReactive() {
        // On each ship change that leaves a model in place, a fresh specification is saved and the
        // UI's progress coroutine is started. Changes that leave no model are filtered out.
        LeakTrackingRx.Track(Ship.OnChanged.Select(x => Ship)
                      .Where(x => x.Model.Value != null))
                      .Subscribe(x => StartCoroutine(
                          missionsBuilderUI.updateMissionStateForShip(x.SaveSpecification(true))))
                      .AddTo(this);

        // A mission with a start specification has its ship loaded one frame after the value
        // arrives. Missions without one load nothing.
        LeakTrackingRx.Track(CurrentMission.Where(x => x != null && x.startSpecification != null)
                      .DelayFrame(1))
                      .Subscribe(x => {
                          initializeShipForMission(x);
                      })
                      .AddTo(this);
        
        // Buttons and minifig clicks are enabled only when painting is off, the blueprint picker
        // is hidden and the ship has a model. For example, entering paint mode gives false, and
        // the buttons slide away. CombineLatest emits nothing until every source has produced a
        // value, so nothing is shown before Ship.OnChanged fires once.
        LeakTrackingRx.Track(colorController.PaintMode.CombineLatest(blueprintPicker.Visible, (color, blueprint) => !color && !blueprint)
                                 .CombineLatest(Ship.OnChanged.Select(x => Ship.Model.Value != null), 
                                                (show, hasShip) => Tuple.Create(show, hasShip)))
                                 .Subscribe(x => {
                                        minifigClickable = x.Item1 && x.Item2;
                                        missionsBuilderUI.displayUI(x.Item1 && x.Item2);
                                })
                                .AddTo(this);
    }

    private void spawnMinifigForMission(Mission mission) 
    {
        minifigScript = MinifigScript.spawnMinifigForMissionAtSpawnPoint(mission, minifigSpawnPoint);
        minifigScript.setUpForBuilderAnimations(() => minifigSelected());
    }

    /// <summary>
    /// Reopens the briefing only when it is closed, no confirmation is open, minifig clicks are
    /// allowed and 0.1 s has passed since the last briefing change. It then disables the canvases,
    /// as Start does.
    /// </summary>
    private void minifigSelected() 
    {
        if (Time.time - closedBriefingTime > 0.1f &&
            !missionsBriefing.gameObject.activeSelf &&
            !showingConfirmationScreen &&
            minifigClickable) 
        {
            missionsBriefing.redisplayBriefing();
            closedBriefingTime = Time.time;
            missionsUI.enabled = false;
            paintingUI.enabled = false;
            builderUI.enabled = false;
            corePickerUI.enabled = false;
        }
    }

    private void initializeShipForMission(Mission mission) 
    {
        if (mission.missionType == Mission.MissionTypes.Replica) 
        {
            //This is necessary to ensure that the connectors are duplicated correctly.
            //In a replica mission, we treat the core segment as immovable, which causes the connectors to be left unremapped.
            //To force this remapping, these hacks leave the core as replaceable, when adding it to the model.
            //Then it is locked afterwards.
            //Once Copy is updated to have unity references on actual prefabs rather than loading them from scene references, this hack can go away.
            //See MissionsBuilderUIReplica as well
            var newCore = mission.startSpecification;
            // The core's connectors are copied, then cleared before loading and reattached
            // afterwards. This leaves the mission's startSpecification with its connectors when
            // the method returns.
            var connectors = new Dictionary<string,ModelSegmentSpecification>(newCore.Core.Connectors);
            
            newCore.Core.Connectors.Clear();
            Ship.LoadSpecification(newCore);
            newCore.Core.Connectors = connectors;

        } else {
            Ship.LoadSpecification (mission.startSpecification);
        }
    }

    public void completeMissionSelected()
    {
        StartCoroutine(completeMissionSelectedAsync());

    }

    public IEnumerator completeMissionSelectedAsync()
    {
        // Proceeds only with a built ship and no completion already running. It waits for
        // MissionsManager's coroutine to finish before loading the completed scene.
        if(currentMission != null && Ship.Model.Value != null && !_completeMissionPending) 
        {
			_completeMissionPending = true;
            yield return StartCoroutine(MissionsManager.Instance.completedMissionAsync(this, currentMission.Value, new ModelSpecification(Ship, true)));
			
			GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSCOMPLETED, GameStateManager.LoadingScreenMode.ExcludeFromTransition, 
				                                       slideTransitionDuration:0.8f, clearNavStack:true);
		}
    }

	public void backButtonSelected() 
    {
        // Set before the dialog appears so the minifig cannot reopen the briefing behind it.
        showingConfirmationScreen = true;
        
        ConfirmationScreen.showConfirmation(LocalizationManager.Instance.Translate("MISSIONBAY/ABORTBUILD").ToUpper(),
                                            () => {
                                                // The abort event carries one parameter, the mission
                                                // number under PARAM_MISSION_ID. It is logged with
                                                // immediate:true just before the scene is replaced.
                                                AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_MISSION_ABORT, 
                                                                                   new [] {Tuple.Create(AnalyticsManager.PARAM_MISSION_ID, currentMission.Value.missionNumber.ToString())}.ToDictionary(k => k.Item1, v => v.Item2), immediate:true);
                                                GameStateManager.instance.loadScene(Scene.MISSIONSOVERVIEW, clearNavStack:true);
                                            },
                                            () => {
                                                showingConfirmationScreen = false;
                                            });
    }

    public void backToMissionBriefingSelected() 
    {
        // Same flag and analytics as backButtonSelected, but confirming navigates back instead of
        // loading the overview. Cancelling restores the rest of the briefing UI before clearing
        // the flag.
        showingConfirmationScreen = true;
    
        ConfirmationScreen.showConfirmation(LocalizationManager.Instance.Translate("MISSIONBAY/RESTART").ToUpper(),
                                            () => {
                                                AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_MISSION_ABORT, 
                                                                                   new [] {Tuple.Create(AnalyticsManager.PARAM_MISSION_ID, currentMission.Value.missionNumber.ToString())}.ToDictionary(k => k.Item1, v => v.Item2), immediate:true);
                                                GameStateManager.instance.back();
                                            },
                                            () => {
                                                missionsBriefing.ShowRestOfUI();
                                                showingConfirmationScreen = false;
                                            });
    }


    public void briefingContinueSelected() 
    {
        // Stamping the time blocks a minifig click in the next 0.1 s from reopening the briefing
        // straight away.
        closedBriefingTime = Time.time;
        missionsUI.enabled = true;
        missionsBriefing.FadeOutBriefing();
        paintingUI.enabled = true;
        builderUI.enabled = true;
        // The core picker is usable only while the ship has no model, for example on character
        // missions with no start ship.
        corePickerUI.enabled = Ship.Model.Value == null;
    }
}
