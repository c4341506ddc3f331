using System.Linq;
using UnityEngine;
using Xunit;

// J22 analytics: the scene visits of a run as timed events under their remapped names with the previous section,
// custom events with the global parameters, through the analytics stand-in's printed lines.
public class AnalyticsTests : GameTest
{
    string[] Analytics => Output.Lines.Where(l => l.StartsWith("[analytics] ")).Select(l => l.Substring(12)).ToArray();

    string[] Timed => Analytics.Where(l => l.StartsWith("BeginLogEvent") || l.StartsWith("EndLogEvent")).ToArray();

    [Fact]
    public void ScenesOfARunAreTimedEventsWithThePreviousSection()
    {
        // as earlier runs would have left it: a ship built and the tunnel test visited, so once the hangar's two bubbles
        // are closed the mission bay button shows; the builder is left from its core picker, unsaved
        Start("Empty", seconds: 0.1f);
        HangarTests.SaveShips(1);
        GameStateManager.instance.setVisitTunnelTest(true);
        Restart();
        Act("click InfoCloseButton", "wait 0.5", "click InfoCloseButton", "click GarageButton", "wait 4", "click AddButton", "wait 4",
            "click PickerBackButton", "wait 4", "click BackButton", "wait 4", "click MissionBayButton", "wait 4",
            "tap SpawnPoint1", "wait 2", "click BriefingBackground", "click OkButton", "wait 3");

        Assert.Equal(new[] { "StartSession session {apiKey=YOUR_IOS_API_KEY}", "LogEvent start-application", "BeginLogEvent hangar" }, Analytics.Take(3));
        const string ship = "hangar-ship-core=OB1_Core";  // the global parameter of the current ship
        const string mission = "current-mission-id=34, current-mission-type=CharactersWithShip_FixShip, " + ship;
        Assert.Equal(new[] {
            "BeginLogEvent hangar", "EndLogEvent hangar",
            "BeginLogEvent garage {" + ship + ", previous-section=hangar}", "EndLogEvent garage",
            "BeginLogEvent builder {" + ship + ", previous-section=garage}", "EndLogEvent builder",
            "BeginLogEvent garage {" + ship + ", previous-section=builder}", "EndLogEvent garage",
            "BeginLogEvent hangar {" + ship + ", previous-section=garage}", "EndLogEvent hangar",
            "BeginLogEvent missions-bay {" + ship + ", previous-section=hangar}", "EndLogEvent missions-bay",
            "BeginLogEvent missionsbriefing {" + mission + ", previous-section=missions-bay}", "EndLogEvent missionsbriefing",
            "BeginLogEvent builder {" + mission + ", previous-section=missionsbriefing}" }, Timed);
        Assert.Contains("LogEvent garage-add-ship {current-section=garage, " + ship + ", number-of-ships=2}", Analytics);
        Assert.Contains("LogEvent wheel-mission-builder {current-section=missionsbriefing, " + mission + ", mission-id=34}", Analytics);
    }

    [Fact]
    public void PhotoBoothIsTrackedAndEmptyIsNot()
    {
        Start("Empty", seconds: 0.1f);
        HangarTests.SaveShips(1);
        Restart();
        Act("click Hatch", "wait 2", "click PhotoBoothButton", "wait 4", "click BackButton", "wait 3");

        Assert.Equal(new[] { "BeginLogEvent hangar", "EndLogEvent hangar", "BeginLogEvent photobooth {hangar-ship-core=OB1_Core, previous-section=hangar}",
            "EndLogEvent photobooth", "BeginLogEvent hangar {hangar-ship-core=OB1_Core, previous-section=photobooth}" }, Timed);
    }

    [Fact]
    public void PauseEndsTheSceneEventResumeBeginsItAgainAndQuitEndsIt()
    {
        Start();
        Act("pause", "resume", "quit");
        Assert.Equal(new[] { "BeginLogEvent hangar", "EndLogEvent hangar", "BeginLogEvent hangar", "EndLogEvent hangar" }, Timed);
        Assert.Contains("[log] App quit", Output.Lines);
    }
}
