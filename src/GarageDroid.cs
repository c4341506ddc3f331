using UnityEngine;
using MyLego.Model;
using UniRx;

public class GarageDroid : MonoBehaviour {

	public Droid droid;
	public WaypointTarget startWaypoint;
	public WaypointTarget endWaypoint;
	public GameObject emptyHud;

	private int lastKnownNumberOfShips;

	public InfoText tutorialText;
	public GameObject backgroundClickCatcher;

	// Use this for initialization
	void Start () {

		// Players who already made a ship never see the droid or the background click catcher.
		if(GameStateManager.instance.hasCreatedShip()){
			Destroy(backgroundClickCatcher);
			droid.stopAllSounds();
			Destroy(droid.gameObject);
		}else{
			InitDroid();
		}
	}

	public void RemoveTextMessage(){
		if(tutorialText != null){
			tutorialText.removeMessage();
		}
	}

	void droidArrivedAtWaypoint(Waypoint waypoint){
		droid.stopMoving();
		droid.lookAtUser();
		tutorialText = InfoText.showMessage ("TUTORIALNEW/GARAGEEMPTY");
		tutorialText.setDisableBackground(true);
		tutorialText.OnClose += onCloseTutorial;
		emptyHud.SetActive(true);
	}

	void onCloseTutorial(){

	}

	// Update is called once per frame
	void Update () {

		// Runs InitDroid again whenever the ship count changes, so deleting the last ship brings
		// the droid back; once Start destroyed the droid there is none to bring back.
		if(droid != null && GameStateManager.instance.specificationsManager.userModelSpecifications.Count != lastKnownNumberOfShips){
			InitDroid();
		}
	}

	void InitDroid(){
		lastKnownNumberOfShips = GameStateManager.instance.specificationsManager.userModelSpecifications.Count;

		droid.stopMoving();
		droid.placeAtWaypoint(startWaypoint.waypoint);
		emptyHud.SetActive(false);

		// The droid only walks in when the garage is empty. On arrival it shows the tutorial text
		// and the empty HUD.
		if(GameStateManager.instance.specificationsManager.userModelSpecifications.Count < 1){
			droid.moveToWaypointTarget(endWaypoint);
			droid.OnDroidArrived += droidArrivedAtWaypoint;
		}
	}
}
