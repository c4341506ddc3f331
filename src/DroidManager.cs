/*
 * Sets a static instance on Awake and, when the saved game state says the droid is not assembled,
 * spawns the assembly prefab, locks camera swiping, disables the listed scripts and objects, and
 * parks the main camera at a start point. The assembly's OnDroidAssembled event calls
 * droidAssembled, which restores those scripts and objects, awards force points, shows the hangar
 * message and begins easing the camera back in Update. Closing that message restarts the droid's
 * movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DroidManager : MonoBehaviour
{
    public static DroidManager instance;

    public MonoBehaviour[] disableScriptsDuringMenu;
    public GameObject[] disableGameObjectsDuringMenu;
    public GameObject[] disableGameObjectsDuringAssembly;
    public HangarTutorial hangarTutorial;

    public Droid droid;
    DroidAssembly droidAssembly;
    public CameraSwipeController cameraSwipeController;
    bool _assemblyJustCompleted;

    public Transform mainCameraStartPosition;
    Vector3 mainCameraOriginalPosition;
    Transform mainCameraTransform;

    public ForceMeter forceMeter;

    private void OnDestroy()
    {
        // Cleared so the static field doesn't keep pointing at a destroyed manager.
        DroidManager.instance = null;
    }

    bool isMovingCamera;
    private void Awake()
    {
        instance = this;
        // When the droid is already assembled none of this runs, so droidAssembled is never
        // subscribed and the camera is left alone.
        if (!GameStateManager.instance.isDroidAssembled())
        {
            var assemblyObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/droid_assembly")) as GameObject;
            droidAssembly = assemblyObject.GetComponent<DroidAssembly>();
            cameraSwipeController.touchDisabled = true;
            cameraSwipeController.touchDisabledAfterAnimation = true;
            droidAssembly.gameObject.SetActive(true);
            setScriptsEnabled(false);
            setAssemblyGameObjectsEnabled(false);
            droidAssembly.OnDroidAssembled += droidAssembled;
            mainCameraTransform = Camera.main.transform;
            // Saved before the move so Update can ease the camera back to it once assembly
            // finishes.
            mainCameraOriginalPosition = mainCameraTransform.position;
            mainCameraTransform.position = mainCameraStartPosition.position;
            InfoText.showMessage("TUTORIALNEW/HELP").disabledDuringTutorial = new MonoBehaviour[]
            {
                assemblyObject.GetComponent<ReactiveTouch>()
            };
        }
    }
    void droidAssembled()
    {
        // freeze droid and make him happy
        droid.stopMoving();
        droid.showHappy();
        // Invoke looks the method up by name, so renaming startDroidTalking silently breaks the
        // 6.24-second delayed call.
        Invoke("startDroidTalking", 6.24f);
        droidAssembly.hideDroid();

        setScriptsEnabled(true);

        // award force points for assembling droid
        ForcePointsManager.Instance.addForcePoints(500);

        // update force meter
        forceMeter.updateForceMeter();

        setAssemblyGameObjectsEnabled(true);

        cameraSwipeController.rotation = 2;
        cameraSwipeController.targetRotation = 2;

        // Swipe touch stays locked until Update sees the next left-button release, which clears
        // this flag.
        _assemblyJustCompleted = true;

        var hangarMessage = InfoText.showMessage("TUTORIALNEW/HANGAR");
        hangarMessage.disabledDuringTutorial = new MonoBehaviour[] {
            gameObject.GetComponent<DroidMenu>()
        };
        hangarMessage.OnClose += onCloseUseForceTutorial;

        hangarTutorial.hideGarageUI();

        SoundManager.instance.playSoundDelayed(SoundEvent.DROID_COMES_ALIVE, 2);

        isMovingCamera = true;

        SoundManager.instance.playSoundDelayed(SoundEvent.DROID_COMES_ALIVE, 0.5f);
        droidAssembly.gameObject.SetActive(false);
    }


    void onCloseUseForceTutorial()
    {
        hangarTutorial.showGarageUI();
        droid.startMoving();
        droid.startDroidMovement();
    }

    void startDroidTalking()
    {
        droid.startTalking();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0) && _assemblyJustCompleted)
        {
            cameraSwipeController.touchDisabled = false;
            cameraSwipeController.touchDisabledAfterAnimation = false;

            _assemblyJustCompleted = false;
        }

        if (isMovingCamera)
        {
            // Moves a Time.deltaTime*2 share of the remaining distance each frame, e.g. about 3.3%
            // at 60 fps, so it slows as it nears the original position.
            mainCameraTransform.position = Vector3.Lerp(mainCameraTransform.position, mainCameraOriginalPosition, Time.deltaTime * 2f);
        }
    }

    public void setScriptsEnabled(bool status)
    {
        foreach (MonoBehaviour script in disableScriptsDuringMenu)
        {
            script.enabled = status;
        }
    }

    /// <summary>
    /// Unlike the other two setters, each object is toggled by a coroutine at the end of the
    /// current frame rather than immediately when this is called.
    /// </summary>
    public void setGameObjectsEnabled(bool status)
    {
        foreach (GameObject go in disableGameObjectsDuringMenu)
        {
            StartCoroutine(DelayedSetActive(go, status));
        }
    }

    public void setAssemblyGameObjectsEnabled(bool status)
    {
        foreach (GameObject go in disableGameObjectsDuringAssembly)
        {
            go.SetActive(status);
        }
    }

    private IEnumerator DelayedSetActive(GameObject obj, bool status)
    {
        yield return new WaitForEndOfFrame();
        obj.SetActive(status);
    }
}
