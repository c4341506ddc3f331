/*
 * Checks the hangar's galaxy map from a save that either is in the tutorial's planet phase or has
 * finished the tutorial. Hangar sets the progress flags and one ship in a first run, then
 * restarts, so the map reads them from the save. After returns only the lines printed since the
 * last occurrence of an action, so each assertion looks at what that action caused.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J16: the hangar's galaxy map, from a save where a ship is built, the tunnel test and mission bay are visited
// and the hangar was left once (the tutorial's planet phase), or the tutorial is done.
public class MapTests : GameTest
{
    /// <summary>
    /// Flags are set in one run and read back after Restart; setVisitPlanet decides whether the
    /// tutorial's planet phase is still open.
    /// </summary>
    void Hangar(bool tutorialDone)
    {
        Start();
        var game = GameStateManager.instance;
        game.setDroidAssebled(true);
        game.setCreatedShip(true);
        game.setVisitTunnelTest(true);
        game.setVisitMissionBay(true);
        game.setLeftHangarOnce(true);
        game.setVisitPlanet(tutorialDone);
        // A ship with only an escape-pod core, so the save holds a built ship.
        game.specificationsManager.addUserModelSpecification(new ModelSpecification { Core = new ModelSegmentSpecification { Model = "EscapePod_Core" } });
        Restart();
        // Closes the info dialog shown on arrival before the map is used.
        Act("click InfoCloseButton", "wait 1");
    }

    string[] After(string action)
    {
        // LastIndexOf gives -1 when the action never ran, so +1 makes it 0 and the whole output is
        // returned.
        return Output.Lines.Skip(Output.Lines.LastIndexOf("[action] " + action) + 1).ToArray();
    }

    [Fact]
    public void TutorialMapBrowsesZoomsAndTravelsToHothThroughHyperspace()
    {
        Hangar(false);

        Act("click MapButton", "wait 2");
        Assert.Contains(After("click MapButton"), l => l.StartsWith("[analytics] LogEvent galaxy-map {"));
        Assert.Contains("[text] PlanetText: JAKKU", Output.Lines);
        // In the tutorial phase the first planet shows its tutorial marker.
        Assert.True(GameObject.Find("Jakku(Clone)").GetComponent<PlanetItem>().tutorialPlanetObject.activeSelf);

        // Zoomed in, one step right reaches the next planet and shows its progress panel.
        Act("click ZoomInButton", "wait 1", "click RightArrow", "wait 2");
        Assert.Contains("[text] PlanetText: HOTH", After("click RightArrow"));
        Assert.True(GameObject.Find("PlanetProgress").activeInHierarchy);

        // Lothal is locked: no name, and tapping it while centred does not choose it.
        Act("click RightArrow", "wait 2", "tap Lothal(Clone)", "wait 1");
        // A locked planet prints an empty name.
        Assert.Contains("[text] PlanetText: ", After("click RightArrow"));
        Assert.DoesNotContain(Output.Lines, l => l.Contains("galaxy-map-select"));

        // Back to the unlocked planet and tapped while centred; 8 seconds cover hyperspace and
        // loading the planet's mission bay.
        Act("click LeftArrow", "wait 2", "tap Hoth(Clone)", "wait 8");
        var travel = After("tap Hoth(Clone)");
        Assert.Contains(travel, l => l.StartsWith("[analytics] LogEvent galaxy-map-select"));
        // Hyperspace is shown before the planet's mission-bay scene.
        Assert.True(System.Array.IndexOf(travel, "[scene] HyperSpace") < System.Array.IndexOf(travel, "[scene] Hoth_MissionsOverview"));
        Assert.Equal("Hoth_MissionsOverview", Application.loadedLevelName);
        Assert.Equal(Location.Hoth, GameStateManager.instance.currentLocationScene.location);
    }

    [Fact]
    public void SwipesAndClosingWithoutChoosingStaysHomeAndRemembersZoomAndPlanet()
    {
        Hangar(true);

        // A 300-pixel leftward drag over 0.3 seconds swipes to the next planet, then the map is
        // zoomed in.
        Act("click MapButton", "wait 2", "drag 1300,540 1000,540 0.3", "wait 2", "click ZoomInButton", "wait 1");
        Assert.Equal("[text] PlanetText: WHEEL", After("click MapButton").First(l => l.StartsWith("[text] PlanetText")));
        Assert.Contains("[text] PlanetText: JAKKU", After("drag 1300,540 1000,540 0.3"));
        string chosen = GameObject.Find("PlanetText").GetComponent<UnityEngine.UI.Text>().text;

        Act("click MapCloseButton", "wait 2");
        var close = After("click MapCloseButton");
        Assert.Contains(close, l => l.StartsWith("[analytics] LogEvent galaxy-map-close"));
        // Closing neither changes the scene nor selects a planet.
        Assert.DoesNotContain(close, l => l.StartsWith("[scene]") || l.Contains("galaxy-map-select"));
        Assert.True(GameObject.Find("MainUI").activeInHierarchy);
        Assert.Null(GameObject.Find("MapUI"));
        // Camera swipe rotation is given back once the map is closed.
        Assert.False(Object.FindObjectOfType<CameraSwipeController>().disableSwipeRotation);

        Act("click MapButton", "wait 2");
        // On reopening, the zoom-out button shows that the zoom was kept, and the planet text
        // matches the one shown at closing.
        Assert.True(GameObject.Find("ZoomOutButton").activeInHierarchy);
        Assert.Equal(chosen, GameObject.Find("PlanetText").GetComponent<UnityEngine.UI.Text>().text);
    }
}
