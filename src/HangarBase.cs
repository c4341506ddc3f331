/*
 * Drives the hangar scene's camera and ship transitions. On Start it checks which scene was left
 * and plays the matching arrival animation, and UI callbacks start departures toward the garage,
 * tunnel or a location. Every timed transition sets CurrentAnimation, turns Animating on and loads
 * a countdown into _animationProgress. Update counts that down and, at zero, loads the next scene
 * or unlocks the droid menu and map, then resets CurrentAnimation to None. Update also eases the
 * camera field of view toward a target and writes it to each camera in _cameras. A reactive
 * subscription shows the tunnel mask only during tunnel animations.
 */
using UnityEngine;
using UniRx;
using System;

public class HangarBase : MonoBehaviour {

	/// <summary>
	/// Names the running transition. Update reads it when the countdown ends to choose the
	/// follow-up action, then sets it back to None.
	/// </summary>
	public readonly ReactiveProperty<HangarAnimation> CurrentAnimation=new ReactiveProperty<HangarAnimation>(HangarAnimation.None);
	/// <summary>
	/// True while _animationProgress counts down. StartReactive combines it with CurrentAnimation
	/// to toggle the tunnel mask.
	/// </summary>
	public readonly BoolReactiveProperty Animating=new BoolReactiveProperty(false);

	public GameObject _tunnelMask;

	public GameObject _ship;
	
	public GameObject _shipContainer;

	public GameObject _noiseContainer;

	public GameObject _mainUI;
	public GameObject _shipUI;

	public Map _map;

	public GameObject[] _shipUIButtons;

	public HangarShip _hangarShip;
	public SelectPilot _selectPilot;

	public Droid _droid;

	/// <summary>
	/// Start compares this with the previous scene's location. When they differ, the ship flies in
	/// from a location.
	/// </summary>
	protected Location _currentLocation;
	/// <summary>
	/// Stored by ToLocationScene so that Update can load this location and scene once the departure
	/// countdown reaches zero.
	/// </summary>
	protected LocationScene _nextLocationScene=new LocationScene(Location.None,Scene.NONE);

	// Animation of hangar parts
	protected float _animationProgress;

	public CameraSwipeController _swipeController;
	
	// Zooming ship
	public float _cameraDefaultFOV=26.4f;
	/// <summary>
	/// Target field of view while ship options are shown; the default value is restored on hide and
	/// on ToTunnel.
	/// </summary>
	public float _cameraZoomedShipFOV=15f;
	
	/// <summary>
	/// Value being eased each frame. Start seeds it with the default, so the first zoom starts from
	/// 26.4 unless that default is changed.
	/// </summary>
	protected float _currentCameraFOV;
	
	protected float _currentTargetCamearFOV;
	
	/// <summary>
	/// Set by ShowShipOptions, HideShipOptions and ToTunnel. Update clears it once the value is
	/// within 0.1 of the target.
	/// </summary>
	protected bool _animatingFOV;
	
	/// <summary>
	/// Update starts easing only once this is below zero, so at 0 easing begins one frame after the
	/// request. ToTunnel sets it to 0.6 to match the swipe delay. Nothing resets it afterwards, so
	/// later zooms start at once.
	/// </summary>
	protected float _animatingFOVDelay;
	
	public Camera[] _cameras;
	
	public HangarTutorial hangarTutorial;

    public GameObject newPartsObject;
	
	// Use this for initialization
	void Start () {
		_currentCameraFOV=_cameraDefaultFOV;

		GameStateManager.instance.currentMission=null;

		// It came from tunnel
		if(GameStateManager.instance.getPreviousScene()==Scene.TUNNEL) {
			// Arriving from the tunnel, rotation 10 matches the targetRotation that ToTunnel left
			// the swipe controller heading for.
			_swipeController.touchDisabled=true;
			_swipeController.touchDisabledAfterAnimation=false;
			_swipeController.rotation=10;

			// Set before FromTunnel because FromTunnel starts the countdown but does not set
			// CurrentAnimation. Without it, Update would never unlock the droid menu and map.
			CurrentAnimation.Value=HangarAnimation.FromTunnel;
			FromTunnel(true);
		}
		else if(GameStateManager.instance.getPreviousScene()==Scene.GARAGE) {
			FromGarage();
		}
		else if(GameStateManager.instance.previousLocationScene.location!=_currentLocation) {
			CurrentAnimation.Value=HangarAnimation.FromLocation;
			FromLocation();
		}
		else {
			// No arrival animation; -3 is the resting rotation that FromGarage and HideShipOptions
			// also aim for.
			_swipeController.rotation=-3;
		}
		// Subscribed after the arrival state is set. Because reactive properties push their
		// current values on subscribe, the tunnel mask starts in the right state.
		StartReactive();
	}
	
	/// <summary>
	/// The mask is active only while Animating is true and the animation is ToTunnel or FromTunnel.
	/// DistinctUntilChanged avoids repeated SetActive calls, Where skips a missing mask, and AddTo
	/// ties the subscription to this component.
	/// </summary>
	protected virtual void StartReactive() {
		(Animating).CombineLatest(CurrentAnimation.Select(x=> x==HangarAnimation.ToTunnel || x==HangarAnimation.FromTunnel),(l,r) => l && r)
		.DistinctUntilChanged()
		.Where (x=>_tunnelMask!=null)
		.Subscribe((x) => {
			_tunnelMask.SetActive(x);
		})
		.AddTo(this);
	}
	
	// Update is called once per frame
	void Update () {
		if(Animating.Value) {
			// Example: ToGarage loads 1, so the garage loads about one second later. A countdown
			// of 0 finishes on the next frame.
			_animationProgress-=Time.deltaTime;
			if(_animationProgress<=0) {
				Debug.Log("current anim:"+CurrentAnimation.Value);
				// Cleared before the branches, which also hides the tunnel mask.
				Animating.Value=false;
				
				if(CurrentAnimation.Value==HangarAnimation.ToGarage) {
					GameStateManager.instance.loadScene(Scene.GARAGE,GameStateManager.LoadingScreenMode.ExcludeFromTransition);
				}
				else if(CurrentAnimation.Value==HangarAnimation.FromTunnel) {
					// Animating from tunnel - unlock UI				
					DroidMenu.instance.canBeShown=true;
					_map.canBeShown=true;
					
					// Show tip
					if(hangarTutorial.shouldShowTip) {
						// The int overload of Random.Range excludes its upper bound, so the tip
						// number is 1 to 8.
						InfoText info=InfoText.showMessage("TUNNELTEST/TIP"+UnityEngine.Random.Range(1,9));
						info.OnClose+=onTunnelTipClose;
					}
				}
				else if(CurrentAnimation.Value==HangarAnimation.ToTunnel) {
					GameStateManager.instance.loadScene(Scene.TUNNEL,GameStateManager.LoadingScreenMode.ExcludeFromTransition);
				}
				else if(CurrentAnimation.Value==HangarAnimation.FromLocation) {
					// Animating from location - unlock UI				
					DroidMenu.instance.canBeShown=true;
					_map.canBeShown=true;
				}
				else if(CurrentAnimation.Value==HangarAnimation.ToLocation) {
					// Uses the target stored by ToLocationScene.
					GameStateManager.instance.loadLocationSceneDelayed(_nextLocationScene.location,_nextLocationScene.scene,GameStateManager.LoadingScreenMode.ExcludeFromTransition);
				}
				
				CurrentAnimation.Value=HangarAnimation.None;
			}
			else if(CurrentAnimation.Value==HangarAnimation.FromTunnel) {
				// While the arrival from the tunnel is still running, the ship icon is hidden
				// again every frame.
				_hangarShip.hideIcon();
			}
		}
		
		if(_animatingFOV) {
			if(_animatingFOVDelay<0) {
				// Moves 20% of the remaining gap each frame, so the speed depends on frame rate.
				// Example: from 26.4 toward 15, the first frame gives 26.4 - 0.2*11.4 = 24.12.
				_currentCameraFOV=Mathf.Lerp(_currentCameraFOV,_currentTargetCamearFOV,0.2f);
				// Easing stops within ±0.1 of the target; the value is not snapped onto it.
				if(_currentCameraFOV>_currentTargetCamearFOV-0.1 && _currentCameraFOV<_currentTargetCamearFOV+0.1) {
					_animatingFOV=false;
				}
				
				foreach(Camera camera in _cameras) {
					camera.fieldOfView=_currentCameraFOV;
				}
			}
			else {
				_animatingFOVDelay-=Time.deltaTime;
			}
		}
	}
	
	void onTunnelTipClose() {
	}
	
	/// <summary>
	/// Only opens pilot selection and swaps the ambient loops. The flight itself starts when
	/// CharacterSelected is called.
	/// </summary>
	public void TunnelClicked() {
		_selectPilot.Show();
		
		CloseShipInfo();	
		_droid.stopTalking();
		
		SoundManager.instance.fadeOut(SoundEvent.GENERAL_AMBIENT);
		SoundManager.instance.fadeIn(SoundEvent.TUNNELTEST_PILOT_SELECT_AMBIENT);
		SoundManager.instance.fadeIn(SoundEvent.DROID_MENU_LOOP);
	}
	
	// PilotSelect confirms from tunnel
	public void CharacterSelected () {
		// Set before ToTunnel, which does not set it itself. Update needs ToTunnel here to load
		// the tunnel scene.
		CurrentAnimation.Value=HangarAnimation.ToTunnel;
		ToTunnel(true);
	}

	// Get in the hangar
	public void HatchClicked () {
		SoundManager.instance.playSound(SoundEvent.GENERIC_OK);

		// Without a current ship the player goes to the garage; otherwise the ship options open.
		if(GameStateManager.instance.specificationsManager.currentShip==null) {
			ToGarage();
		}
		else {
			ShowShipOptions();
		}
	}

	public void ShipBackClicked () {
		HideShipOptions();
	}
	
	public void GarageClicked () {
		ToGarage();
	}
	
	public void BuilderClicked () {
		ToBuilder();
	}
	
	// To mission bay
	public void MissionBayClicked () {
		GameStateManager.instance.currentMission=null;
		GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSOVERVIEW,GameStateManager.LoadingScreenMode.ExcludeFromTransition);
	}	

	// Locations click
	public void LocationClicked(LocationScene LocationScene) {
		ToLocationScene(LocationScene);
	}

	/// <summary>
	/// Zooms the camera in, turns the ship to -12, and keeps touch disabled after the swipe
	/// animation ends.
	/// </summary>
	void ShowShipOptions () {
		// UI
		_shipUI.SetActive(true);
		_mainUI.SetActive(false);

		// Ship swipe
		_swipeController.touchDisabled=true;
		_swipeController.targetRotation=-12;
		_swipeController.targetRotationVelocity=0.2f;
		_swipeController.touchDisabledAfterAnimation=true;
		
		// Camera's FoV
		_animatingFOV=true;
		_currentTargetCamearFOV=_cameraZoomedShipFOV;

		// Ship icons
		_hangarShip.hideIcon();
		_hangarShip.startRotation();

		// Tutorial
		hangarTutorial.showShipInfo();

		SoundManager.instance.playSound(SoundEvent.HANGAR_ZOOM_SHIP_IN);
	}

	/// <summary>
	/// Reverses ShowShipOptions: it restores the default zoom and sets the ship back toward the -3
	/// rest rotation.
	/// </summary>
	void HideShipOptions () {
		// UI
		_shipUI.SetActive(false);
		_mainUI.SetActive(true);

		// Ship swipe
		_swipeController.targetRotation=-3f;
		_swipeController.touchDisabledAfterAnimation=false;
		
		// Camera's FoV
		_animatingFOV=true;
		_currentTargetCamearFOV=_cameraDefaultFOV;

		// Ship icons
		_hangarShip.showIcon(false);
		_hangarShip.endRotation();

		// Tutorial
		hangarTutorial.hideShipInfo();

		SoundManager.instance.playSound(SoundEvent.HANGAR_ZOOM_SHIP_OUT);

		// The new-parts dot, shrunk by HideNewPartsDot, pops back in after the ship options close.
		ShowNewPartsDot();
	}

	/// <summary>
	/// Shrinks the dot from scale 1 to 0 over 0.25 s. The object stays active at zero scale.
	/// </summary>
	void HideNewPartsDot () {
		LeanTween.value(gameObject,1f,0f,0.25f).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float progress)=>{
			newPartsObject.transform.localScale=new Vector3(progress,progress,progress);
		}).setOnComplete((qwe)=>{
		});
	}

	void ShowNewPartsDot () {
		newPartsObject.SetActive(false);
		// The dot is hidden first, then after 0.35 s it is reactivated on each tween update and
		// grown from 0 to 1. The easeOutBack curve overshoots past 1 before settling.
		LeanTween.value(gameObject,0f,1f,0.25f).setDelay(0.35f).setEase(LeanTweenType.easeOutBack).setOnUpdate((float progress)=>{
			newPartsObject.SetActive(true);
			newPartsObject.transform.localScale=new Vector3(progress,progress,progress);
		}).setOnComplete((qwe)=>{
		});
	}

	/// <summary>
	/// One-second countdown; Update then loads the garage. The ship is turned to -10, the rotation
	/// FromGarage starts from on return.
	/// </summary>
	void ToGarage () {
		_mainUI.SetActive(false);
		_shipUI.SetActive(false);
	
		CurrentAnimation.Value=HangarAnimation.ToGarage;
		Animating.Value=true;
		_animationProgress=1f;

		// Hide icon
		_hangarShip.hideIcon();

		// Disable rotation
		_swipeController.touchDisabled=true;
		_swipeController.targetRotation=-10;
		_swipeController.targetRotationVelocity=0.2f;
		_swipeController.touchDisabledAfterAnimation=true;
	}

	/// <summary>
	/// Loads the builder without a hangar countdown and shrinks the new-parts dot.
	/// </summary>
	void ToBuilder () {
		GameStateManager.instance.loadSceneDelayed(Scene.BUILDER,GameStateManager.LoadingScreenMode.ExcludeFromTransition);
		HideNewPartsDot();
		CloseShipInfo();
	}

    public void PhotoboothClicked()
    {
        GameStateManager.instance.loadSceneDelayed(Scene.PHOTOBOOTH, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
        HideNewPartsDot();
        CloseShipInfo();
    }

	// Animates parts from garage
	void FromGarage () {
		// A short 0.3 s countdown. The ship rotates from -10 back toward -3 while touch stays
		// disabled.
		CurrentAnimation.Value=HangarAnimation.FromGarage;
		Animating.Value=true;
		_animationProgress=0.3f;

		// Disable rotation
		_swipeController.touchDisabled=true;
		_swipeController.rotation=-10;
		_swipeController.targetRotation=-3f;
		_swipeController.targetRotationVelocity=0.05f;
		_swipeController.touchDisabledAfterAnimation=false;
	}

	void PlayCloseHatchSound () {
	}

	/// <summary>
	/// The ship waits 0.3 s, then moves 15 units along local x over 1.4 s. When animated, the 2 s
	/// countdown outlasts those 1.7 s before the tunnel loads. When not animated, it loads on the
	/// next frame.
	/// </summary>
	void ToTunnel (bool animated) {
	
		_mainUI.SetActive(false);
		
		_shipUI.SetActive(false);
	
		float shipAnimDuration=1.4f;

		// Camera's FOV
		_animatingFOV=true;
		_currentTargetCamearFOV=_cameraDefaultFOV;

		// Move ship
		iTween.MoveBy(_shipContainer,iTween.Hash("x",15f,"islocal",true,"time",shipAnimDuration,"delay",0.3f,"easetype",iTween.EaseType.easeInQuint));
		iTween.RotateTo(_ship,iTween.Hash("x",274f,"y",192f,"z",178f,"islocal",true,"time",0.6f,"easetype",iTween.EaseType.easeOutQuad));

		// Swipes
		_swipeController.targetRotation=10;
		_swipeController.targetRotationDelay=0.6f;
		_swipeController.targetRotationVelocity=0.05f;
		
		// The field of view starts easing back to the default together with the delayed swipe
		// rotation.
		_animatingFOVDelay=_swipeController.targetRotationDelay;
		
		Animating.Value=true;
		_animationProgress=animated ? 2 : 0;
		
		// Sounds
		SoundManager.instance.playSound(SoundEvent.HANGAR_TO_TUNNEL);
		SoundManager.instance.playRandomSoundDelayed(SoundEvent.DROID_SCREAMING,0.7f);

		// Records that the tunnel was visited.
		GameStateManager.instance.setVisitTunnelTest(true);
	}

	/// <summary>
	/// Locks the droid menu and map until Update's FromTunnel branch unlocks them.
	/// </summary>
	void FromTunnel (bool animated) {
		DroidMenu.instance.canBeShown=false;
		_map.canBeShown=false;

		// Set ship at the tunnel
		Vector3 shipPos=_shipContainer.transform.localPosition;
		// ToTunnel moved the ship +15 along x. Placing it at 15 and moving it by -15 ends it at
		// local x = 0.
		shipPos.x=15;
		_shipContainer.transform.localPosition=shipPos;
		
		float shipAnimDuration=animated ? 2 : 0;

		// Move ship back
		iTween.MoveBy(_shipContainer,iTween.Hash("x",-15f,"islocal",true,"time",shipAnimDuration,"easetype",iTween.EaseType.easeOutQuint));
		
		// A quick snap to a first orientation, followed by an ease to the resting orientation
		// 274/198/256 that FromLocation also uses.
		iTween.RotateTo(_ship,iTween.Hash("x",289.1597f,"y",194.3948f,"z",0f,"islocal",true,
		                                  "delay",0,"time",animated ? 0.1f : 0f));

		iTween.RotateTo(_ship,iTween.Hash("x",274f,"y",198f,"z",256f,"islocal",true,
		                                  "delay",animated ? 0.8f : 0,
		                                  "time",animated ? 0.6f : 0f,"easetype",iTween.EaseType.easeOutQuad));
		
		_swipeController.targetRotationDelay=0.5f;
		_swipeController.targetRotation=-4f;
		_swipeController.targetRotationVelocity=0.02f;

		Animating.Value=true;
		_animationProgress=animated ? 2.5f : 0f; // Image was full screen when scene was loaded, animation is a bit bigger
		
		SoundManager.instance.playSoundDelayed(SoundEvent.HANGAR_FROM_TUNNEL,1f);
	}

	/// <summary>
	/// Mirrors ToTunnel along local z with a different yaw. It stores the target for Update and
	/// leaves the field of view unchanged.
	/// </summary>
	void ToLocationScene (LocationScene locationScene,bool animated=true) {
	
		_nextLocationScene=locationScene;
	
		_mainUI.SetActive(false);
		
		_shipUI.SetActive(false);
	
		float shipAnimDuration=1.4f;

		// Move ship
		iTween.MoveBy(_shipContainer,iTween.Hash("z",15f,"islocal",true,"time",shipAnimDuration,"delay",0.3f,"easetype",iTween.EaseType.easeInQuint));
		iTween.RotateTo(_ship,iTween.Hash("x",274f,"y",102f,"z",178f,"islocal",true,"time",0.6f,"easetype",iTween.EaseType.easeOutQuad));

		// Swipes
		_swipeController.targetRotation=10;
		_swipeController.targetRotationDelay=0.6f;
		_swipeController.targetRotationVelocity=0.05f;
		

		_animationProgress=animated ? 2 : 0;
		
		// Set before Animating so that the reactive tunnel mask never sees Animating combined with
		// an older animation value.
		CurrentAnimation.Value=HangarAnimation.ToLocation;
		
		Animating.Value=true;
	}

	/// <summary>
	/// Mirrors FromTunnel along z and is always animated. The 2.5 s countdown outlasts the 2 s move
	/// back to z = 0.
	/// </summary>
	void FromLocation () {
		DroidMenu.instance.canBeShown=false;
		_map.canBeShown=false;

		// Set ship at the location
		Vector3 shipPos=_shipContainer.transform.localPosition;
		shipPos.z=15;
		_shipContainer.transform.localPosition=shipPos;
		
		float shipAnimDuration=2;

		// Move ship back
		iTween.MoveBy(_shipContainer,iTween.Hash("z",-15f,"islocal",true,"time",shipAnimDuration,"easetype",iTween.EaseType.easeOutQuint));
		
		// Straighten
		iTween.RotateTo(_ship,iTween.Hash("x",274f,"y",198f,"z",256f,"islocal",true,
		                                  "delay",0,"time",0.1f));

		_swipeController.targetRotationDelay=0.5f;
		_swipeController.targetRotation=-4f;
		_swipeController.targetRotationVelocity=0.02f;

		Animating.Value=true;
		_animationProgress=2.5f; 
	}
	
	/// <summary>
	/// Plays the Pressed state on each button. After 0.7 s, DelayedShipInfoHide deactivates them,
	/// leaving the animation time to play.
	/// </summary>
	void CloseShipInfo() {
		foreach(GameObject button in _shipUIButtons) {
			button.GetComponent<Animator>().Play("Pressed");
			Invoke("DelayedShipInfoHide",0.7f);
		}
	}
	
	void DelayedShipInfoHide() {
		foreach(GameObject button in _shipUIButtons) {
			button.SetActive(false);
		}
	}
	
	/// <summary>
	/// Reverses the audio swap done by TunnelClicked and reactivates the ship info buttons.
	/// </summary>
	public void ShipInfoShow() {
		_droid.startTalking();
		
		SoundManager.instance.fadeIn(SoundEvent.GENERAL_AMBIENT);
		SoundManager.instance.fadeOut(SoundEvent.TUNNELTEST_PILOT_SELECT_AMBIENT);
		SoundManager.instance.fadeOut(SoundEvent.DROID_MENU_LOOP);
		
		foreach(GameObject button in _shipUIButtons) {
			button.SetActive(true);
		}
	}
}
