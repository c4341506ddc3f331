using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

// The builder jobs through the start program: a new ship from the garage (core picker, parts by force, back saves),
// the ship reopened from the hangar and edited, and painting with colour schemes, each surviving a restart.
public class BuilderTests : GameTest
{
    static StoredSpecificationsManager Ships { get { return GameStateManager.instance.specificationsManager; } }
    static string Parts(ModelSpecification spec) { return string.Join(",", spec.allPartsDictionary().Values.Select(x => x.fileName)); }

    void NewShipInBuilder()
    {
        Start();
        // as a mission reward would have: a core with wing connectors
        PartsManager.Instance.unlockPart(PartsManager.Instance.partForName("XW_Core_Connectors"), true);
        Act("click Hatch", "wait 4", "click AddButton", "wait 6");
    }

    [Fact]
    public void CoreFromGaragePartsByForceSavedAndEditedFromHangar()
    {
        NewShipInBuilder();
        var root = GameObject.Find("Core").GetComponent<ModelSegment>();
        Act("click CoreItem OB1_Core", "wait 1", "click AcceptCoreButton", "wait 1");
        Assert.Contains("[sound] play GENERIC_LOCKED", Output.Lines);
        Assert.Null(root.Model.Value);

        Act("click CoreItem XW_Core_Connectors", "wait 1", "click AcceptCoreButton", "wait 3");
        Assert.Contains(Output.Lines, l => l.StartsWith("[analytics] LogEvent builder-add-core") && l.Contains("core-id=7"));
        Assert.Equal("XW_Core_Connectors", root.Model.Value.name);

        Act("hold Connector_Engine 0.2", "wait 2");
        var picker = Object.FindObjectOfType<BlueprintPicker>();
        Assert.Contains("EscapePod_Engine_02", picker.Prefabs.Value);
        Assert.True(picker.IsLocked("XW_Engine"));
        Assert.True(GameObject.Find("XW_Engine").GetComponent<BlueprintItem>().m_lockedIndicator.enabled);
        Assert.False(GameObject.Find("EscapePod_Engine_02").GetComponent<BlueprintItem>().m_lockedIndicator.enabled);
        // the phone buzzes (each 100 ms) all through the 2 s the force builds up
        Act("hold Connector_Engine 3");
        Assert.True(Output.Lines.Count(l => l.StartsWith("[log] Handheld.Vibrate")) >= ForceController.FORCE_IN_DURATION_ADD * 1000 / Vibration.BUZZ_MILLIS);
        Act("wait 1", "hold Connector_L_Wing 0.2", "wait 1", "hold Connector_L_Wing 3", "wait 1");
        Assert.Equal(20, ForcePointsManager.Instance.totalForcePoints());
        Assert.Equal(5f / 20, Object.FindObjectOfType<ModelStatsController>().sizeBar.power, 3);

        Act("click BackButton", "wait 5");
        Assert.Equal("Hangar", Application.loadedLevelName);
        Assert.Equal("XW_Core_Connectors,EscapePod_Engine_02,EscapePod_L_Wing_02", Parts(Ships.currentShip));
        // the garage lists it with its stats: speed 1 (engine), steering 1 (wing), no firepower, each of 20
        Act("click Hatch", "wait 2", "click ShipGarageButton", "wait 4");
        var hud = Object.FindObjectOfType<GarageHUD>();
        Assert.Equal(1, hud._shipContainer.transform.childCount);
        Assert.Equal(new[] { 1f / 20, 1f / 20, 0 }, new[] { hud._speedBar.power, hud._maneuverBar.power, hud._firePowerBar.power });
        Act("click BackButton", "wait 4");

        // reopened from the hangar: the engine held off is left out on back
        Act("click Hatch", "wait 2", "click BuilderButton", "wait 5", "hold Connector_Engine 0.2", "wait 1", "hold Connector_Engine 3", "wait 2", "click BackButton", "wait 5");
        Assert.Single(Ships.userModelSpecifications);
        Assert.Equal("XW_Core_Connectors,EscapePod_L_Wing_02", Parts(Ships.currentShip));

        Restart();
        Assert.Equal("XW_Core_Connectors,EscapePod_L_Wing_02", Parts(Ships.currentShip));
    }

    [Fact]
    public void AClickMarkedToBeSkippedDuringItsPressIsDroppedAndTheNextOneSelects()
    {
        NewShipInBuilder();
        Act("click CoreItem XW_Core_Connectors", "wait 1", "click AcceptCoreButton", "wait 3");
        var selected = Object.FindObjectOfType<ConnectorSelection>().modelRoot.SelectedConnector;
        // the press is marked as the force controller marks one under which a part attached
        var touch = Object.FindObjectOfType<TouchGlobeRotation>();
        touch.AnyDown.Where(x => x).Take(1).Subscribe(x => touch.SkipCurrentClick.Value = true);
        Act("hold Connector_Engine 0.2", "wait 1");
        Assert.Null(selected.Value);

        Act("hold Connector_Engine 0.2", "wait 1");
        Assert.NotNull(selected.Value);
    }

    // The builder's backdrops per location (no scene here has them): the station (Wheel) has no theme of its own,
    // so the default one shows, and the themes still switch afterwards.
    [Fact]
    public void ThemeOfLocationWithoutOneIsTheDefault()
    {
        Start();
        GameObject hoth = new GameObject("HothBackdrop"), jakku = new GameObject("JakkuBackdrop");
        var themes = new GameObject("Themes").AddComponent<BuilderThemeController>();
        themes.defaultThemeType = Location.Jakku;
        themes.themes.Add(new Theme { type = Location.Hoth, sceneObjects = new[] { hoth } });
        themes.themes.Add(new Theme { type = Location.Jakku, sceneObjects = new[] { jakku } });
        Act("wait 0.1");
        Assert.Equal(new[] { false, true }, new[] { hoth.activeSelf, jakku.activeSelf });
        themes.CurrentThemeType.Value = Location.Hoth;
        Assert.Equal(new[] { true, false }, new[] { hoth.activeSelf, jakku.activeSelf });
    }

    // drags the scheme list so that scheme i comes to the centre
    static string Centre(PaintingColorPicker picker, int i)
    {
        var p = Player.Actions.ScreenPoint(picker.m_schemeList.ItemContainer.GetChild(i).gameObject);
        return "drag " + p.x + ",160 960,160 0.5";
    }

    [Fact]
    public void PaintsSlotsAddsAndDeletesSchemesKeptOnShipAndRestart()
    {
        NewShipInBuilder();
        Act("click AcceptCoreButton", "wait 3");
        var engine = Player.Actions.ScreenPoint(GameObject.Find("Connector_Engine 2"));
        Act("hold " + engine.x + "," + engine.y + " 0.2", "wait 2", "hold " + engine.x + "," + engine.y + " 3", "wait 1", "click PaintButton", "wait 2");
        var picker = Object.FindObjectOfType<PaintingModeController>().m_colorPicker;
        Assert.Contains("[analytics] LogEvent builder-color-menu {current-section=builder}", Output.Lines);
        int builtIn = picker.Schemes.Value.Count;

        // quadrants of the centred scheme: slot 0, slot 2, slot 1 (the default is protected: the first edit clones it)
        Act("tap 1000,200", "wait 2", "click Color906Hex0XFFE330", "wait 1", "click AcceptSchemeButton", "wait 2",
            "tap 1000,120", "wait 2", "click Color903Hex0X00056C", "wait 1", "click AcceptSchemeButton", "wait 2",
            "tap 920,120", "wait 2", "click Color909Hex0XF90B00", "wait 1", "click AcceptSchemeButton", "wait 2");
        var painted = new[] { BrickColor.Color906Hex0XFFE330, BrickColor.Color909Hex0XF90B00, BrickColor.Color903Hex0X00056C };
        Assert.Equal(painted, picker.CurrentScheme.Value.Take(3));
        Assert.Equal(builtIn + 1, picker.Schemes.Value.Count);
        var root = GameObject.Find("Core").GetComponent<ModelSegment>();
        Assert.Equal(painted, root.ActivePalette.Take(3).Select(x => x.BrickColor));

        // ADD clones the current scheme, the hold on delete removes it again; the protected default can't go
        var add = Player.Actions.ScreenPoint(picker.m_schemeList.ItemContainer.GetChild(0).gameObject);
        Act("tap " + add.x + "," + add.y, "wait 3", "click AcceptSchemeButton", "wait 2");
        Assert.Equal(builtIn + 2, picker.Schemes.Value.Count);
        Act("hold DeleteSchemeButton 3", "wait 3");
        Assert.Contains("[analytics] LogEvent builder-color-delete {current-section=builder}", Output.Lines);
        Assert.Equal(builtIn + 1, picker.Schemes.Value.Count);
        // released, the list snaps to the scheme over its snap duration, from a position it can show
        Act(Centre(picker, 1));
        var snap = picker.m_schemeList.CurrentSnap.Value.Value;
        Assert.Equal(picker.m_schemeList.SnapDuration.Value, snap.SnapDuration);
        Assert.False(float.IsNaN(snap.CurrentNormalizedPosition));
        Act("wait 2");
        Assert.Equal(1, picker.CurrentSchemeIndex.Value);
        Act("hold DeleteSchemeButton 3", "wait 3");
        Assert.Equal(builtIn + 1, picker.Schemes.Value.Count);
        Act(Centre(picker, builtIn), "wait 2");
        Assert.Equal(painted, root.ActivePalette.Take(3).Select(x => x.BrickColor));

        Act("click BuildButton", "wait 1", "click BackButton", "wait 5");
        var saved = Ships.currentShip.Core.ToPalette().Take(3).Select(x => x.BrickColor);
        Assert.Equal(painted, saved);

        Restart();
        Assert.Equal(painted, Ships.currentShip.Core.ToPalette().Take(3).Select(x => x.BrickColor));
        Act("click Hatch", "wait 2", "click BuilderButton", "wait 5");
        Assert.Equal(painted, GameObject.Find("Core").GetComponent<ModelSegment>().ActivePalette.Take(3).Select(x => x.BrickColor));
        Assert.Equal(builtIn + 1, Object.FindObjectOfType<PaintingModeController>().m_colorPicker.Schemes.Value.Count);
    }
}
