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
        Start();
        Act("click Hatch", "wait 4", "click AddButton", "wait 4", "click AcceptCoreButton", "wait 2", "click DoneButton", "wait 4",
            "click BackButton", "wait 4");
        // The mission bay button is hidden until the tunnel test; its handler is what a tap on it calls.
        Object.FindObjectOfType<Hangar>().MissionBayClicked();
        Act("wait 4", "tap SpawnPoint1", "wait 2", "click BriefingBackground", "click OkButton", "wait 3");

        Assert.Equal(new[] { "StartSession session {apiKey=YOUR_IOS_API_KEY}", "LogEvent start-application", "BeginLogEvent hangar" }, Analytics.Take(3));
        const string mission = "current-mission-id=34, current-mission-type=CharactersWithShip_FixShip";
        Assert.Equal(new[] {
            "BeginLogEvent hangar", "EndLogEvent hangar",
            "BeginLogEvent garage {previous-section=hangar}", "EndLogEvent garage",
            "BeginLogEvent builder {previous-section=garage}", "EndLogEvent builder",
            "BeginLogEvent garage {previous-section=builder}", "EndLogEvent garage",
            "BeginLogEvent hangar {previous-section=garage}", "EndLogEvent hangar",
            "BeginLogEvent missions-bay {previous-section=hangar}", "EndLogEvent missions-bay",
            "BeginLogEvent missionsbriefing {" + mission + ", previous-section=missions-bay}", "EndLogEvent missionsbriefing",
            "BeginLogEvent builder {" + mission + ", previous-section=missionsbriefing}" }, Timed);
        Assert.Contains("LogEvent garage-add-ship {current-section=garage, number-of-ships=1}", Analytics);
        Assert.Contains("LogEvent wheel-mission-builder {current-section=missionsbriefing, " + mission + ", mission-id=34}", Analytics);
    }

    [Fact]
    public void PhotoBoothIsTrackedAndEmptyIsNot()
    {
        Start();
        GameStateManager.instance.loadScene(Scene.PHOTOBOOTH);
        Act("wait 3");
        GameStateManager.instance.loadScene(Scene.HANGAR);
        Act("wait 3");

        Assert.Equal(new[] { "BeginLogEvent hangar", "EndLogEvent hangar", "BeginLogEvent photobooth {previous-section=hangar}",
            "EndLogEvent photobooth", "BeginLogEvent hangar {previous-section=photobooth}" }, Timed);
    }
}
