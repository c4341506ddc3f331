/*
 * Runs every scene change from one MonoBehaviour that survives scene loads. Callers name a
 * (Location, Scene) pair, at once or after a delay; loadLocationScene turns it into a file name
 * through GameState, updates the back stack and the current and previous scenes, and hands the
 * name to loadLevel. loadLevel optionally builds a screen transition and a loading screen, pauses
 * time and starts the LoadLevel coroutine, which passes through the Empty scene, destroys the
 * UniRx dispatcher and frees assets before loading the target, playing the transition and
 * restoring time. currentlyLoading and currentlyLoadingDelayed block overlapping requests until
 * LoadLevel ends or a request finds nothing to load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;

internal static class GameStateManagerExtensions
{
    /// <summary>
    /// UniRx Finally runs when the sequence completes, errors or is disposed, so Time.timeScale
    /// returns to 1 on each of those ends.
    /// </summary>
    public static IObservable<T> UnpauseWhenDone<T>(this IObservable<T> asyncOperation)
    {
        return asyncOperation.Finally(() => Time.timeScale = 1);
    }
}

public class GameStateManager : MonoBehaviour
{
    /// <summary>
    /// Decides when loadLevel creates the loading screen: IncludeInTransition before the transition
    /// is prepared, ExcludeFromTransition only once PrepareTransition has produced its object, None
    /// never. Without a transition, both non-None modes create it at once.
    /// </summary>
    public enum LoadingScreenMode
    {
        None,
        IncludeInTransition,
        ExcludeFromTransition,
    }

   
    public const string CURRENT_VERSION = "1.1.1.32";
    /// <summary>
    /// Seconds waited by loadLocationSceneDelayed; WaitForSeconds counts scaled time.
    /// </summary>
    public const float LOAD_SCENE_DELAY_DEFAULT = 0.8f;
    public const bool LOAD_SCENE_PAUSE_TIME_DEFAULT = true;
    public const LoadingScreenMode LOADING_SCREEN_MODE_DEFAULT = LoadingScreenMode.ExcludeFromTransition;
    public const bool USE_TRANSITION_DEFAULT = true;

    /// <summary>
    /// Set by the first Awake; any later copy is destroyed in its own Awake.
    /// </summary>
    public static GameStateManager instance;

    public StoredSpecificationsManager specificationsManager = new StoredSpecificationsManager();

    GameState gameState;

    /// <summary>
    /// Back stack: each forward load pushes the scene being left and BACK pops it, so the top is
    /// where back() goes.
    /// </summary>
    Stack<LocationScene> sceneStack = new Stack<LocationScene>();
    private bool currentlyLoading;
    /// <summary>
    /// Pushed in array order at startup, so the last element ends on top and is the first target of
    /// back().
    /// </summary>
    public LocationScene[] debugPath;
	
	bool useTestMission;

    public LegoCharacter tunnelCharacter;

    //         !!!! Destination scene && temporary variables while loading !!!!

    //destination scene while loading
    //To be set when switching scene and as a temporary variable
    private LocationScene _destinationLocationScene;

    //             !!!! Current LocationScene and Previous !!!!

    //should always be the same as currentScene !
    private LocationScene _currentLocationScene;
    /// <summary>
    /// Scene held before the latest change of _currentLocationScene; after BACK this is the scene
    /// just left, not the stack top.
    /// </summary>
    private LocationScene _previousLocationScene;

    private Mission _currentMission;
    /// <summary>
    /// Set as soon as a delayed load is scheduled, so another request during the wait is dropped.
    /// </summary>
    private bool currentlyLoadingDelayed;

    public bool IsCurrentlyLoading
    {
        get
        {
            // True from the moment a delayed load is scheduled until LoadLevel finishes. Both
            // flags are cleared together at the end of LoadLevel, or when a load finds no scene.
            return currentlyLoading || currentlyLoadingDelayed;
        }
    }

    public LocationScene destinationLocationScene
    {
        get
        {
            return _destinationLocationScene;
        }
        set
        {
            _destinationLocationScene = value;
        }
    }

    public LocationScene currentLocationScene
    {
        get
        {
            return _currentLocationScene;
        }
    }

    /// <summary>
    /// Before any load has run, falls back to the stack top or the empty sentinel.
    /// </summary>
    public LocationScene previousLocationScene
    {
        get
        {
            if (_previousLocationScene != null)
                return _previousLocationScene;
            else
                return getPreviousLocationSceneFromStack();

        }
    }

    public Mission currentMission
    {
        get
        {
            // Editor only: with useTestMission set and no mission, loads mission 50 once, marks it
            // completed with its start specification, and clears the flag so this happens one
            // time.
            if (_currentMission == null && useTestMission && Application.isEditor)
            {
                useTestMission = false;
                _currentMission = MissionsManager.Instance.missionForMissionNumber(50);
                    _currentMission.completedMissionWithShip (_currentMission.startSpecification);
            }
            return _currentMission;
        }
        set
        {
            _currentMission = value;
            // A completed mission assigned here is switched into replay through setReplaying.
            if (_currentMission != null && _currentMission.completed)
            {
                _currentMission.setReplaying();
            }
        }
    }

    public bool IsReplicaMission
    {
        get
        {
            return currentMission != null && currentMission.missionType == Mission.MissionTypes.Replica;
        }
    }

    void Awake()
    {
        // Keeps the manager, its stack and its running coroutines alive across scene loads.
        UnityEngine.Object.DontDestroyOnLoad(this.transform.gameObject);
        Application.targetFrameRate = 60;
        gameState = new GameState();

        // FindObjectsOfTypeAll returns every loaded GameStateManager; if instance is already set,
        // all but instance are destroyed, this new one included. Otherwise this becomes the
        // instance, seeds the stack from debugPath and resolves the current scene.
        UnityEngine.Object[] gsms = Resources.FindObjectsOfTypeAll(typeof(GameStateManager));
        if (instance != null)
        {
            foreach (GameStateManager gameManager in gsms)
            {
                if (gameManager != instance)
                    Destroy(gameManager.gameObject);
            }
        }
        else
        {
            AnalyticsManager analyticsManager = AnalyticsManager.Instance;
            foreach (LocationScene locationScene in debugPath)
            {
                sceneStack.Push(locationScene);
            }
            instance = this;
            getCurrentLocationScene();
        }
    }

    public void loadSceneDelayed(Scene scene, LoadingScreenMode loadingScreen = LoadingScreenMode.ExcludeFromTransition,
        bool useTransition = true, ScreenTransition transitionOverride = null,
        ScreenTransitionCaptureMode? transitionCaptureModeOverride = null, Camera[] transitionCameras = null,
        float delay = LOAD_SCENE_DELAY_DEFAULT, bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT,
        float? slideTransitionDuration = null, bool clearNavStack = false)
    {
        // Keeps the current location; getCurrentLocationScene must not return null here, or
        // reading location throws.
        this.loadLocationSceneDelayed(this.getCurrentLocationScene().location, scene, 
            loadingScreen, useTransition, transitionOverride, transitionCaptureModeOverride, transitionCameras, 
            delay, pauseTime, slideTransitionDuration, clearNavStack);
    }


    public void loadLocationSceneDelayed(Location location, Scene scene, 
        LoadingScreenMode loadingScreen = LoadingScreenMode.ExcludeFromTransition, 
        bool useTransition = true, ScreenTransition transitionOverride = null,
        ScreenTransitionCaptureMode? transitionCaptureModeOverride = null, Camera[] transitionCameras = null,
        float delay = LOAD_SCENE_DELAY_DEFAULT, bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT,
        float? slideTransitionDuration = null, bool clearNavStack = false)
    {
        // Requests made while any load, immediate or delayed, is pending are ignored without
        // notice.
        if (!this.currentlyLoading && !this.currentlyLoadingDelayed)
        {
            if (SoundManager.instance != null)
                SoundManager.instance.fadeOutAmbients();
            // Set before the coroutine starts; it is cleared only at the end of LoadLevel or when
            // loadLocationScene finds nothing to load.
            this.currentlyLoadingDelayed = true;
            StartCoroutine(loadLocationSceneDelayedCoroutine(location, scene, loadingScreen, 
                useTransition, transitionOverride, transitionCaptureModeOverride, transitionCameras, 
                delay, pauseTime, slideTransitionDuration, clearNavStack));
        }
    }

	private IEnumerator loadLocationSceneDelayedCoroutine(Location location, Scene scene,
        LoadingScreenMode loadingScreen = LoadingScreenMode.ExcludeFromTransition,
        bool useTransition = true, ScreenTransition transitionOverride = null, 
        ScreenTransitionCaptureMode? transitionCaptureModeOverride = null, Camera[] transitionCameras = null,
        float delay = LOAD_SCENE_DELAY_DEFAULT, bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT,
        float? slideTransitionDuration = null, bool clearNavStack = false)
    {
        yield return new WaitForSeconds(delay);
        // loadLocationScene checks only currentlyLoading: if a direct load began during the wait
        // and is still running, this call returns, and the delayed flag stays set until that
        // load's LoadLevel clears it.
        loadLocationScene(location, scene, loadingScreen, useTransition, transitionOverride,
            transitionCaptureModeOverride, transitionCameras, pauseTime, slideTransitionDuration, clearNavStack);
    }

    public void loadScene(Scene scene, LoadingScreenMode loadingScreen = LoadingScreenMode.ExcludeFromTransition,
        bool useTransition = true, ScreenTransition transitionOverride = null,
        ScreenTransitionCaptureMode? transitionCaptureModeOverride = null, Camera[] transitionCameras = null,
        bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT, bool clearNavStack = false)
    {
        this.loadLocationScene(this.getCurrentLocationScene().location, scene, loadingScreen, 
            useTransition, transitionOverride, transitionCaptureModeOverride, transitionCameras, 
            pauseTime, null, clearNavStack);
    }

    public void loadHyperSpaceScene(Location location, Scene scene,
        LoadingScreenMode loadingScreen = LoadingScreenMode.ExcludeFromTransition,
        bool useTransition = true, ScreenTransition transitionOverride = null, 
        ScreenTransitionCaptureMode? transitionCaptureModeOverride = null, Camera[] transitionCameras = null,
        bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT)
    {
        // Unlike loadLocationSceneDelayed, only currentlyLoading is checked here.
        if (currentlyLoading)
            return;
            
        currentlyLoading = true;

        // Only the destination is recorded: stack, current and previous scene stay unchanged, so
        // during hyperspace getCurrentLocationScene still reports the scene that was left.
        _destinationLocationScene = new LocationScene(location, scene);

        loadLevel(GameState.getSceneName(Scene.HYPERSPACE), loadingScreen, useTransition, 
            transitionCaptureModeOverride, transitionOverride, transitionCameras, pauseTime);
    }

    //call by wheel when something land.
    public void loadLocationSceneFromSpaceDelayed()
    {
        // Needs loadHyperSpaceScene to have set the destination first. Example: from (Wheel,
        // HANGAR) to (Hoth, MISSIONSOVERVIEW), this pushes (Wheel, HANGAR) and makes Hoth current,
        // so back() returns to the hangar and skips hyperspace.
        this.loadLocationSceneDelayed(
            this._destinationLocationScene.location,
            this._destinationLocationScene.scene);
    }


    public void loadLocationScene(Location location, Scene scene, 
        LoadingScreenMode loadingScreen = LoadingScreenMode.ExcludeFromTransition, 
        bool useTransition = true, ScreenTransition transitionOverride = null, 
        ScreenTransitionCaptureMode? transitionCaptureModeOverride = null, 
        Camera[] transitionCameras = null, bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT,
        float? slideTransitionDuration = null, bool clearNavStack = false)
    {
        // Every path below either hands over to loadLevel, whose LoadLevel clears both flags, or
        // clears them itself.
        if (currentlyLoading)
            return;

        currentlyLoading = true;

        // The location argument is ignored for BACK; the target comes from the stack.
        if (scene == Scene.BACK)
        {
            if (sceneStack.Count > 0)
            {
                LocationScene previousLocationScene = sceneStack.Pop();
                _previousLocationScene = _currentLocationScene; //de "n" on remonte a "n-1"
                _currentLocationScene = previousLocationScene;

                // If this lookup fails, the pop and swap above stay in effect although nothing is
                // loaded.
                string sceneName = GameState.getLocationSceneName(previousLocationScene.location, previousLocationScene.scene);

                if (sceneName != null)
                {
                    loadLevel(sceneName, loadingScreen, useTransition, 
                        transitionCaptureModeOverride, transitionOverride, transitionCameras, pauseTime, slideTransitionDuration);
                }
                else
                {
                    Debug.LogError("GameStateManager: scene not found " + previousLocationScene.scene);
                    currentlyLoading = false;
                    currentlyLoadingDelayed = false;
                }
            }
            else
            {
                Debug.LogError("GameStateManager: no previous view to go back to");
                currentlyLoading = false;
                currentlyLoadingDelayed = false;
            }
        }
        else
        {
            string sceneName = GameState.getLocationSceneName(location, scene);

            if (sceneName != null)
            {
                // Read before _currentLocationScene changes; on first use it may be resolved from
                // the loaded level name.
                LocationScene currLoc = getCurrentLocationScene();

                // Example: stack [A, B] with current C; loading D with clearNavStack leaves [C],
                // so back() from D returns to C and no further.
                if (clearNavStack)
                    sceneStack.Clear();
                sceneStack.Push(currLoc);
                _previousLocationScene = _currentLocationScene;
                // Set before the load starts, so it names the target during the whole transition.
                _currentLocationScene = new LocationScene(location, scene);

                loadLevel(sceneName, loadingScreen, useTransition, transitionCaptureModeOverride,
                    transitionOverride, transitionCameras, pauseTime, slideTransitionDuration);
            }
            else
            {
                currentlyLoading = false;
                currentlyLoadingDelayed = false;
                Debug.LogError("GameStateManager: scene not found " + scene);
            }
        }
    }

    private void loadLevel(string sceneName, LoadingScreenMode loadingScreen,
        bool useTransition, ScreenTransitionCaptureMode? screenTransitionCaptureModeOverride, 
        ScreenTransition transitionOverride = null, Camera[] transitionCameras = null, 
        bool pauseTime = LOAD_SCENE_PAUSE_TIME_DEFAULT, float? transitionDuration = null)
    {
        // Low priority spends less main-thread time per frame on loaded data, so loads take longer
        // while frames stay smoother.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        GameObject loadingObject = null;

        if (useTransition)
        {
            if (loadingScreen == LoadingScreenMode.IncludeInTransition)
            {
                loadingObject = showLoadingScreen();
            }

            // The prepared transition object is kept with DontDestroyOnLoad so it survives the
            // Empty and target loads; after one end of frame it is displayed, time is paused, and
            // LoadLevel receives it to play once the target is in.
            ScreenTransition.PrepareTransition(transitionOverride,
                    screenTransitionCaptureModeOverride, transitionCameras, transitionDuration)
                .Do(x =>
                {
                    DontDestroyOnLoad(x.gameObject);

                    if (loadingScreen == LoadingScreenMode.ExcludeFromTransition)
                    {
                    	// Assigns the captured loadingObject that the Subscribe callback below
                    	// passes to LoadLevel.
                    	loadingObject = showLoadingScreen();
                    }
                })
                .DelayFrame(1, FrameCountType.EndOfFrame)
                .Track()
                .Subscribe(x =>
                {
                    x.Display();
                    finalizeCurrentScene(pauseTime);
                    StartCoroutine(LoadLevel(sceneName, loadingObject, true, x));
                })
                .AddTo(this);
        }
        else
        {
            if (loadingScreen != LoadingScreenMode.None)
            {
                loadingObject = showLoadingScreen();
            }
            // Without a transition, loading starts at once, still through the Empty scene since
            // viaEmpty defaults to true.
            finalizeCurrentScene(pauseTime);
            StartCoroutine(LoadLevel(sceneName, loadingObject));
        }
    }

    /// <summary>
    /// Timescale 0 halts scaled time until LoadLevel sets it back to 1; with pauseTime false it is
    /// left as it is.
    /// </summary>
    private void finalizeCurrentScene(bool pauseTime)
    {
        if (pauseTime)
            Time.timeScale = 0;
    }

    private IEnumerator LoadLevel(string levelName, GameObject loadingObject, bool viaEmpty = true, ScreenTransition playWhenLoaded = null)
    {
        if (loadingObject != null)
        {
            // Keeps the loading screen through both scene loads; it is destroyed once the target
            // has loaded.
            DontDestroyOnLoad(loadingObject);
        }
        if (viaEmpty)
        {
            // Loading Empty first unloads the old scene, so its objects are gone before the
            // cleanup below and before the target loads.
            yield return Application.LoadLevelAsync("Empty");

            //Destroy the singletons
            ResetMainThreadDispatcher();

            QualityAdjustments.AutoAdjustQualitySettings();
			// Writes tutorial flags set through GameState to storage.
			PlayerPrefs.Save();
			
            AutoDisposeOnSceneChange.Clear();
            yield return Resources.UnloadUnusedAssets();
        }

        //wait for 2 frames to avoid nullPointerExceptions (cannot remember where was the exception)
        var frameCount = 2;
        while (frameCount > 0)
        {
            --frameCount;
            yield return null;
        }

        yield return Application.LoadLevelAsync(levelName);

        // A second pass frees what the old scene held that the target does not use.
        yield return Resources.UnloadUnusedAssets();

        if (loadingObject != null)
        {
            Destroy(loadingObject);
        }

        if (playWhenLoaded != null)
        {
            // Waits for the transition to end before restoring time and clearing flags, so no new
            // load can start mid-transition.
            yield return StartCoroutine(playWhenLoaded.PlayAsync());
        }

        // Both flags drop together, ending the guard set by loadLocationSceneDelayed,
        // loadLocationScene or loadHyperSpaceScene.
        Time.timeScale = 1;
        currentlyLoading = false;
        currentlyLoadingDelayed = false;
    }

    private void ResetMainThreadDispatcher()
    {
        // Destroy removes the object at the end of the current frame.
        var singleton = FindObjectOfType<UniRx.MainThreadDispatcher>();
        if (singleton != null && singleton.gameObject != null)
        {
            Destroy(singleton.gameObject);
        }
    }

    private GameObject showLoadingScreen()
    {
        // Loads the prefab from Resources on each call and returns a new instance that the caller
        // must destroy.
        return Instantiate(Resources.Load<GameObject>("Prefabs/loadingscreen"));
    }

    /// <summary>
    /// Top of the stack, where back() would go, left in place; getParentLocationScene returns the
    /// same.
    /// </summary>
    public LocationScene getPreviousLocationSceneFromStack()
    {
        if (sceneStack.Count > 0)
        {
            return sceneStack.Peek();
        }
        else
        {
            return gameState.emptyLocationScene;
        }
    }

    /// <summary>
    /// Scene part of the stack top, or NONE when the stack is empty.
    /// </summary>
    public Scene getPreviousScene()
    {
        if (sceneStack == null)
        {
            return Scene.NONE;
        }
        else if (sceneStack.Count > 0)
        {
            var previouslocationScene = sceneStack.Peek();
            return previouslocationScene.scene;
        }
        else
        {
            return Scene.NONE;
        }
    }

    public Scene getCurrentScene()
    {
        LocationScene locationScene = getCurrentLocationScene();
        return locationScene.scene;
    }

    /// <summary>
    /// Resolved from the loaded level name only while no scene has been set; a null result, for a
    /// level with no LocationSceneMapping row, is retried on the next call.
    /// </summary>
    public LocationScene getCurrentLocationScene()
    {
        if (_currentLocationScene == null)
        {
            _currentLocationScene = gameState.getCurrentLocationSceneFromFileName();
        }
        return _currentLocationScene;
    }

    public LocationScene getParentLocationScene()
    {
        if (sceneStack.Count == 0)
        {
            return gameState.emptyLocationScene;
        }
        return sceneStack.Peek();
    }

    //this is ugly.... but makes things simple.
    public void back()
    {
        // The current location passed by loadScene is ignored by the BACK branch.
        loadScene(Scene.BACK);
    }

    //TUTORIAL
    public bool isDroidAssembled()
    {
        // Each accessor below forwards to the matching GameState property, which caches the value
        // and writes through to PlayerPrefs.
        return gameState.isDroidAssembled;
    }

    public void setDroidAssebled(bool value)
    {
        gameState.isDroidAssembled = value;
    }

    public bool hasCreatedShip()
    {
        return gameState.hasCreatedShip;
    }

    public void setCreatedShip(bool value)
    {
        gameState.hasCreatedShip = value;
    }

    public bool hasVisitMissionBay()
    {
        return gameState.hasVisitMissionBay;
    }

    public void setVisitMissionBay(bool value)
    {
        gameState.hasVisitMissionBay = value;
    }

    public bool hasVisitTunnelTest()
    {
        return gameState.hasVisitTunnelTest;
    }

    public void setVisitTunnelTest(bool value)
    {
        gameState.hasVisitTunnelTest = value;
    }

    public bool isWaitingForLeavingHangar()
    {
        return gameState.isWaitingForLeavingHangar;
    }

    public void setWaitingForLeavingHangar(bool value)
    {
        gameState.isWaitingForLeavingHangar = value;
    }

    public bool hasLeftHangarOnce()
    {
        return gameState.hasLeftHangarOnce;
    }

    public void setLeftHangarOnce(bool value)
    {
        gameState.hasLeftHangarOnce = value;
    }

    /// <summary>
    /// The stored value reaches disk at the latest on the next PlayerPrefs.Save in LoadLevel.
    /// </summary>
    public void setVisitPlanet(bool value)
    {
        gameState.hasVisitPlanet = value;
    }

    public bool hasVisitPlanet()
    {
        return gameState.hasVisitPlanet;
    }
}
