/*
 * Drives the galaxy map menu. showMapMenu shows the UI and planet menu, plays the intro, locks
 * camera swiping, disables the listed scripts and objects, and subscribes to the map-closed
 * animation signal. Selecting a location stores it and calls hideMenu, which fires the
 * pre-selected event and plays the outro. When MapMenuClosed reports that the animator state has
 * exited, closeMapMenu restores everything, fires the selected event with the stored location,
 * clears it and unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;

public class Map : MonoBehaviour {
    public delegate void OnShowMenuEvent();
    public event OnShowMenuEvent OnShowMenu;

    public delegate void OnHideMenuEvent();
    public event OnHideMenuEvent OnHideMenu;

    public CameraSwipeController cameraController;

    public Transform planets;
    public MonoBehaviour[] disableScriptsDuringMenu;
    public GameObject[] disableGameObjectsDuringMenu;

    public HangarTutorial hangarTutorial;

    /// <summary>
    /// Taken in Awake from the first PlanetMenu among the children, inactive ones included; Awake
    /// throws if there is none.
    /// </summary>
    private PlanetMenu _planetMenu = null;

    [System.Serializable]
    public class selectedLocationEvent : UnityEvent<LocationScene> { }

    [SerializeField]
    public selectedLocationEvent onSelectedLocationEvent;

    [System.Serializable]
    public class preSelectedLocationEvent : UnityEvent<LocationScene> { }

    [SerializeField]
    public preSelectedLocationEvent onPreSelectedLocationEvent;

    private Animator _mapUIMenuAnimator = null;
    public GameObject mapUI;
    public GameObject mapOverlayUI;
    public DroidBackground flicker;

    /// <summary>
    /// Holds the location picked in OnLocationSelected until closeMapMenu passes it on; null means
    /// the map was closed without a choice.
    /// </summary>
    private LocationScene _toLocationScene = null;

    public bool canBeShown = true;

    void Awake() {
        _planetMenu = GetComponentsInChildren<PlanetMenu>(true)[0];
        _mapUIMenuAnimator = mapUI.GetComponent<Animator>();
    }

    void Start() {
    }

    public void showMapMenu() {
        if (OnShowMenu != null) OnShowMenu();


        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_GALAXY_MAP);

        mapUI.SetActive(true);
        _planetMenu.Show();

        // During the planet tutorial phase, Jakku is marked as the tutorial planet.
        if (hangarTutorial.currentPhase == HangarTutorial.TutorialPhase.Planet) {
            _planetMenu.SetTutorialPlanet(Location.Jakku);
        }

        flicker.show();

        _mapUIMenuAnimator.Play("mapMenuIntro", 0, 0);
        _mapUIMenuAnimator.SetBool("showmenu", true);

        cameraController.disableSwipeRotation = true;

        setScriptsEnabled(false);
        setGameObjectsEnabled(false);

        hangarTutorial.hideMapArrow();

        // Paired with RemoveListener in closeMapMenu, so each opening gets one close callback.
        MapMenuClosed.onMapMenuAnimationClosed.AddListener(OnMapMenuAnimationClosed);
    }

    public void OnLocationSelected( LocationScene locationScene ) {
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_GALAXY_MAP_SELECT);
        _toLocationScene = locationScene;
        hideMenu();
    }

    public void OnMapMenuAnimationClosed()
    {
        closeMapMenu();
    }

    public void closeMapMenu() {
        cameraController.disableSwipeRotation = false;

        setScriptsEnabled(true);
        setGameObjectsEnabled(true);

        if (OnHideMenu != null) OnHideMenu();
        
        _planetMenu.Hide();

        CancelInvoke("delayedShowMapMenu");

        hangarTutorial.showMapArrow();

        if (_toLocationScene != null && onSelectedLocationEvent != null) {
            onSelectedLocationEvent.Invoke(_toLocationScene);
        }
        // Cleared so a later close without a selection does not replay the last location.
        _toLocationScene = null;

        MapMenuClosed.onMapMenuAnimationClosed.RemoveListener(OnMapMenuAnimationClosed);
    }

    /// <summary>
    /// With no selection stored, the pre-selected event is skipped; the close analytic is logged
    /// only when doLogEvent is true.
    /// </summary>
    public void hideMenu(bool doLogEvent=false) {
        if (doLogEvent == true) AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_GALAXY_MAP_CLOSE);

        if (_toLocationScene != null && onPreSelectedLocationEvent != null) {
            onPreSelectedLocationEvent.Invoke(_toLocationScene);
        }

        _planetMenu.HidePlanets();
        _mapUIMenuAnimator.Play( "mapMenuOutro" );
        _mapUIMenuAnimator.SetBool( "showmenu", false );
    }

    public void setScriptsEnabled(bool status) {
        foreach(MonoBehaviour script in disableScriptsDuringMenu) {
            script.enabled = status;
        }
    }

    public void setGameObjectsEnabled(bool status) {
        foreach(GameObject obj in disableGameObjectsDuringMenu) {
            obj.SetActive(status);
        }
    }
}
