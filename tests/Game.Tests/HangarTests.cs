/*
 * Each test starts the program on a save folder, plays taps, holds and clicks, and checks the
 * printed dialog, sound and analytics lines and the game's singletons. SaveShips and StartWithShip
 * prepare saved state in a short first run. The hangar reads its ship and tutorial flags only
 * while starting, so Restart is what makes that state take effect.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J5, J6, J7, J18: the Wheel hangar built by the start program — droid assembly on the first run, the droid
// menu, the tutorial phase read from the saved flags, the hatch and ship options, pilot selection -> tunnel.
public class HangarTests : GameTest
{
    /// <summary>Ships saved as earlier builder runs would (start ships of MissionsFactory, different cores), then the hangar.</summary>
    internal static void SaveShips(int count)
    {
        var game = GameStateManager.instance;
        // Only start ships whose core has at least one connector are kept, and only the first of
        // each core model, so the count ships have different cores; fewer come back if fewer
        // models qualify.
        var specs = MissionsFactory.missionsForEra1().Concat(MissionsFactory.missionsForEra3()).Select(m => m.startSpecification)
            .Where(s => s != null && s.Core.Connectors.Count > 0).GroupBy(s => s.Core.Model).Select(g => g.First()).Take(count);
        foreach (var spec in specs) game.specificationsManager.addUserModelSpecification(spec);
        // These two flags put the next start past droid assembly and ship creation.
        game.setDroidAssebled(true);
        game.setCreatedShip(true);
    }

    void StartWithShip()
    {
        // The short run in the empty scene only sets up the managers that SaveShips writes into;
        // the restart then builds the hangar from what was saved.
        Start("Empty", seconds: 0.1f);
        SaveShips(1);
        Restart();
    }

    [Fact]
    public void FirstRunAssemblesDroidOnlyOnFullHoldThenMenuOpensOnTap()
    {
        Start();
        Assert.Contains("[dialog] info: !!!TUTORIALNEW/HELP [InfoCloseButton]", Output.Lines);

        // A 1.5-second hold is too short to assemble the droid; the 4-second hold below completes
        // it.
        Act("click InfoCloseButton", "hold 960,540 1.5", "wait 1");
        Assert.False(GameStateManager.instance.isDroidAssembled());
        Assert.Contains("[sound] play DROID_ASSEMBLY_FAILED", Output.Lines);

        Act("hold 960,540 4", "wait 1");
        Assert.True(GameStateManager.instance.isDroidAssembled());
        Assert.Equal(500, ForcePointsManager.Instance.totalForcePoints());
        Assert.Contains("[dialog] info: !!!TUTORIALNEW/HANGAR [InfoCloseButton]", Output.Lines);

        Restart();
        Assert.Null(GameObject.Find("droid_assembly(Clone)"));
        Act("tap DroidBody", "wait 1");
        Assert.Contains(Output.Lines, l => l.StartsWith("[analytics] LogEvent droid-menu"));
        Assert.NotNull(GameObject.Find("SettingsButton"));

        Act("click DroidMenuCloseButton", "wait 1");
        Assert.Null(GameObject.Find("SettingsButton"));
    }

    [Fact]
    public void TutorialPhaseFollowsSavedFlags()
    {
        StartWithShip();
        Assert.Contains("[dialog] info: !!!TUTORIALNEW/TUNNELTEST [InfoCloseButton]", Output.Lines);
        Act("click InfoCloseButton");
        var tutorial = Object.FindObjectOfType<HangarTutorial>();
        // With a ship saved but the tunnel not yet visited, the tutorial waits on the tunnel test
        // and offers the garage button.
        Assert.Equal(HangarTutorial.TutorialPhase.TunnelTest, tutorial.currentPhase);
        Assert.True(tutorial.garageButton.activeInHierarchy);

        GameStateManager.instance.setVisitTunnelTest(true);
        Restart();
        Assert.Contains("[dialog] info: !!!TUTORIALNEW/BUILDMISSIONS [InfoCloseButton]", Output.Lines);
        Act("click InfoCloseButton", "wait 0.5");
        Assert.Contains("[dialog] info: !!!PLANETS/ONLYHOPE [InfoCloseButton]", Output.Lines);

        // The bubble was seen once: the next start goes straight to the mission-bay step.
        Restart();
        Assert.DoesNotContain(Output.Lines, l => l.StartsWith("[dialog]"));
        Assert.True(Object.FindObjectOfType<HangarTutorial>().missionBayButton.activeInHierarchy);
    }

    [Fact]
    public void HatchShowsShipOptionsAndPilotFliesTheTunnelAndBack()
    {
        StartWithShip();
        Act("click InfoCloseButton", "click Hatch", "wait 1");
        Assert.True(GameObject.Find("ShipUI") != null);
        // The saved ship is the first one SaveShips chose, and its core shows here as OB1_Core.
        Assert.Contains(Output.Lines, l => l.StartsWith("[analytics] LogEvent hangar-build-area") && l.Contains("hangar-ship-core=OB1_Core"));

        Act("click TunnelButton", "wait 1", "click PilotItem(Clone)", "wait 3");
        Assert.Equal("Tunnel", Application.loadedLevelName);
        // The clicked pilot becomes the tunnel character, and entering the tunnel sets the visited
        // flag.
        Assert.Equal(LegoCharacterID.R2D2, GameStateManager.instance.tunnelCharacter.characterID);
        Assert.True(GameStateManager.instance.hasVisitTunnelTest());

        // Back in the hangar the ship flies in from the tunnel; the tutorial moves on to the missions.
        Act("click BackButton", "wait 6");
        Assert.Equal("Hangar", Application.loadedLevelName);
        Assert.Contains("[sound] play HANGAR_FROM_TUNNEL", Output.Lines);
        Assert.Contains("[dialog] info: !!!TUTORIALNEW/BUILDMISSIONS [InfoCloseButton]", Output.Lines);
    }

    [Fact]
    public void PilotUnlockIsSavedAndLockedPilotsShowEmptyFrames()
    {
        StartWithShip();
        var luke = CharactersManager.Instance.characterForID(LegoCharacterID.LukeSkywalker);
        CharactersManager.Instance.unlockCharacter(luke);
        // a saved pilot that the roster no longer holds is skipped
        var saved = CharactersManager.Instance.allLegoCharacters().ToList();
        // An ID that no roster character has, unlocked so that it would show as a normal frame if
        // it were loaded.
        var dropped = new LegoCharacter((LegoCharacterID)999, "", "", "", "");
        dropped.unlockCharacter();
        saved.Insert(0, dropped);
        DataManager.saveEntityAtPath(saved, "/CharactersManagerAllCharacters");
        Restart();
        Act("click InfoCloseButton", "click Hatch", "wait 1", "click TunnelButton", "wait 1");

        var items = Object.FindObjectsOfType<CharacterPickerItem>();
        var unlocked = items.Where(i => i.itemFrame.sprite == i.normalFrameSprite).ToList();
        Assert.Equal(2, unlocked.Count);
        // Every item has either a normal or an empty frame, so the dropped ID adds neither kind;
        // the two normal frames are Luke and one pilot the save already had unlocked.
        Assert.Equal(items.Length - 2, items.Count(i => i.itemFrame.sprite == i.emptyFrameSprite));
        // Luke's unlock time survives the save and reload unchanged.
        Assert.Equal(luke.unlockedAt, CharactersManager.Instance.characterForID(LegoCharacterID.LukeSkywalker).unlockedAt);

        // A locked pilot cannot be picked.
        var locked = items.First(i => i.itemFrame.sprite == i.emptyFrameSprite);
        // Selecting a locked item directly still leaves the tunnel character unset.
        locked.itemSelected();
        Assert.Null(GameStateManager.instance.tunnelCharacter);
    }
}
