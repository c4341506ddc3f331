/*
 * Runs the hangar tutorial from saved progress. Awake checks GameStateManager flags in a fixed
 * order, takes the first step not yet done and sets which arrows and buttons are visible. Steps
 * that explain something show an InfoText message, and its OnClose handler then reveals the next
 * UI state. A PlayerPrefs key marks each such message as shown, so later loads go straight to that
 * handler. currentPhase records the step, so markCurrentAsCompleted can set the matching flag and
 * reload the hangar, which runs Awake again.
 */
using UnityEngine;


public class HangarTutorial : MonoBehaviour {
	public enum TutorialPhase {
		CreateShip,
		TunnelTest,
		MissionBay,
		WaitingForLeavingHangar,
		Planet,
		Complete
	}

	/// <summary>
	/// Only whether these keys exist is checked; the stored 1 is never read. Settings.resetProgress
	/// removes them through PlayerPrefs.DeleteAll.
	/// </summary>
	const string KEY_TUNNELTEST_COMPLETE_TUTORIAL = "KEY_TUNNELTEST_COMPLETE_TUTORIAL";
	const string KEY_MISSIONSBAY_COMPLETE_TUTORIAL = "KEY_MISSIONSBAY_COMPLETE_TUTORIAL";
	public const string KEY_PLANET_COMPLETE_TUTORIAL = "KEY_PLANET_COMPLETE_TUTORIAL";


	public MonoBehaviour[] disabledDuringTutorial;
	public GameObject garageArrow;
	public GameObject missionBayArrow;
	public GameObject missionBayButton;
	public GameObject mapArrow;
	public GameObject mapButton;
	public GameObject tunneltestShipArrow;
	public GameObject tunneltestArrow;
	public GameObject garageButton;

	public HangarShip hangarShip;
	public Droid droid;

	/// <summary>
	/// Not serialized, so each instance starts as true. It is cleared whenever a tutorial message
	/// takes over or the tutorial is complete.
	/// </summary>
	[System.NonSerialized]
	public bool shouldShowTip = true;

	public TutorialPhase currentPhase;

	private bool showGarageArrowAfterDroidAssembly = true;

	private void startDroidMovement() {
		droid.startMoving();
	}

	private void stopDroid() {
		// Invoke finds the method by its name, so renaming stopDroidDelayed breaks this without a
		// compile error. The droid looks at the user 0.5 s later.
		Invoke("stopDroidDelayed", 0.5f);
	}

	private void stopDroidDelayed() {
		droid.lookAtUser();
	}

	void Awake() {
		// new game
		if (!GameStateManager.instance.hasCreatedShip()) {
			currentPhase = TutorialPhase.CreateShip;
			mapButton.SetActive(false);
			mapArrow.SetActive(false);
			missionBayArrow.SetActive(false);
			missionBayButton.SetActive(false);
			tunneltestShipArrow.SetActive(false);
			if (GameStateManager.instance.isDroidAssembled() && showGarageArrowAfterDroidAssembly) {
				garageArrow.SetActive(true);
			}
			shouldShowTip = false;
		} 

		// created ship
		else if (!GameStateManager.instance.hasVisitTunnelTest()) {

			hideAll();

			// created ship but not testet
			if (GameStateManager.instance.specificationsManager.currentShip != null) {
				hangarShip.hideIcon();
				
				
				var info = InfoText.showMessage("TUTORIALNEW/TUNNELTEST");
				info.OnClose += new InfoText.OnCloseEvent(onCloseTunnelTest);
				info.disabledDuringTutorial = disabledDuringTutorial;
				stopDroid();
				
				shouldShowTip = false;
			}

			// created ship not assembled
			else {
				garageButton.SetActive(true);
			}		
		}

		// visit tunnel test
		else if (!GameStateManager.instance.hasVisitMissionBay()) {
			
			// FIRST MESSAGE
			hideAll();
			
			// tunneltest route in runtime completed?
			if (!PlayerPrefs.HasKey(KEY_TUNNELTEST_COMPLETE_TUTORIAL)) {
				var info = InfoText.showMessage("TUTORIALNEW/BUILDMISSIONS");
				info.OnClose += new InfoText.OnCloseEvent(tunnelTestTutorialClosed);
				PlayerPrefs.SetInt(KEY_TUNNELTEST_COMPLETE_TUTORIAL, 1);	 
				
				hangarShip.hideIcon();
				stopDroid();
				shouldShowTip = false;
			} else {
				tunnelTestTutorialClosed2();
			}    
			
		}

		// Prompt to go out into the hangar 
		else if (!GameStateManager.instance.hasVisitPlanet() && !GameStateManager.instance.isWaitingForLeavingHangar() && !GameStateManager.instance.hasLeftHangarOnce()) {
				   
			hideAll();
			garageButton.SetActive(true);
			missionBayButton.SetActive(true);
			hangarShip.showIcon(false);
				
			startDroidMovement();	
				
				
			// We need to tell other system that this tip was shown and droid is moving now
			GameStateManager.instance.setLeftHangarOnce(false);
			GameStateManager.instance.setWaitingForLeavingHangar(true);
			currentPhase = TutorialPhase.WaitingForLeavingHangar;
		}
		
		// after exit the hangar show missionsbay explenation
		else if (!GameStateManager.instance.hasVisitPlanet()) {
			hideAll();
			
			// missionsbay route runtime tru?
			if (!PlayerPrefs.HasKey(KEY_MISSIONSBAY_COMPLETE_TUTORIAL)) {
				hideAll();
				hangarShip.hideIcon();
				var info = InfoText.showMessage("PLANETS/TUTORIAL1b");
				info.disabledDuringTutorial = disabledDuringTutorial;
				info.OnClose += new InfoText.OnCloseEvent(missionsBayTutorialClosed);
				PlayerPrefs.SetInt(KEY_MISSIONSBAY_COMPLETE_TUTORIAL, 1);
				stopDroid();
				droid.showHologram();
				shouldShowTip = false;
			} else {
				missionsBayTutorialClosed();
			}			
		}
		
		else {
			garageArrow.SetActive(false);
			missionBayArrow.SetActive(false);
			mapArrow.SetActive(false);
			tunneltestArrow.SetActive(false);
			tunneltestShipArrow.SetActive(false);	
			
			// planet route runtime tru?
			if (!PlayerPrefs.HasKey(KEY_PLANET_COMPLETE_TUTORIAL)) {
				hangarShip.hideIcon();
				stopDroid();
				shouldShowTip = false;
				var info = InfoText.showMessage("TUTORIALNEW/COMPLETE");
				info.OnClose += new InfoText.OnCloseEvent(planetTutorialClosedCompleted);
				info.disabledDuringTutorial = disabledDuringTutorial;
				PlayerPrefs.SetInt(KEY_PLANET_COMPLETE_TUTORIAL, 1);
			} else {
				planetTutorialClosedCompleted();
			}
		}
	}

	private void hideAll() {
		missionBayArrow.SetActive(false);
		missionBayButton.SetActive(false);
		garageArrow.SetActive(false);
		tunneltestShipArrow.SetActive(false);	
		tunneltestArrow.SetActive(false);	
		garageButton.SetActive(false);	
		mapButton.SetActive(false);
		mapArrow.SetActive(false);
	}


	public void leavingHangar() {
		// Acts only after the hangar prompt branch in Awake has set the waiting flag.
		if (GameStateManager.instance.isWaitingForLeavingHangar()) {
			Debug.Log("activate leaving hangar switch");	
			// Force quantum switch to "leaved"
			GameStateManager.instance.setLeftHangarOnce(true);	
		}
	}



	/// <summary>
	/// Each phase sets the progress flag that Awake tests for it. Complete sets none and only
	/// reloads, and the reload makes Awake choose the next step.
	/// </summary>
	public void markCurrentAsCompleted() {

		if (currentPhase == TutorialPhase.CreateShip) {
			GameStateManager.instance.setCreatedShip(true);
		}
		else if (currentPhase == TutorialPhase.TunnelTest) {
			GameStateManager.instance.setVisitTunnelTest(true);
		}
		else if (currentPhase == TutorialPhase.MissionBay) {
			GameStateManager.instance.setVisitMissionBay(true);
		}
		else if (currentPhase == TutorialPhase.WaitingForLeavingHangar) {
			GameStateManager.instance.setLeftHangarOnce(true);	
		}
		else if (currentPhase == TutorialPhase.Planet) {
			GameStateManager.instance.setVisitPlanet(true);
		}

		GameStateManager.instance.loadScene(Scene.HANGAR);
	}



	public void hideGarageUI() {
		// Clears the flag that Awake reads when no ship exists yet.
		showGarageArrowAfterDroidAssembly = false;
		garageArrow.SetActive(false);
		garageButton.SetActive(false);
	}

	public void showGarageUI() {
		garageArrow.SetActive(true);
		garageButton.SetActive(true);
	}

	public void hideMapArrow() {
		mapArrow.SetActive(false);
	}

	public void showMapArrow() {
		// The map arrow is offered only while the planet is unvisited and a ship exists.
		if ((!GameStateManager.instance.hasVisitPlanet()) && (GameStateManager.instance.specificationsManager.currentShip != null)) {
			mapArrow.SetActive(true);
		}
	}


	private void tunnelTestTutorialClosed() {

		
		// First of two chained messages: closing ONLYHOPE calls tunnelTestTutorialClosed2, which
		// shows the mission bay arrow.
		currentPhase = TutorialPhase.MissionBay;
		
		var info = InfoText.showMessage("PLANETS/ONLYHOPE");
		info.OnClose += new InfoText.OnCloseEvent(tunnelTestTutorialClosed2); 
		info.disabledDuringTutorial = disabledDuringTutorial;
		droid.showHologram();			
	}
	
	private void missionsBayTutorialClosed() {
		
		
		currentPhase = TutorialPhase.Planet;
		
		missionBayArrow.SetActive(false);
		missionBayButton.SetActive(true);
		garageButton.SetActive(true);
		
		// show map if ship created
		if (GameStateManager.instance.specificationsManager.currentShip != null) {
			mapButton.SetActive(true);	
			mapArrow.SetActive(true);
			hangarShip.showIcon(false);
		}			
		
		startDroidMovement();
		
		
		droid.hideHologram();
	}
	
	private void tunnelTestTutorialClosed2() {
		currentPhase = TutorialPhase.MissionBay;
		
		missionBayArrow.SetActive(true);
		missionBayButton.SetActive(true);
		garageButton.SetActive(true);
		hangarShip.showIcon(false);
		
		startDroidMovement();

		droid.hideHologram();
	}
	
	
	private void onCloseTunnelTest() {
		
		currentPhase = TutorialPhase.TunnelTest;
		
		missionBayButton.SetActive(false);
		garageButton.SetActive(true);
		tunneltestShipArrow.SetActive(true);	
		tunneltestArrow.SetActive(true);
		hangarShip.showIcon(false);
		
		startDroidMovement();
	}	
	
	private void planetTutorialClosedCompleted() {
		
		currentPhase = TutorialPhase.Complete;
		missionBayButton.SetActive(true);		
		garageButton.SetActive(true);

		
		// show map if ship created
		if (GameStateManager.instance.specificationsManager.currentShip != null) {
			mapButton.SetActive(true);	
			hangarShip.showIcon(false);
		}
		
		startDroidMovement();
		
		shouldShowTip = false;
	}


	public void showShipInfo() {
		// Only between creating a ship and visiting the tunnel test, opening ship info moves the
		// arrow from tunneltestShipArrow to tunneltestArrow; hideShipInfo moves it back.
		if ((!GameStateManager.instance.hasVisitTunnelTest()) && GameStateManager.instance.hasCreatedShip())  {
			tunneltestShipArrow.SetActive(false);
			tunneltestArrow.SetActive(true);		
		} 		
	}		
	
	public void hideShipInfo() {
		if ((!GameStateManager.instance.hasVisitTunnelTest()) && GameStateManager.instance.hasCreatedShip())  {
			tunneltestShipArrow.SetActive(true);
			tunneltestArrow.SetActive(false);		
		} 
	}		

}
