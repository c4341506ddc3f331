using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The mission jobs through the start program's scenes: the overview's offer (J12), the briefing and the mission
// build (J13), completion and rewards (J14), the missions log and its replay (J15).
public class MissionsTests : GameTest
{
    // A short hold selects a connector (a one-frame tap is too short), a long one holds the force on the centred part.
    void Attach(params string[] connectors)
    {
        foreach (var c in connectors) Act("hold " + c + " 0.2", "wait 2", "hold " + c + " 3", "wait 1");
    }

    static Mission Current { get { return GameStateManager.instance.currentMission; } }

    // Overview -> first pilot -> briefing (typing skipped) -> OK -> builder, briefing overlay closed.
    void ToBuilder(string overview)
    {
        Start(overview, seconds: 2);
        Act("tap SpawnPoint1", "wait 2", "click BriefingBackground", "click OkButton", "wait 3", "click BriefingContinueButton", "wait 1");
    }

    // The log's pilot -> a mission cell -> briefing -> OK -> builder, briefing overlay closed.
    void FromLog(string pilot, string cell)
    {
        Act("click " + pilot, "wait 1", "click " + cell, "wait 3", "click BriefingBackground", "click OkButton", "wait 3", "click BriefingContinueButton", "wait 1");
    }

    // As an earlier run would have left it: mission 34 played and paid, its pilot met.
    static void Played34()
    {
        var m = MissionsManager.Instance.missionForMissionNumber(34);
        MissionsManager.Instance.unlockMission(m);
        CharactersManager.Instance.unlockCharacter(m.legoCharacter);
        MissionsManager.Instance.completedMission(m, m.startSpecification);
        MissionsManager.Instance.giveRewardForMission(m);
    }

    [Fact]
    public void FreshOverviewOffersMission34AndItsPilotOpensTheBriefing()
    {
        Start("MissionsOverview", seconds: 2);
        Assert.Contains("[text] CurrentMission1: 34", Output.Lines);
        Assert.Equal(Enumerable.Range(1, 92), MissionsManager.Instance.allMissions().Select(m => m.missionNumber));

        Act("tap SpawnPoint1", "wait 2");

        Assert.Equal("MissionsBriefing", Application.loadedLevelName);
        Assert.Equal(34, Current.missionNumber);
        Act("click BriefingBackground");
        Assert.NotNull(GameObject.Find("OkButton"));
        Assert.Null(GameObject.Find("ReplayButton"));
    }

    [Fact]
    public void TappingTheOfferedShipOnOneOfItsPartsOpensTheBriefing()
    {
        Start("MissionsOverview", seconds: 0.1f);
        MissionsManager.Instance.allMissions().Where(m => m.missionNumber != 11).ToList().ForEach(m => MissionsManager.Instance.completedMission(m));
        Restart("MissionsOverview", 2);

        Act("tap MissionShip", "wait 2");  // the ray meets one of the OB1 ship's parts first
        Assert.Equal("MissionsBriefing", Application.loadedLevelName);
        Assert.Equal(11, Current.missionNumber);
    }

    [Fact]
    public void OverviewOffersStartPlanetOnFirstJakkuVisitAndSaysAllCompleteWhenNothingIsLeft()
    {
        Start("Jakku_MissionsOverview", seconds: 2);
        Assert.Contains("[text] CurrentMission1: 79", Output.Lines);

        MissionsManager.Instance.allMissions().ForEach(m => MissionsManager.Instance.completedMission(m));
        Restart("MissionsOverview", 2);
        Assert.Contains(Output.Lines, l => l.StartsWith("[dialog] info: !!!MISSIONBAY/ALLMISSIONSCOMPLETE1"));
        Act("click InfoCloseButton", "wait 1");
        Assert.Contains(Output.Lines, l => l.StartsWith("[dialog] info: !!!MISSIONBAY/ALLMISSIONSCOMPLETE2"));
    }

    [Fact]
    public void MissionBuildShowsCompleteOnlyOnceTheTargetsAreMetAndAbortAsksFirst()
    {
        ToBuilder("MissionsOverview");
        var ui = Object.FindObjectOfType<MissionsBuilderUI>();
        var bars = ui.GetComponentsInChildren<PowerBar>();
        Assert.Equal(new[] { "!!!GARAGE/STEERING" }, bars.Select(b => b.title.text));  // mission 34: steering 2 of 10

        Attach("Connector_L_Wing");  // the picker centres the first free wing, EscapePod_L_Wing_02: steering 1
        Act("wait 0.5", "click CompleteMissionButton");
        Assert.Contains("[action] no active object named CompleteMissionButton", Output.Lines);
        Assert.Equal(0.1f, bars[0].power, 3);

        Act("click AbortMissionButton");
        Assert.Contains(Output.Lines, l => l.StartsWith("[dialog] confirm: !!!MISSIONBAY/ABORTBUILD"));
        Act("click CancelButton", "wait 1");
        Assert.Equal("Builder", Application.loadedLevelName);

        Attach("Connector_R_Wing");
        Act("wait 0.5", "click CompleteMissionButton", "wait 3");
        Assert.Equal("MissionsCompleted", Application.loadedLevelName);
    }

    [Fact]
    public void ReplicaCompletesOnlyOnceItsPartsArePlaced()
    {
        Start("MissionsLog");
        Played34();
        Restart("MissionsLog", 2);
        FromLog("Pilot_LeiaOld", "MissionCell1");
        Assert.Equal(32, Current.missionNumber);
        Act("wait 0.5", "click CompleteMissionButton");
        Assert.Contains("[action] no active object named CompleteMissionButton", Output.Lines);
        Assert.Equal("[text] ReplicaProgress: 1 / 4", Output.Lines.Last(l => l.StartsWith("[text] ReplicaProgress")));

        // the picker's items are 200 apart: a drag centres Pirate_L_Wing (25th) and Pirate_Gun (16th); the right wing follows the left
        Act("hold Connector_L_Wing 0.2", "wait 2", "drag 1740,40 1740,4940 4", "wait 2", "hold Connector_L_Wing 3", "wait 1");
        Attach("Connector_R_Wing");
        Act("hold Connector_Gun 0.2", "wait 2", "drag 1740,40 1740,3140 4", "wait 2", "hold Connector_Gun 3", "wait 1", "click CompleteMissionButton", "wait 3");
        Assert.Equal("MissionsCompleted", Application.loadedLevelName);
    }

    [Fact]
    public void ColourLabelsAreMetByTheCoresOwnColourAndByPaint()
    {
        Start("MissionsLog");
        CharactersManager.Instance.unlockCharacter(CharactersManager.Instance.characterForID(LegoCharacterID.Jawa));
        CharactersManager.Instance.unlockCharacter(CharactersManager.Instance.characterForID(LegoCharacterID.BobaFett));
        Restart("MissionsLog", 2);
        FromLog("Pilot_Jawa", "MissionCell1");  // mission 21: Brown, as the default core is
        Act("click AcceptCoreButton", "wait 3");
        Assert.NotNull(GameObject.Find("CompleteMissionButton"));

        Restart("MissionsLog", 2);
        FromLog("Pilot_BobaFett", "MissionCell2");  // mission 17: Green
        Act("click AcceptCoreButton", "wait 3", "click PaintButton", "wait 2", "tap 1000,200", "wait 2");
        Assert.Null(GameObject.Find("CompleteMissionButton"));
        Act("click Color910Hex0X00852B", "wait 1", "click AcceptSchemeButton", "wait 2", "click BuildButton", "wait 1");
        Assert.NotNull(GameObject.Find("CompleteMissionButton"));
    }

    [Fact]
    public void CompletionPaysTheRewardOnceAndSavesIt()
    {
        ToBuilder("MissionsOverview");
        Attach("Connector_L_Wing", "Connector_R_Wing");
        Act("wait 0.5", "click CompleteMissionButton", "wait 3");
        Assert.Null(GameObject.Find("Part3"));  // the planet-or-Wheel choice stays hidden at the Wheel
        Act("click Part1Background", "click Part1ContinueButton", "wait 6");

        Assert.Contains("[text] BadgeForce: 1000", Output.Lines);
        Assert.Contains("[text] BadgeTitle: !!!MISSIONBAY/NEWENGINE", Output.Lines);
        Act("click Part2ContinueButton", "wait 3");
        Assert.Equal("Hangar", Application.loadedLevelName);

        Restart("Builder");
        Assert.Equal(1000 + 20, ForcePointsManager.Instance.totalForcePoints());  // and 10 for each wing held on by force
        Assert.True(MissionsManager.Instance.missionForMissionNumber(34).completed);
        var root = Object.FindObjectOfType<BlueprintPicker>().m_rootSegment;
        Assert.Contains("Pirate_Engine_02", root.ListPrefabs(ModelSegmentType.Engine, true, false, null, null));
    }

    [Fact]
    public void PlanetMissionEndsWithThePlanetOrWheelChoice()
    {
        ToBuilder("Hoth_MissionsOverview");
        Assert.Equal(Location.Hoth, Current.location);
        Object.FindObjectOfType<MissionsBuilderController>().completeMissionSelected();
        Act("wait 3", "click Part1Background", "click Part1ContinueButton", "wait 8", "click Part2ContinueButton", "wait 2");

        Assert.Contains("[text] PlanetLabel: !!!PLANETS/HOTH", Output.Lines);
        Act("tap HothModel", "wait 0.5", "tap WheelModel", "wait 4");  // a second tap during the outro changes nothing
        Assert.Equal("Hoth_MissionsOverview", Application.loadedLevelName);
        Assert.Single(Output.Lines, l => l.Contains("missionscompleted-"));
    }

    [Fact]
    public void LogListsThePilotsMissionsAndAReplayPays50()
    {
        Start("MissionsLog");
        Played34();
        Restart("MissionsLog", 2);

        // the filter still filters after a pilot's missions were shown
        Act("click Pilot_LeiaOld", "wait 1", "click DetailsBackButton", "wait 1", "click LogFilter", "click Item 2: Hoth", "wait 1");
        Assert.Null(GameObject.Find("Pilot_LeiaOld"));
        Act("click LogFilter", "click Item 1: Wheel", "wait 1", "click Pilot_LeiaOld", "wait 1");
        var cells = Object.FindObjectsOfType<MissionsLogCharacterMissionItem>();
        Assert.Equal(9, cells.Length);
        Assert.Equal("frame_done", GameObject.Find("MissionCell2").GetComponent<Image>().sprite.name);   // 32, 34, 79
        Assert.Equal("frame_open", GameObject.Find("MissionCell1").GetComponent<Image>().sprite.name);

        // a replay while one other mission (92) is still open is not the last mission: all parts stay locked
        MissionsManager.Instance.allMissions().Where(m => m.missionNumber != 92).ToList().ForEach(m => MissionsManager.Instance.completedMission(m));
        Act("click MissionCell2", "wait 3", "click BriefingBackground", "click ReplayButton", "wait 3", "click BriefingContinueButton", "wait 1");
        Assert.True(Current.replaying);
        Attach("Connector_L_Wing", "Connector_R_Wing");
        Act("wait 0.5", "click CompleteMissionButton", "wait 3", "click Part1Background", "click Part1ContinueButton", "wait 6");

        Assert.Contains("[text] BadgeForce: 50", Output.Lines);
        Assert.Equal(1000 + 20 + 50, ForcePointsManager.Instance.totalForcePoints());
        Restart();
        Assert.True(PartsManager.Instance.isPartLocked("XW_Engine"));
    }
}
