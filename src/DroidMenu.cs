/*
 * Opens and closes the droid's menu. A click whose raycast hits the droid's hit area stops the
 * droid, plays the menu intro, switches sounds and disables DroidManager's scripts and objects;
 * this happens only if the droid is assembled and nothing else blocks the click. closeDroidMenu
 * reverses each of these steps. Listeners learn of both changes through OnShowMenu and OnHideMenu.
 * The animator's "showmenu" bool and isShowing track the open state. showSettings hides the droid
 * canvas until the spawned Settings raises its close event.
 */
using UnityEngine;
using UniRx;

public class DroidMenu : MonoBehaviour {

    public delegate void OnShowMenuEvent();
    public event OnShowMenuEvent OnShowMenu;

    public delegate void OnHideMenuEvent();
    public event OnHideMenuEvent OnHideMenu;

    public Transform droidHitArea;
    public Droid droid;
    public Animator droidMenuAnimator;
    public Canvas droidCanvas;
    public DroidBackground flicker;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the live menu only while that
    /// component exists.
    /// </summary>
    public static DroidMenu instance;

    public Transform closeButton;

    bool isShowing;
    Settings settings;

    /// <summary>
    /// When false, clicks on the droid do not open the menu; closing is unaffected.
    /// </summary>
    public bool canBeShown = true;

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    void Start() {
        // Starting in the reverse intro with showmenu false leaves the menu closed; Update also
        // ignores clicks while that reverse state plays.
        hideMenu();
    }

    void showDroidMenu() {
        if (OnShowMenu != null) OnShowMenu();

        isShowing = true;

        // Restores the close button, which closeDroidMenu shrinks to zero scale.
        closeButton.localScale = Vector3.one;

        droidCanvas.gameObject.SetActive(true);
        flicker.show();

        droidMenuAnimator.Play("droidMenuIntro", 0, 0);
        droidMenuAnimator.SetBool("showmenu", true);

        SoundManager.instance.playSound(SoundEvent.DROID_SHOWMENU);
        SoundManager.instance.fadeIn(SoundEvent.DROID_MENU_LOOP);
        SoundManager.instance.fadeOut(SoundEvent.DROID_MOVE_LOOP);
        SoundManager.instance.fadeOut(SoundEvent.DROID_MOVETURN_LOOP);

        droid.stopTalking();

        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_DROID_MENU);
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            // Each guard drops the click: droid not built, info text on screen, menu still
            // animating closed, menu already open, or opening disabled.
            if (GameStateManager.instance.isDroidAssembled() == false) return;
            if (InfoText.showing != 0) return;
            if (droidMenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("droidMenuIntroReverse")) return;
            if (isShowing == true) return;
            if (canBeShown == false) return;

            RaycastHit hitInfo = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hitInfo)) {
                if (hitInfo.transform == droidHitArea) {
                    droid.stopMoving();
                    droid.lookAtUser();
                    showDroidMenu();
                    DroidManager.instance.setScriptsEnabled(false);
                    DroidManager.instance.setGameObjectsEnabled(false);
                }
            }
        }
    }

    public void closeDroidMenu() {
        // Ignores calls when the menu is not open, so a second close does nothing.
        if (droidMenuAnimator.GetBool("showmenu") == false) return;

        isShowing = false;
        hideMenu();

        droid.startMoving();

        // The close button is hidden 0.1 seconds later rather than at once; AddTo ties the
        // subscription to this component's lifetime.
        LeakTrackingRx.Track(Observable.Return(Unit.Default)
        .Delay(System.TimeSpan.FromSeconds(0.1f)))
        .Subscribe(x => {
            closeButton.localScale = Vector3.zero;
        }).AddTo(this);

        DroidManager.instance.setScriptsEnabled(true);
        DroidManager.instance.setGameObjectsEnabled(true);

        if (OnHideMenu != null) OnHideMenu();

        CancelInvoke("delayedShowDroidMenu");

        SoundManager.instance.playSound(SoundEvent.DROID_HIDEMENU);
        SoundManager.instance.fadeOut(SoundEvent.DROID_MENU_LOOP);
        SoundManager.instance.fadeInVolume(SoundEvent.DROID_MOVE_LOOP);
        SoundManager.instance.fadeInVolume(SoundEvent.DROID_MOVETURN_LOOP);

        droid.startTalking();
    }

    void hideMenu() {
        droidMenuAnimator.Play("droidMenuIntroReverse", 0, 0);
        droidMenuAnimator.SetBool("showmenu", false);
    }

    public void showSettings() {
        GameObject settingsGO = (GameObject)Instantiate(Resources.Load("Prefabs/Settings"));
        settings = settingsGO.GetComponent<Settings>();
        // settings holds the latest spawned instance; closeSettings unsubscribes from it and shows
        // the droid canvas again.
        settings.OnCloseSettings += closeSettings;

        droidCanvas.enabled = false;
    }

    void closeSettings() {
        settings.OnCloseSettings -= closeSettings;

        droidCanvas.enabled = true;
    }

	public void LeaveHangar(){
		SoundManager.instance.playRandomSound( SoundEvent.DROID_HAPPY );
	}
}
