/*
 * Runs the hangar scene's camera and ship sequences. On Start it checks the previous scene and
 * plays a matching arrival, and click handlers start departures. Each sequence sets
 * CurrentAnimation, raises Animating and puts a length in seconds into _animationProgress. Update
 * counts that down and, at zero, runs the finishing step for the current animation, such as
 * loading the next scene or re-enabling menus, then resets it to None. In the same Update, a
 * camera field-of-view ease runs toward a target value after an optional delay. The camera orbit
 * is steered through the shared CameraSwipeController by setting its target rotation, velocity and
 * touch flags.
 */
using System.CodeDom;
using UnityEngine;
using UniRx;

public class Hangar : MonoBehaviour
{
    /// <summary>
    /// Picks which finishing branch Update runs when the countdown reaches zero; Update sets it
    /// back to None after any branch.
    /// </summary>
    public readonly ReactiveProperty<HangarAnimation> CurrentAnimation = new ReactiveProperty<HangarAnimation>(HangarAnimation.None);
    /// <summary>
    /// True while the countdown in _animationProgress is running.
    /// </summary>
    public readonly BoolReactiveProperty Animating = new BoolReactiveProperty(false);
    public HangarDoor _door;
    public HangarHatch _hatch;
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
    /// Seconds left in the current sequence; Update subtracts frame time from it.
    /// </summary>
    private float _animationProgress = 0;
    public CameraSwipeController _swipeController;
    public float _cameraDefaultFOV = 26.4f;
    public float _cameraZoomedShipFOV = 15f;
    /// <summary>
    /// FOV last written to every camera in _cameras; it stays 0 until Start copies the default into
    /// it.
    /// </summary>
    private float _currentCameraFOV = 0f;
    /// <summary>
    /// FOV that Update eases the cameras toward while _animatingFOV is set.
    /// </summary>
    private float _currentTargetCamearFOV = 0f;
    private bool _animatingFOV = false;
    /// <summary>
    /// Seconds to wait before easing begins. Once it has been counted below zero it stays there
    /// until ThroughDoor sets it again, so later zooms start at once.
    /// </summary>
    private float _animatingFOVDelay = 0f;
    public Camera[] _cameras = null;
    public HangarTutorial hangarTutorial;
    public GameObject newPartsObject;
    /// <summary>
    /// Location of this hangar, compared with previous and requested locations to decide whether a
    /// fly-in or fly-out happens.
    /// </summary>
    private Location _currentLocation = Location.Wheel;
    /// <summary>
    /// Destination saved by ToLocationScene and read by Update when the ToLocation sequence
    /// finishes.
    /// </summary>
    private LocationScene _nextLocationScene = new LocationScene(Location.None, Scene.NONE);
    /// <summary>
    /// Static, so it outlives scene reloads; Start treats it like arriving from the garage and then
    /// clears it.
    /// </summary>
    public static bool FromGaragePending = false;


    private void Awake()
    {
        _droid.OnCenterOnDroid += CenterOnDroid;
    }

    // Use this for initialization
    private void Start()
    {
        // Seeds the current FOV so the first ease starts from the default and not from 0.
        _currentCameraFOV = _cameraDefaultFOV;

        GameStateManager.instance.currentMission = null;

        // The tunnel is checked first, then the garage or the pending flag, then any other real
        // location; if none match, no arrival plays and the camera just starts at -3.
        if (GameStateManager.instance.previousLocationScene.scene == Scene.TUNNEL)
        {
            // Touch stays off during the arrival, and rotation 10 snaps the camera toward the door
            // before FromTunnel sets the target to -4.
            _swipeController.touchDisabled = true;
            _swipeController.touchDisabledAfterAnimation = false;
            _swipeController.rotation = 10;

            // Must be set before FromTunnel so that Update later finishes with the FromTunnel
            // branch.
            CurrentAnimation.Value = HangarAnimation.FromTunnel;
            _door.Open(false);
            FromTunnel(true);

        }
        else if (GameStateManager.instance.previousLocationScene.scene == Scene.GARAGE || FromGaragePending)
        {
            FromGarage();
        }
        else if (GameStateManager.instance.previousLocationScene.location != _currentLocation && GameStateManager.instance.previousLocationScene.scene != Scene.NONE)
        {
            _swipeController.touchDisabled = true;
            _swipeController.touchDisabledAfterAnimation = false;
            _swipeController.rotation = 10;

            CurrentAnimation.Value = HangarAnimation.FromLocation;
            _door.Open(false);
            // Uses the tunnel fly-in, which also sets the countdown that ends in the FromLocation
            // branch.
            FromLocation();
        }
        else
        {
            _swipeController.rotation = -3;
        }


        // Cleared after every branch so a later ordinary entry does not replay the garage arrival.
        FromGaragePending = false;

        StartReactive();
    }

    protected virtual void StartReactive()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (Animating.Value)
        {
            // For example, ToGarage sets 1, so at 60 frames per second the garage load happens
            // after about 60 frames.
            _animationProgress -= Time.deltaTime;
            if (_animationProgress <= 0)
            {
                Animating.Value = false;
                if (CurrentAnimation.Value == HangarAnimation.ToGarage)
                {
                    GameStateManager.instance.loadLocationScene(_currentLocation, Scene.GARAGE, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
                }
                else if (CurrentAnimation.Value == HangarAnimation.FromTunnel)
                {
                    // Arrival finish: re-enables the droid menu and map, shows the ship icon and
                    // closes the door.
                    DroidMenu.instance.canBeShown = true;
                    _map.canBeShown = true;
                    _hangarShip.showIcon(false);
                    _door.Close();
                    if (hangarTutorial.shouldShowTip)
                    {
                        // Random.Range with integers excludes the upper bound, so the tip key ends
                        // in 1 through 8.
                        InfoText text = InfoText.showMessage("TUNNELTEST/TIP" + Random.Range(1, 9));
                        text.OnClose += onTunnelTipClose;
                    }
                }
                else if (CurrentAnimation.Value == HangarAnimation.ToTunnel)
                {
                    GameStateManager.instance.loadLocationScene(_currentLocation, Scene.TUNNEL, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
                }
                else if (CurrentAnimation.Value == HangarAnimation.FromLocation)
                {
                    DroidMenu.instance.canBeShown = true;
                    _map.canBeShown = true;
                    _hangarShip.showIcon(false);
                    _door.Close();
                }
                else if (CurrentAnimation.Value == HangarAnimation.ToLocation)
                {
                    GameStateManager.instance.loadHyperSpaceScene(_nextLocationScene.location, _nextLocationScene.scene, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
                }
                // Runs after every branch, including FromGarage, which has no finishing branch of
                // its own.
                CurrentAnimation.Value = HangarAnimation.None;
            }
            else if (CurrentAnimation.Value == HangarAnimation.FromTunnel || CurrentAnimation.Value == HangarAnimation.FromLocation)
            {
                _hangarShip.hideIcon();
            }
        }

        if (_animatingFOV)
        {
            if (_animatingFOVDelay < 0f)
            {
                // Moves 20 percent of the remaining gap on each frame, so the speed depends on
                // frame rate. For example, 26.4 toward 15 gives 24.12 after the first frame.
                _currentCameraFOV = Mathf.Lerp(_currentCameraFOV, _currentTargetCamearFOV, 0.2f);
                // Stops once within 0.1 of the target; the last value written is close to the
                // target but not set to it exactly.
                if (_currentCameraFOV > _currentTargetCamearFOV - 0.1 && _currentCameraFOV < _currentTargetCamearFOV + 0.1)
                {
                    _animatingFOV = false;
                }

                foreach (Camera _camera in _cameras)
                {
                    _camera.fieldOfView = _currentCameraFOV;
                }
            }
            else
            {
                _animatingFOVDelay -= Time.deltaTime;
            }
        }
    }

    private void onTunnelTipClose()
    {
        // The arrival closed the door before the tip appeared, so this acts only if the door was
        // opened again in the meantime; it then restarts a 1-second countdown.
        if (_door.IsOpen)
        {
            _door.Close();
            Animating.Value = true;
            _animationProgress = 1;
        }
    }

    /// <summary>
    /// Only opens pilot selection; the departure itself starts later in CharacterSelected. Swaps
    /// the ambient sound for the pilot-select loops, and ShipInfoShow swaps them back.
    /// </summary>
    public void TunnelClicked()
    {
        _selectPilot.Show();
        CloseShipInfo();

        _droid.stopTalking();
        SoundManager.instance.fadeOut(SoundEvent.GENERAL_AMBIENT);
        SoundManager.instance.fadeIn(SoundEvent.TUNNELTEST_PILOT_SELECT_AMBIENT);
        SoundManager.instance.fadeIn(SoundEvent.DROID_MENU_LOOP);
    }

    public void CharacterSelected()
    {
        CurrentAnimation.Value = HangarAnimation.ToTunnel;
        ToTunnel(true);
    }

    public void HatchClicked()
    {

        SoundManager.instance.playSound(SoundEvent.GENERIC_OK);
        // Without a current ship the hatch leads straight to the garage; with one it zooms in on
        // the ship options.
        if (GameStateManager.instance.specificationsManager.currentShip == null)
        {
            ToGarage();
        }
        else
        {
            ShowShipOptions();
        }
    }

    public void ShipBackClicked()
    {
        HideShipOptions();
    }

    public void GarageClicked()
    {
        ToGarage();
    }

    public void BuilderClicked()
    {
        // Needs at least two entries in _shipUIButtons.
        _shipUIButtons[1].GetComponent<Animator>().Play("Pressed");

        ToBuilder();
    }
    public void MissionBayClicked()
    {
        hangarTutorial.leavingHangar();
        GameStateManager.instance.currentMission = null;
        GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSOVERVIEW, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
    }

    public void LocationClicked(LocationScene locationScene)
    {
        // A click on the location scene the game is already in does nothing.
        if (GameStateManager.instance.currentLocationScene.Equals(locationScene))
        {
            return;
        }

        // Zooms in now, then ToLocationScene sets the target back to the default FOV with a delay
        // when it goes through the door.
        _animatingFOV = true;
        _currentTargetCamearFOV = _cameraZoomedShipFOV;

        _hangarShip.hideIcon();
        _droid.stopTalking();

        SoundManager.instance.fadeOut(SoundEvent.GENERAL_AMBIENT);
        SoundManager.instance.fadeIn(SoundEvent.TUNNELTEST_PILOT_SELECT_AMBIENT);
        SoundManager.instance.fadeIn(SoundEvent.DROID_MENU_LOOP);
        ToLocationScene(locationScene);
    }

    /// <summary>
    /// Swaps the main UI for the ship UI, swings the camera to -12, zooms the FOV in and spins the
    /// ship; HideShipOptions undoes each of these steps.
    /// </summary>
    private void ShowShipOptions()
    {
        _shipUI.SetActive(true);
        _mainUI.SetActive(false);
        _swipeController.touchDisabled = true;
        _swipeController.targetRotation = -12;
        _swipeController.targetRotationVelocity = 0.2f;
        // Keeps touch locked after the camera arrives, until HideShipOptions clears the flag.
        _swipeController.touchDisabledAfterAnimation = true;
        _animatingFOV = true;
        _currentTargetCamearFOV = _cameraZoomedShipFOV;
        _hangarShip.hideIcon();
        _hangarShip.startRotation();
        hangarTutorial.showShipInfo();

        SoundManager.instance.playSound(SoundEvent.HANGAR_ZOOM_SHIP_IN);

        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_HANGAR_BUILD_AREA);
    }

    private void HideShipOptions()
    {
        _shipUI.SetActive(false);
        _mainUI.SetActive(true);
        _swipeController.targetRotation = -3;
        _swipeController.touchDisabledAfterAnimation = false;
        _animatingFOV = true;
        _currentTargetCamearFOV = _cameraDefaultFOV;
        _hangarShip.showIcon();
        _hangarShip.endRotation();
        hangarTutorial.hideShipInfo();

        SoundManager.instance.playSound(SoundEvent.HANGAR_ZOOM_SHIP_OUT);

        ShowNewPartsDot();
    }

    private void HideNewPartsDot()
    {
        // Shrinks the dot from scale 1 to 0 over 0.25 s; the object stays active at zero scale.
        LeanTween.value(this.gameObject, 1, 0, 0.25f).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float progress) =>
        {
            newPartsObject.transform.localScale = new Vector3(progress, progress, progress);
        }).setOnComplete((object qwe) =>
        {
        });
    }

    private void ShowNewPartsDot()
    {
        // The dot is hidden first and reactivated on the first tween update after the 0.35 s
        // delay, so it does not show at its old scale while waiting.
        newPartsObject.SetActive(false);
        LeanTween.value(this.gameObject, 0, 1, 0.25f).setDelay(0.35f).setEase(LeanTweenType.easeOutBack).setOnUpdate((float progress) =>
        {
            newPartsObject.SetActive(true);
            newPartsObject.transform.localScale = new Vector3(progress, progress, progress);
        }).setOnComplete((object qwe) =>
        {
        });
    }


    /// <summary>
    /// Starts a 1-second countdown that Update ends with the garage load. The hatch's own move
    /// lasts 2 seconds, so the load comes while the hatch is still moving.
    /// </summary>
    private void ToGarage()
    {
        hangarTutorial.leavingHangar();
        _mainUI.SetActive(false);
        _shipUI.SetActive(false);
        CurrentAnimation.Value = HangarAnimation.ToGarage;
        Animating.Value = true;
        _animationProgress = 1;
        _hatch.Open();
        _hangarShip.hideIcon();
        _swipeController.touchDisabled = true;
        _swipeController.targetRotation = -10;
        _swipeController.targetRotationVelocity = 0.2f;
        _swipeController.touchDisabledAfterAnimation = true;

        // Avoids stacking the hatch sound when the click repeats during the sequence.
        if (!SoundManager.instance.isPlaying(SoundEvent.HANGAR_HATCH_OPEN))
            SoundManager.instance.playSound(SoundEvent.HANGAR_HATCH_OPEN);

    }

    private void ToBuilder()
    {
        hangarTutorial.leavingHangar();
        // Loads the scene with a delay, and the dot shrink and button hide run meanwhile.
        GameStateManager.instance.loadSceneDelayed(Scene.BUILDER, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
        HideNewPartsDot();
        CloseShipInfo();
    }
    public void PhotoboothClicked()
    {
        hangarTutorial.leavingHangar();
        GameStateManager.instance.loadSceneDelayed(Scene.PHOTOBOOTH, GameStateManager.LoadingScreenMode.ExcludeFromTransition);
        HideNewPartsDot();
        CloseShipInfo();
    }

    /// <summary>
    /// A short 0.3 s countdown while the hatch raises the ship back up and the camera swings from
    /// -10 to -3. Update has no FromGarage branch, so the countdown only resets the animation to
    /// None.
    /// </summary>
    private void FromGarage()
    {
        CurrentAnimation.Value = HangarAnimation.FromGarage;

        _hatch.Close();
        Animating.Value = true;
        _animationProgress = 0.3f;

        _swipeController.touchDisabled = true;
        _swipeController.rotation = -10;
        _swipeController.targetRotation = -3;
        _swipeController.targetRotationVelocity = 0.05f;
        _swipeController.touchDisabledAfterAnimation = false;

        // Invoke finds the method by its name string, so renaming PlayCloseHatchSound stops the
        // sound without any compile error.
        Invoke("PlayCloseHatchSound", 0.05f);
    }

    private void PlayCloseHatchSound()
    {
        SoundManager.instance.playSound(SoundEvent.HANGAR_HATCH_CLOSE);
    }

    private void ToTunnel(bool animated)
    {
        hangarTutorial.leavingHangar();
        ThroughDoor(animated);
        GameStateManager.instance.setVisitTunnelTest(true);
    }

    /// <summary>
    /// Shared departure for the tunnel and other locations. After 0.3 s the ship container slides
    /// 15 local units along x over 1.4 s while the ship turns toward the door.
    /// </summary>
    private void ThroughDoor(bool animated)
    {
        _mainUI.SetActive(false);
        _shipUI.SetActive(false);
        _door.Open();

        float time = 1.4f;
        _animatingFOV = true;
        _currentTargetCamearFOV = _cameraDefaultFOV;
        iTween
            .MoveBy(_shipContainer,
                iTween.Hash("x", 15f,
                            "islocal", true,
                            "time", time,
                            "delay", 0.3f,
                            "easetype", iTween.EaseType.easeInQuint));

        iTween
            .RotateTo(_ship,
                iTween.Hash("x", 274f,
                    "y", 192f,
                    "z", 178f,
                    "islocal", true,
                    "time", 0.6f,
                    "easetype", iTween.EaseType.easeOutQuad));
        _swipeController.touchDisabled = true;
        _swipeController.targetRotation = 10;
        _swipeController.targetRotationDelay = 0.6f;
        _swipeController.targetRotationVelocity = 0.05f;
        // Uses the camera's 0.6 s rotation delay so the FOV ease back to the default starts
        // together with the camera swing.
        _animatingFOVDelay = _swipeController.targetRotationDelay;
        Animating.Value = true;
        // With animated false the countdown is 0, so the finishing branch runs on the next Update.
        _animationProgress = animated ? 2f : 0f;
        SoundManager.instance.playSound(SoundEvent.HANGAR_TO_TUNNEL);
        SoundManager.instance.playRandomSoundDelayed(SoundEvent.DROID_SCREAMING, 0.7f);
    }

    /// <summary>
    /// Arrival through the door. The container is placed at x 15 and moved by -15 back to 0 over 2
    /// s. The ship snaps to one angle in 0.1 s, then turns to its rest angle after 0.8 s.
    /// </summary>
    private void FromTunnel(bool animated)
    {
        DroidMenu.instance.canBeShown = false;
        _map.canBeShown = false;

        Vector3 position = _shipContainer.transform.localPosition;
        position.x = 15;
        _shipContainer.transform.localPosition = position;
        float time = animated ? 2 : 0;
        iTween
            .MoveBy(_shipContainer,
                iTween.Hash("x", -15f,
                            "islocal", true,
                            "time", time,
                            "easetype", iTween.EaseType.easeOutQuint));

        iTween
            .RotateTo(_ship,
                iTween.Hash("x", 289.1597f,
                    "y", 194.3948f,
                    "z", 0f,
                    "islocal", true,
                    "delay", 0,
                    "time", animated ? 0.1f : 0));
        // Same rest angles that HangarShip.endRotation turns toward.
        iTween
            .RotateTo(_ship,
                iTween.Hash("x", 274f,
                    "y", 198f,
                    "z", 256f,
                    "islocal", true,
                    "delay", animated ? 0.8f : 0,
                    "time", animated ? 0.6f : 0,
                    "easetype", iTween.EaseType.easeOutQuad));
        _swipeController.targetRotationDelay = 0.5f;
        _swipeController.targetRotation = -4;
        _swipeController.targetRotationVelocity = 0.02f;
        Animating.Value = true;
        // 2.5 s is longer than the 2-second move, so the finishing branch runs after the ship has
        // stopped.
        _animationProgress = animated ? 2.5f : 0f;
        SoundManager.instance.playSoundDelayed(SoundEvent.HANGAR_FROM_TUNNEL, 1f);
    }

    /// <summary>
    /// Same camera zoom as ShowShipOptions but without swapping the UI; it is skipped for the
    /// current location.
    /// </summary>
    public void zoomInOnShip(LocationScene locationScene)
    {
        if (locationScene.location == _currentLocation)
        {
            return;
        }

        _swipeController.touchDisabled = true;
        _swipeController.targetRotation = -12;
        _swipeController.targetRotationVelocity = 0.2f;
        _swipeController.touchDisabledAfterAnimation = true;
        _animatingFOV = true;
        _currentTargetCamearFOV = _cameraZoomedShipFOV;
    }

    private void ToLocationScene(LocationScene locationScene, bool animated = true)
    {
        // Only the location is compared here, not the scene.
        if (locationScene.location == _currentLocation)
        {
            return;
        }

        _nextLocationScene = locationScene;
        CurrentAnimation.Value = HangarAnimation.ToLocation;
        ThroughDoor(animated);
    }

    private void FromLocation()
    {
        // Same fly-in as the tunnel arrival, but the camera turns faster, at 0.05 instead of 0.02.
        FromTunnel(true);
        _swipeController.targetRotationVelocity = 0.05f;
    }

    public void CenterOnDroid()
    {
        // Swings the camera to rotation 3 and locks touch until that swing ends.
        _swipeController.targetRotation = 3;
        _swipeController.targetRotationVelocity = 0.02f;
        _swipeController.touchDisabled = true;
        _swipeController.touchDisabledAfterAnimation = false;
    }

    void CloseShipInfo()
    {
        // The buttons are hidden after 0.7 s; Invoke finds DelayedShipInfoHide by its name string.
        Invoke("DelayedShipInfoHide", 0.7f);
    }

    void DelayedShipInfoHide()
    {
        foreach (GameObject button in _shipUIButtons)
        {
            button.SetActive(false);
        }
    }

    public void ShipInfoShow()
    {
        // Reverses the audio swap done by TunnelClicked and LocationClicked, and shows the ship
        // buttons again.
        _droid.startTalking();

        SoundManager.instance.fadeIn(SoundEvent.GENERAL_AMBIENT);
        SoundManager.instance.fadeOut(SoundEvent.TUNNELTEST_PILOT_SELECT_AMBIENT);
        SoundManager.instance.fadeOut(SoundEvent.DROID_MENU_LOOP);

        foreach (GameObject button in _shipUIButtons)
        {
            button.SetActive(true);
        }
    }
}
