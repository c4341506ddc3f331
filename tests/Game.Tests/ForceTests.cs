using System.Linq;
using UnityEngine;
using Xunit;

// J17 Force points and the meter: points from the droid and from a mission, saved and shown with their level.
public class ForceTests : GameTest
{
    [Fact]
    public void DroidAndMissionPointsShowOnTheMeterAndSurviveARestart()
    {
        Start();
        Act(SettingsTests.AssembleDroid);
        Assert.Contains("[text] ForceNumber: 500", Output.Lines);

        // Two missions' rewards, then the hangar again: the meter counts up from 500 to the new total, up a level.
        var missions = MissionsManager.Instance.allMissions().OrderByDescending(m => m.rewardForce).Take(2).ToList();
        missions.ForEach(MissionsManager.Instance.giveRewardForMission);
        int total = 500 + missions.Sum(m => m.rewardForce);
        Assert.Equal(2, ForcePointsManager.Instance.forceLevelForPoints(total).level);
        GameStateManager.instance.loadScene(Scene.HANGAR);
        Act("wait 5");
        string title = "[text] ForceTitle: " + ForcePointsManager.Instance.forceLevelForPoints(total).displayName.ToUpper();
        Assert.Contains("[text] ForceNumber: " + total, Output.Lines);
        Assert.Contains(title, Output.Lines);
        Assert.Contains("[sound] play force_levelup", Output.Lines);

        // The info screen takes the swipe away until it is closed.
        Act("click ForceInfoButton");
        Assert.Contains(Output.Lines, l => l.StartsWith("[dialog] force info: "));
        Assert.False(Object.FindObjectOfType<CameraSwipeController>().enabled);
        Act("click ForceInfoCloseButton");
        Assert.True(Object.FindObjectOfType<CameraSwipeController>().enabled);

        Restart(seconds: 2);
        Assert.Equal(total, ForcePointsManager.Instance.totalForcePoints());
        Assert.Contains("[text] ForceNumber: " + total, Output.Lines);
        Assert.Contains(title, Output.Lines);
    }

    [Fact]
    public void MissionBayMeterCountsUpThePointsAndItsInfoHoldsTheTaps()
    {
        Start("MissionsOverview", seconds: 2);
        Assert.Contains("[text] ForceNumber: 0", Output.Lines);

        // As a planet mission's end comes back to the bay with its reward.
        ForcePointsManager.Instance.addForcePoints(6000);
        GameStateManager.instance.loadScene(Scene.MISSIONSOVERVIEW);
        Act("wait 5");
        Assert.Contains("[text] ForceNumber: 6000", Output.Lines);
        Assert.True(Output.Lines.Count(l => l.StartsWith("[text] ForceNumber: ")) > 3);

        var overview = Object.FindObjectOfType<MissionsOverviewController>();
        Act("click ForceInfoButton");
        Assert.True(overview.menuUp);
        Act("click ForceInfoCloseButton");
        Assert.False(overview.menuUp);
    }

    [Fact]
    public void LevelAndReplicaMissionsFollowTheSavedPoints()
    {
        Start(seconds: 0.1f);
        var force = ForcePointsManager.Instance;
        Assert.Equal(1, force.forceLevelForPoints(5999).level);
        Assert.Equal(2, force.forceLevelForPoints(6000).level);
        Assert.Equal(16, force.forceLevelForPoints(int.MaxValue).level);
        Assert.Equal(force.getForceLevel(16), force.nextForceLevel(force.getForceLevel(16)));

        // Level-gated replica missions, none of the points-gated ones at 0 points.
        Assert.Equal(new[] { MissionsManager.ReplicaMissionNumbers.Start, MissionsManager.ReplicaMissionNumbers.Pirate, MissionsManager.ReplicaMissionNumbers.Tie },
            force.replicaMissionsForLevel(force.getForceLevel(4)));
        Assert.Empty(force.getExtraReplicaMissions());

        force.addForcePoints(103000);
        Assert.Equal(new[] { MissionsManager.ReplicaMissionNumbers.VT, MissionsManager.ReplicaMissionNumbers.AW }, force.getExtraReplicaMissions());
        Assert.Equal(103000, force.getAcquiredPoints());
        Assert.Equal(0, force.getAcquiredPoints());
    }
}
