/*
 * Sends app analytics events to a Flurry service obtained through a singleton, adding the current
 * scene, mission and ship core to events sent through LogEvent, BeginLogEvent and EndLogEvent. The
 * Instance property builds the manager on first use. The constructor starts the session, logs the
 * app start and subscribes a UniRx pipeline. That pipeline turns level loads and app focus or
 * pause into timed scene events: the active scene's event begins when the scene becomes active and
 * ends when the scene changes or the app loses focus. Scene names carry a "Scene: " prefix
 * internally, and RemapSceneName turns them into location-prefixed analytics names, or null for
 * scenes that are not tracked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class AnalyticsManager
{
    public static string EVENT_ENTER_SECTION = "Active section";
    
    /// <summary>
    /// AddGlobalParameters fills these keys for events that ask for global parameters;
    /// previous-section is set only by the scene-tracking pipeline in InitRx.
    /// </summary>
    public static string PARAM_KEY_CURRENT_SCENE = "current-section";
    public static string PARAM_KEY_PREVIOUS_SCENE = "previous-section";
    public static string PARAM_KEY_CURRENT_MISSION_ID = "current-mission-id";
    public static string PARAM_KEY_CURRENT_MISSION_TYPE = "current-mission-type";
    public static string PARAM_KEY_HANGAR_SHIP_CORE = "hangar-ship-core";

    public static string EVENT_APP_STARTED = "start-application";
    public static string EVENT_CRAWL_SKIP = "crawl-skip";
    public static string EVENT_INTRO_SKIP = "intro-skip";
    public static string EVENT_BUILD_DROID = "build-droid";
    public static string EVENT_HANGAR_BUILD_AREA = "hangar-build-area";
    public static string EVENT_PROGRESS_SCREEN = "progress-screen";

    public static string EVENT_BUILDER_ADD_CORE = "builder-add-core";
    public static string PARAM_KEY_CORE_ID = "core-id";
    public static string EVENT_BUILDER_COLOR_MENU = "builder-color-menu";
    public static string EVENT_BUILDER_COLOR_PALETTE = "builder-color-palette";
    public static string PARAM_COLOR_ID = "color-id";
    public static string EVENT_BUILDER_COLOR_EDIT = "builder-color-edit";
    public static string EVENT_BUILDER_COLOR_DELETE = "builder-color-delete";
    public static string EVENT_BUILDER_COLOR_ADD = "builder-color-add";

    public static string EVENT_GARAGE_ADD_SHIP = "garage-add-ship";
    public static string PARAM_NUMBER_OF_SHIPS = "number-of-ships";

    public static string EVENT_MISSIONS_BILLBOARD = "missions-billboard";
    public static string EVENT_MISSIONS_BILLBOARD_INFO = "missions-billboard-info";
    public static string EVENT_MISSION_BUILDER = "mission-builder";
    public static string PARAM_MISSION_ID = "mission-id";
    public static string EVENT_MISSION_ABORT = "mission-abort";
    public static string EVENT_MISSIONS_LOG_REPLAY = "missions-log-replay";

    public static string EVENT_TEST_TUNNEL_PILOT = "test-tunnel-pilot";
    public static string PARAM_PILOT_ID = "pilot-id";

    public static string EVENT_TEST_TUNNEL_REBUILD = "test-tunnel-rebuild";
    public static string EVENT_TEST_TUNNEL_COMPLETE = "test-tunnel-complete";
    public static string EVENT_TEST_TUNNEL_ABORT = "test-tunnel-abort";

    public static string EVENT_DROID_MENU = "droid-menu";

    public static string EVENT_VIDEO_PLAY = "video-play";
    public static string PARAM_VIDEO_ID = "video-id";

    public static string EVENT_SETTINGS = "settings";

    public static string EVENT_LEGO_ID = "lego-id";
    public static string PARAM_LOGGED_IN_SUCCESS = "logged-in-success";

    public static string EVENT_PHOTOBOOTH_TAKE_PHOTO = "photobooth-take-photo";
    public static string EVENT_PHOTOBOOTH_SAVE_PHOTO = "photobooth-save-photo";

    public static string EVENT_GALAXY_MAP = "galaxy-map";
    public static string EVENT_GALAXY_MAP_SELECT = "galaxy-map-select";
    public static string EVENT_GALAXY_MAP_CLOSE = "galaxy-map-close";

    public static string EVENT_MISSION_STAY = "missionscompleted-stay";
    public static string EVENT_MISSION_HOME = "missionscompleted-home";

    private const bool ENABLE_LOGGING = false;
    public enum LogMode { Log, DebugPrintAndLog, DebugPrint }
    /// <summary>
    /// LOG_MODE only decides whether events are also printed to the Unity console; whether the
    /// service is called depends on ShouldLog alone.
    /// </summary>
    public const LogMode LOG_MODE = LogMode.Log;

    /// <summary>
    /// In the editor nothing reaches the service, whatever the mode.
    /// </summary>
    private bool ShouldLog { get { return !Application.isEditor; } }
    private bool ShouldDebugPrint {  get { return !Application.isEditor && (LOG_MODE == LogMode.DebugPrint  ||  LOG_MODE == LogMode.DebugPrintAndLog); } }

    private readonly string _androidAPIKey;
    private readonly string _iOSAPIKey;

    private Analytics.IAnalytics service;

    private static AnalyticsManager _instance;
    /// <summary>
    /// The first access has side effects, because the constructor opens the session, logs the start
    /// event and subscribes scene tracking, so that access decides when tracking begins.
    /// </summary>
    public static AnalyticsManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AnalyticsManager("YOUR_ANDROID_API_KEY", "YOUR_IOS_API_KEY");
            return _instance;
        }
    }

    /// <summary>
    /// service must be set before LogAppStart and InitRx, which both call it; InitRx runs after
    /// StartSession, so the first scene's begin event follows the session start.
    /// </summary>
    private AnalyticsManager(string androidAPIKey, string iOSAPIKey)
    {
        service = Analytics.MonoSingleton<Analytics.Flurry>.Instance;
        _iOSAPIKey = iOSAPIKey;
        _androidAPIKey = androidAPIKey;
        service.SetLogLevel(Analytics.LogLevel.All);
        service.StartSession(_iOSAPIKey, _androidAPIKey);
        LogAppStart();
        InitRx();
    }

    /// <summary>
    /// LogEvent prefixes these events with the current location, e.g. with location prefix "abc",
    /// mission-abort is sent as "abc-mission-abort".
    /// </summary>
    private List<string> useLocationPrefixList = new List<string>()
    {
        EVENT_MISSION_ABORT,
        EVENT_MISSION_STAY,
        EVENT_MISSION_HOME,
        EVENT_MISSION_BUILDER
    };

    #region RX

    private TrackingComponent _trackingComponent;
    /// <summary>
    /// Hosts the level-load trigger; DontDestroyOnLoad keeps the object, and with it the
    /// CurrentScene stream, alive across scene loads.
    /// </summary>
    private TrackingComponent TrackingComponent
    {
        get
        {
            if (_trackingComponent == null)
            {
                _trackingComponent = new GameObject("AnalyticsManager").AddComponent<TrackingComponent>();
                GameObject.DontDestroyOnLoad(_trackingComponent.gameObject);
            }
            return _trackingComponent;
        }
    }
    private IReadOnlyReactiveProperty<bool> _active;
    /// <summary>
    /// True while the app is focused and not paused. It starts as true because CombineLatest emits
    /// nothing until both focus and pause have reported once. On quit it ends with false, and
    /// DistinctUntilChanged drops repeated values.
    /// </summary>
    private IReadOnlyReactiveProperty<bool> Active
    {
        get
        {
            if (_active == null)
            {
                _active = LeakTrackingRx.Track(Observable
                    .Concat(
                        Observable.Return<bool>(true),
                        Observable
                            .CombineLatest(
                                Observable.EveryApplicationFocus(),
                                Observable.EveryApplicationPause(),
                                (focus, pause) => focus && !pause
                                )
                    )
                    .TakeUntil(Observable.OnceApplicationQuit())
                    .Concat(Observable.Return(false))
                    .DistinctUntilChanged())
                    .ToReadOnlyReactiveProperty();
            }
            return _active;
        }
    }

    /// <summary>
    /// Adds the 7-character "Scene: " prefix that RemapSceneName and LogEvent strip with Remove(0,
    /// 7).
    /// </summary>
    static string GetSceneLogName(string sceneName)
    {
        return string.IsNullOrEmpty(sceneName) ? null : string.Format("Scene: {0}", sceneName);
    }

    private IReadOnlyReactiveProperty<string> _currentScene;
    /// <summary>
    /// Starts with the level loaded at first access and updates on each level load. Empty names and
    /// the level called "Empty" are filtered out, so the value stays at the last real scene while
    /// that level is loaded; it is null until a real scene is seen.
    /// </summary>
    private IReadOnlyReactiveProperty<string> CurrentScene
    {
        get
        {
            if (_currentScene == null)
            {
                _currentScene = Observable
                    .Concat(
                        Observable.Return(Application.loadedLevelName),
                        TrackingComponent.OnLevelWasLoadedAsObservable().Select(x => Application.loadedLevelName)
                        )
                    .Where(x => !string.IsNullOrEmpty(x))
                    .Where(x => !"Empty".Equals(x))
                    .Select(x => GetSceneLogName(x))
                    .ToReadOnlyReactiveProperty(null);
            }
            return _currentScene;
        }
    }

    private IReadOnlyReactiveProperty<string> _activeScene;
    /// <summary>
    /// Null while inactive, so pausing looks like leaving the scene, e.g. scene A, pause, resume
    /// yields A, null, A.
    /// </summary>
    private IReadOnlyReactiveProperty<string> ActiveScene
    {
        get
        {
            if (_activeScene == null)
            {
                _activeScene = LeakTrackingRx.Track(CurrentScene
                    .CombineLatest(Active, (scene, active) => !active ? null : scene)
                    .DistinctUntilChanged())
                    .ToReadOnlyReactiveProperty();
            }
            return _activeScene;
        }
    }

    private void LogAppStart()
    {
        if (ShouldDebugPrint)
        {
            PrintLogEvent("LogAppStart", EVENT_APP_STARTED);
        }
        if (ShouldLog)
        {
            service.LogEvent(EVENT_APP_STARTED);
        }
    }

    private void InitRx()
    {
        // Take(1) handles the first value on its own, because Buffer(2, 1) emits only once two
        // values exist; after that each pair supplies previous and current.
        LeakTrackingRx.Track(ActiveScene
            .Select<string, IList<string>>(x => new[] { x })
            .Take(1)
            .Merge(ActiveScene.Buffer(2, 1))
            .Select(x => new { current = x.LastOrDefault(), previous = x.Count > 1 ? x.FirstOrDefault() : null })
            .Do(x =>
            {
                // Example: A to B ends A and begins B with previous-section set to A's remapped
                // name; A to null only ends A; null to B begins B without previous-section.
                if (x.previous != null)
                {
                    // The current scene is left out because CurrentScene may already hold the next
                    // scene by the time the previous one ends.
                    EndLogEvent(x.previous, null, false, false);
                }
                if (x.current != null)
                {
                    var scenes = new Dictionary<string, string>();
                    if (x.previous != null)
                    {
                        scenes[PARAM_KEY_PREVIOUS_SCENE] = RemapSceneName(x.previous);
                    }
                    // The scene is already the event name, so it is not repeated as
                    // current-section; mission and ship parameters are still added.
                    BeginLogEvent(x.current, scenes, false, true);
                }
            })
            .TakeUntil(Observable.OnceApplicationQuit())
            .LastOrDefault()
            .Do(x => Debug.Log("App quit")))
            .Subscribe()
            ;
    }

    #endregion RX

    /// <summary>
    /// Accessing Instance is enough to start the session and scene tracking.
    /// </summary>
    public static void Init()
    {
        var analyticsManager = Instance;
    }

    /// <summary>
    /// Reads global state instead of taking it as arguments. current-section holds the remapped
    /// name; mission id and type need a current mission, and ship core needs a current ship that
    /// has a core.
    /// </summary>
    private void AddGlobalParameters(IDictionary<string, string> storage, bool includeCurrentScene = true, bool includeStateParams = true)
    {
        var currentScene = CurrentScene.Value;
        if (includeCurrentScene && !string.IsNullOrEmpty(currentScene))
        {
            storage[PARAM_KEY_CURRENT_SCENE] = RemapSceneName(currentScene);
        }
        var gateStateManager = GameStateManager.instance;

        if (includeStateParams && gateStateManager != null) {
            if (gateStateManager.currentMission != null) {
                storage[PARAM_KEY_CURRENT_MISSION_ID] = gateStateManager.currentMission.missionNumber.ToString();
                storage[PARAM_KEY_CURRENT_MISSION_TYPE] = gateStateManager.currentMission.missionType.ToString();
            }
            if (gateStateManager.specificationsManager.currentShip != null) {
                var specification = gateStateManager.specificationsManager.currentShip;
                if (specification.Core != null) {
                    storage[PARAM_KEY_HANGAR_SHIP_CORE] = specification.Core.Model;
                }
            }
        }
    }

    /// <summary>
    /// Global values are written first and the caller's pairs are copied over them, so a caller
    /// value for the same key wins.
    /// </summary>
    private Dictionary<string, string>CompleteParameters(IDictionary<string, string> paramsIn, bool includeCurrentScene = true, bool includeStateParams = true)
    {
        var globalParameters = new Dictionary<string, string>();
        AddGlobalParameters(globalParameters, includeCurrentScene, includeStateParams);
        if (paramsIn != null)
        {
            foreach (var pair in paramsIn)
            {
                globalParameters[pair.Key] = pair.Value;
            }
        }
        return globalParameters;
    }

    /// <summary>
    /// Events go to the service synchronously, so every event, immediate or not, is sent at once,
    /// before a scene change that follows the call.
    /// </summary>
    public void LogEvent(string eventName, IDictionary<string,string> parameters = null, bool includeCurrentScene = true, bool includeStateParams = true, bool immediate = false)
    {
        var pars = CompleteParameters(parameters, includeCurrentScene, includeStateParams);

        // Strips the "Scene: " prefix from the current scene and finds its location by a reverse
        // lookup on LocationSceneMapping values; on a match the event is sent as
        // "{prefix}-{event}" with the prefix lowercased.
        if(useLocationPrefixList.Contains(eventName)) {

            string sceneName = CurrentScene.Value;
            // Relies on CurrentScene holding a name with its 7-character prefix, since
            // String.Remove throws on shorter strings.
            sceneName = sceneName.Remove(0,7);
            if(!string.IsNullOrEmpty(sceneName)) {                
                // An unmapped scene gives the default null key; the event then goes without a prefix.
                LocationScene location = GameState.LocationSceneMapping.FirstOrDefault(x => x.Value == sceneName).Key;
                if(location != null) {
                    string locationPrefix = GameState.locationPrefix[location.location].ToLower();
                    eventName = string.Format("{0}-{1}", locationPrefix, eventName);
                }
            }
        }

        if (ShouldDebugPrint)
        {
            PrintLogEvent("LogEvent", eventName, pars);
        }
        if (ShouldLog)
        {
            service.LogEvent(eventName, pars);
        }
    }

    /// <summary>
    /// No global parameters are added here; the dictionary exists only for the console print, and
    /// the service receives the message and exception as given.
    /// </summary>
    public void LogError(string errorId, string message, Exception exception)
    {
        if (ShouldDebugPrint)
        {
            var globalParameters = new Dictionary<string, string>();
            globalParameters["message"] = message;
            if (exception != null)
            {
                globalParameters["exception"] = exception.ToString();
            }
            PrintLogEvent("LogError", errorId, globalParameters);
        }
        if (ShouldLog)
        {
            service.LogError(errorId, message, exception);
        }
    }

    /// <summary>
    /// eventName is expected to be a scene log name, and it passes through RemapSceneName; a scene
    /// without an analytics name maps to null and is not sent. Pair each call with an EndLogEvent
    /// on the same input so both map to the same event.
    /// </summary>
    public void BeginLogEvent(string eventName, IDictionary<string, string> parameters = null, bool includeCurrentScene = true, bool includeStateParams = true)
    {
        var pars = CompleteParameters(parameters, includeCurrentScene, includeStateParams);
        eventName = RemapSceneName(eventName);
        if (eventName != null)
        {
            if (ShouldDebugPrint)
            {
                PrintLogEvent("BeginLogEvent", eventName, pars);
            }
            if (ShouldLog)
            {
                service.BeginLogEvent(eventName, pars);
            }
        }
    }

    public void EndLogEvent(string eventName, IDictionary<string, string> parameters = null, bool includeCurrentScene = true, bool includeStateParams = true)
    {
        var pars = CompleteParameters(parameters, includeCurrentScene, includeStateParams);
        eventName = RemapSceneName(eventName);
        if (eventName != null)
        {
            if (ShouldDebugPrint)
            {
                PrintLogEvent("EndLogEvent", eventName, pars);
            }
            if (ShouldLog)
            {
                service.EndLogEvent(eventName, pars);
            }
        }
    }

    /// <summary>
    /// Example: {a=1, b=2} gives [ "a"="1", "b"="2" ]; null or empty gives [].
    /// </summary>
    private static string GetParametersString(IDictionary<string, string> parameters = null)
    {
        if (parameters == null || parameters.Count == 0)
        {
            return "[]";
        }
        else
        {
            return string.Format("[ {0} ]", string.Join(", ", parameters.Select(x => string.Format("\"{0}\"=\"{1}\"", x.Key, x.Value)).ToArray()));
        }
    }

    private void PrintLogEvent(string methodName, string eventName, IDictionary<string, string> parameters = null)
    {
        Debug.Log(string.Format("ANALYTICS: {0} [ mode = {1}, eventName = \"{2}\", parameters = {3} ]", methodName, LOG_MODE, eventName, GetParametersString(parameters)));
    }
    
    /// <summary>
    /// Strips the "Scene: " prefix, then looks the level up among LocationSceneMapping values; a
    /// match supplies the base scene name via sceneMapping and the lowercased location prefix.
    /// Listed scenes become lowercase or a fixed hyphenated name, and any other scene returns null.
    /// </summary>
    private string RemapSceneName(string eventName) {
        eventName = eventName.Remove(0,7);
        LocationScene location = GameState.LocationSceneMapping.FirstOrDefault(x => x.Value == eventName).Key;
        
        string sceneName = eventName;
        string locationPrefix = string.Empty;
        if(location != null) {
            sceneName = GameState.sceneMapping[location.scene];
            locationPrefix = GameState.locationPrefix[location.location].ToLower();
        }

        switch(sceneName) {
        case "Intro":
        case "Hangar":
        case "Builder":
        case "Garage":
        case "MissionsBriefing":
        case "MissionsCompleted":
        case "Gallery":
        case "Photos":
        case "Publish":
        case "Videos":
        case "PhotoBooth":
            sceneName = sceneName.ToLower();
            break;
        case "MissionsOverview":
        	sceneName = "missions-bay";
        	break;
        case "MissionsLog":
        	sceneName = "missions-log";
        	break;
        case "Tunnel":
        	sceneName = "test-tunnel";
        	break;
        default:
            return null;
        }
        // Names under the "wheel" prefix are returned bare, without "Scene: "; others become e.g.
        // "Scene: abc-test-tunnel" for prefix abc and scene Tunnel.
        if(locationPrefix != "wheel") {
            sceneName = string.Format("Scene: {0}-{1}", locationPrefix, sceneName);
        }
        return sceneName;
    }
    
}

/// <summary>
/// An empty MonoBehaviour that gives AnalyticsManager a GameObject for UniRx's level-load trigger.
/// </summary>
public class TrackingComponent : MonoBehaviour { }
