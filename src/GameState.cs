/*
 * Describes where the player is as a pair of a Location and a Scene, maps those pairs to the Unity
 * scene files that GameStateManager loads, and holds tutorial progress flags. getLocationSceneName
 * looks for an exact pair in LocationSceneMapping and falls back to the scene-only sceneMapping,
 * while getCurrentLocationSceneFromFileName reads the same table backwards from the loaded level
 * name. Each tutorial flag is read on first access, cached in a nullable field and written through
 * on every set, with TEST_TUTORIAL deciding whether PlayerPrefs is involved at all.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Used as keys of locationPrefix, locationMapping and LocationSceneMapping; Wheel is the location
/// whose scenes map to names without a prefix.
/// </summary>
public enum Location
{
    None,
    Wheel,
    Hoth,
    Jakku,
    Lothal,
    Planet1
}

/// <summary>
/// BACK names no scene file: GameStateManager.loadLocationScene treats it as a request to pop its
/// navigation stack. Scenes with no sceneMapping entry, such as MISSIONSPLAYING, make getSceneName
/// and the fallback in getLocationSceneName throw KeyNotFoundException.
/// </summary>
public enum Scene
{
    NONE,
    INTRO,
    EMPTY,
    WHEEL,
    BUILDER,
    HANGAR,
    HYPERSPACE,
    REMOVED_SELECTPILOT_REMOVED,
    TUNNEL,
    GARAGE,
    PHOTOBOOTH,
    PUBLISH,
    MISSIONSLOG,
    MISSIONSOVERVIEW,
    MISSIONSBRIEFING,
    MISSIONSCOMPLETED,
    MISSIONSPLAYING,
    MISSIONSCUTSCENE,
    PHOTOS,
    VIDEOS,
    GALLERY,
    BACK,
    MISSIONRECAP
}

/// <summary>
/// Serializable so Unity can store it in inspector fields such as GameStateManager.debugPath.
/// Fields are public and mutable; equality is by value over both fields.
/// </summary>
[Serializable]
public class LocationScene
{
    public Scene scene;
    public Location location;
    
    /// <summary>
    /// With both defaults, new LocationScene() gives (None, NONE), equal to
    /// GameState.emptyLocationScene.
    /// </summary>
    public LocationScene(Location location = Location.None, Scene scene = Scene.NONE)
    {
        this.location = location;
        this.scene = scene;
    }

    /// <summary>
    /// Returns false for null or any object that is not a LocationScene; otherwise both location
    /// and scene must match.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        var item = obj as LocationScene;
        if (item == null)
            return false;

        return (location == item.location && scene == item.scene);
    }

    public bool Equals(LocationScene c)
    {
        if (c == null)
            return false;

        return (location == c.location && scene == c.scene);
    }
}

public class GameState
{
    /// <summary>
    /// PRODUCTION makes the flags read and write PlayerPrefs; FULL makes every flag read false, any
    /// other mode makes every flag read true, and in both of those modes sets are not stored.
    /// </summary>
    private static TutorialMode TEST_TUTORIAL = TutorialMode.PRODUCTION;

    /// <summary>
    /// Returned by GameStateManager as the previous or parent scene when its stack is empty; it is
    /// one shared instance, so changing its public fields changes what later callers get.
    /// </summary>
    public LocationScene emptyLocationScene = new LocationScene(Location.None, Scene.NONE);


    //TUTORIAL
    private bool? _isDroidAssembled;
    /// <summary>
    /// Pattern repeated by each flag below: null in the backing field means not read yet, so only
    /// the first get calls getTutorialValue. The setter writes through before caching, so this
    /// instance always returns the last set value, even when TEST_TUTORIAL skips the write.
    /// </summary>
    public bool isDroidAssembled
    {
        get
        {
            if (_isDroidAssembled == null) _isDroidAssembled = GameState.getTutorialValue("is_droid_assembled");
            return _isDroidAssembled.Value;
        }
        set
        {
            GameState.setTutorialValue("is_droid_assembled", value);
            _isDroidAssembled = value;
        }
    }

    private bool? _hasCreatedShip;
    public bool hasCreatedShip
    {
        get
        {
            if (_hasCreatedShip == null) _hasCreatedShip = GameState.getTutorialValue("has_created_ship");
            return _hasCreatedShip.Value;
        }
        set
        {
            GameState.setTutorialValue("has_created_ship", value);
            _hasCreatedShip = value;
        }
    }

    private bool? _hasVisitMissionBay;
    public bool hasVisitMissionBay
    {
        get
        {
            if (_hasVisitMissionBay == null) _hasVisitMissionBay = GameState.getTutorialValue("has_visit_mission_bay");
            return _hasVisitMissionBay.Value;
        }
        set
        {
            GameState.setTutorialValue("has_visit_mission_bay", value);
            _hasVisitMissionBay = value;
        }
    }

    private bool? _hasVisitTunnelTest;
    public bool hasVisitTunnelTest
    {
        get
        {
            if (_hasVisitTunnelTest == null) _hasVisitTunnelTest = GameState.getTutorialValue("has_visit_tunneltest");
            return _hasVisitTunnelTest.Value;
        }
        set
        {
            GameState.setTutorialValue("has_visit_tunneltest", value);
            _hasVisitTunnelTest = value;
        }
    }

    private bool? _hasLeftHangarOnce;
    public bool hasLeftHangarOnce
    {
        get
        {
            if (_hasLeftHangarOnce == null) _hasLeftHangarOnce = GameState.getTutorialValue("has_left_hangar_once");
            return _hasLeftHangarOnce.Value;
        }
        set
        {
            GameState.setTutorialValue("has_left_hangar_once", value);
            _hasLeftHangarOnce = value;
        }
    }

    private bool? _isWaitingForLeavingHangar;
    public bool isWaitingForLeavingHangar
    {
        get
        {
            // Keys identify values already saved in PlayerPrefs, so renaming this or any other key
            // makes existing players read the default false.
            if (_isWaitingForLeavingHangar == null) _isWaitingForLeavingHangar = GameState.getTutorialValue("Waiting_for_leaving_hangar");
            return _isWaitingForLeavingHangar.Value;
        }
        set
        {
            GameState.setTutorialValue("Waiting_for_leaving_hangar", value);
            _isWaitingForLeavingHangar = value;
        }
    }

    private bool? _hasVisitPlanet;
    public bool hasVisitPlanet
    {
        get
        {
            if (_hasVisitPlanet == null) _hasVisitPlanet = GameState.getTutorialValue("has_visit_planet");
            return _hasVisitPlanet.Value;
        }
        set
        {
            GameState.setTutorialValue("has_visit_planet", value);
            _hasVisitPlanet = value;
        }
    }

    public static Dictionary<Location, string> locationPrefix = new Dictionary<Location, string>()
    {
        { Location.None, null },
        { Location.Wheel, "Wheel" },
        { Location.Hoth, "Hoth" },
        { Location.Jakku, "Jakku" },
        { Location.Lothal, "Lothal" },
    };

    /// <summary>
    /// NONE maps to null, which GameStateManager reports as scene not found; MISSIONSPLAYING,
    /// MISSIONSCUTSCENE and MISSIONRECAP have no entry at all.
    /// </summary>
    public static Dictionary<Scene, string> sceneMapping = new Dictionary<Scene, string>()
    {
        { Scene.NONE, null },
        { Scene.INTRO, "Intro" },
        { Scene.WHEEL, "Wheel" },
        { Scene.BUILDER, "Builder" },
		{ Scene.HANGAR, "Hangar" },
        { Scene.HYPERSPACE, "HyperSpace" },
        { Scene.REMOVED_SELECTPILOT_REMOVED, "SelectPilot" },
        { Scene.TUNNEL, "Tunnel" },
        { Scene.GARAGE, "Garage" },
        { Scene.PHOTOBOOTH, "PhotoBooth" },
        { Scene.GALLERY, "Gallery" },
        { Scene.BACK, string.Empty }, //trick to mimic back
        { Scene.PHOTOS, "Photos" },
        { Scene.VIDEOS, "Videos" },
        { Scene.MISSIONSLOG, "MissionsLog" },
        { Scene.MISSIONSOVERVIEW, "MissionsOverview" },
        { Scene.MISSIONSBRIEFING, "MissionsBriefing" },
        { Scene.MISSIONSCOMPLETED, "MissionsCompleted" },
        { Scene.PUBLISH, "Publish" },
        { Scene.EMPTY, "Empty" },
    };

    private static Dictionary<Location, string> locationMapping = new Dictionary<Location, string>()
    {
        { Location.None, null },
        { Location.Wheel, string.Empty },
        { Location.Planet1, "Planet1_" },
        { Location.Hoth, "Hoth_" },
        { Location.Jakku, "Jakku_" },
        { Location.Lothal, "Lothal_" },
    };

    /// <summary>
    /// Searched by scanning entries, so where keys compare equal, as with the two (Wheel, HANGAR)
    /// rows, or names repeat, as with "Builder" for Wheel and Planet1, the first entry found wins.
    /// </summary>
    public static Dictionary<LocationScene, string> LocationSceneMapping = new Dictionary<LocationScene, string>()
    {
        { new LocationScene(Location.Wheel, Scene.HANGAR), "Hangar" },
        { new LocationScene(Location.Wheel, Scene.INTRO), "Intro" },
        { new LocationScene(Location.Wheel, Scene.WHEEL), "Wheel" },
        { new LocationScene(Location.Wheel, Scene.BUILDER), "Builder" },
        { new LocationScene(Location.Wheel, Scene.HANGAR), "Hangar" },
        { new LocationScene(Location.Wheel, Scene.REMOVED_SELECTPILOT_REMOVED), "SelectPilot" },
        { new LocationScene(Location.Wheel, Scene.TUNNEL), "Tunnel" },
        { new LocationScene(Location.Wheel, Scene.GARAGE), "Garage" },
        { new LocationScene(Location.Wheel, Scene.PHOTOBOOTH), "PhotoBooth" },
        { new LocationScene(Location.Wheel, Scene.GALLERY), "Gallery" },
        { new LocationScene(Location.Wheel, Scene.BACK), string.Empty }, //trick to mimic back
        { new LocationScene(Location.Wheel, Scene.PHOTOS), "Photos" },
        { new LocationScene(Location.Wheel, Scene.VIDEOS), "Videos" },
        { new LocationScene(Location.Wheel, Scene.MISSIONSLOG), "MissionsLog" },
        { new LocationScene(Location.Wheel, Scene.MISSIONSOVERVIEW), "MissionsOverview" },
        { new LocationScene(Location.Wheel, Scene.MISSIONSBRIEFING), "MissionsBriefing" },
        { new LocationScene(Location.Wheel, Scene.MISSIONSCOMPLETED), "MissionsCompleted" },
        { new LocationScene(Location.Wheel, Scene.PUBLISH), "Publish" },

        { new LocationScene(Location.Planet1, Scene.HANGAR), "Planet1_Hangar" },
        { new LocationScene(Location.Planet1, Scene.GARAGE), "Planet1_Garage" },
        { new LocationScene(Location.Planet1, Scene.TUNNEL), "Planet1_Tunnel" },
        { new LocationScene(Location.Planet1, Scene.BUILDER), "Builder" },

        { new LocationScene(Location.Hoth, Scene.MISSIONSOVERVIEW), "Hoth_MissionsOverview" },
        { new LocationScene(Location.Hoth, Scene.MISSIONSBRIEFING), "Hoth_MissionsBriefing" },
        { new LocationScene(Location.Hoth, Scene.MISSIONSCOMPLETED), "Hoth_MissionsCompleted" },
        { new LocationScene(Location.Hoth, Scene.BUILDER), "Hoth_Builder" },

        { new LocationScene(Location.Jakku, Scene.MISSIONSOVERVIEW), "Jakku_MissionsOverview" },
        { new LocationScene(Location.Jakku, Scene.MISSIONSBRIEFING), "Jakku_MissionsBriefing" },
        { new LocationScene(Location.Jakku, Scene.MISSIONSCOMPLETED), "Jakku_MissionsCompleted" },
        { new LocationScene(Location.Jakku, Scene.BUILDER), "Jakku_Builder" },

        { new LocationScene(Location.Lothal, Scene.MISSIONSOVERVIEW), "Lothal_MissionsOverview" },
        { new LocationScene(Location.Lothal, Scene.MISSIONSBRIEFING), "Lothal_MissionsBriefing" },
        { new LocationScene(Location.Lothal, Scene.MISSIONSCOMPLETED), "Lothal_MissionsCompleted" },
        { new LocationScene(Location.Lothal, Scene.BUILDER), "Lothal_Builder" },
    };

    /* MAPPINGS */
    public static string getLocationSceneName(Location location, Scene scene)
    {
        // Example: (Hoth, BUILDER) matches "Hoth_Builder"; (Hoth, HANGAR) has no row,
        // FirstOrDefault yields a default pair whose Value is null, and the fallback returns
        // sceneMapping[HANGAR], "Hangar".
        var sceneName = LocationSceneMapping.FirstOrDefault(x => x.Key.location == location && x.Key.scene == scene).Value;
        // An empty string, as for (Wheel, BACK), is not null and is returned as is.
        if (sceneName != null)
            return sceneName;
        else
            return sceneMapping[scene];
    }

    public static string getSceneName(Scene scene)
    {
        return sceneMapping[scene];
    }

    public LocationScene getCurrentLocationSceneFromFileName()
    {
        string level = Application.loadedLevelName;
        // A name with no row, such as "HyperSpace", gives the default pair and so a null key;
        // "Builder" resolves to whichever of its two rows is found first.
        var locationScene = LocationSceneMapping.FirstOrDefault(x => x.Value == level).Key;
        return locationScene;
    }

    /* GET/SET for flags */
    static private bool getTutorialValue(string key)
    {
        // Any non-zero stored int counts as true; a key never written reads the default 0, so
        // false.
        if (TEST_TUTORIAL == TutorialMode.PRODUCTION)
            return PlayerPrefs.GetInt(key, 0) != 0;
        else if (TEST_TUTORIAL == TutorialMode.FULL)
            return false;
        else
            return true;
    }

    static private void setTutorialValue(string key, bool value)
    {
        // Stores 1 or 0; GameStateManager.LoadLevel calls PlayerPrefs.Save on each load through
        // the Empty scene.
        if (TEST_TUTORIAL == TutorialMode.PRODUCTION)
            PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
