using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// J24 saved data: a run that keeps a ship and completes a mission keeps ships, points, missions, pilots, parts and
// colour schemes for the next run; a damaged file is logged and reported.
public class SavedDataTests : GameTest
{
    static readonly string[] Materials = { "Primary", "Secondary" };

    [Fact]
    public void ASecondRunReadsBackWhatTheFirstSaved()
    {
        Start();
        // What completing a mission does, a ship kept as the builder keeps it, and a saved colour scheme.
        var mission = MissionsManager.Instance.allMissions().First(m => m.rewardPart1 != null && !m.rewardPart1.unlockedAtStart);
        var ship = MissionsManager.Instance.allMissions().First(m => m.startSpecification?.Core != null).startSpecification;
        GameStateManager.instance.specificationsManager.addUserModelSpecification(ship);
        MissionsManager.Instance.completedMission(mission, ship);
        MissionsManager.Instance.giveRewardForMission(mission);
        CharactersManager.Instance.unlockCharacter(mission.legoCharacter);
        ColorSchemeManager.Instance.SaveColorSchemes(Materials, new[] { (System.Collections.Generic.IList<BrickColor>)new[] { (BrickColor)1, (BrickColor)2 } });
        int points = ForcePointsManager.Instance.totalForcePoints();

        Restart();
        Assert.Equal(ship.Core.Model, GameStateManager.instance.specificationsManager.userModelSpecifications.Single().Core.Model);
        Assert.Equal(points, ForcePointsManager.Instance.totalForcePoints());
        var stored = MissionsManager.Instance.allMissions().Single(m => m.Equals(mission));
        Assert.True(stored.completed && stored.givenReward);
        Assert.NotNull(CharactersManager.Instance.characterForID(mission.legoCharacter.characterID).unlockedAt);
        Assert.False(PartsManager.Instance.isPartLocked(mission.rewardPart1.fileName));
        Assert.Equal(new[] { (BrickColor)1, (BrickColor)2 }, ColorSchemeManager.Instance.LoadColorSchemes(Materials).Single());
    }

    [Fact]
    public void ADamagedFileIsLoggedAndReported()
    {
        Start(seconds: 0.1f);
        ForcePointsManager.Instance.addForcePoints(10);
        File.WriteAllText(Path.Combine(Save, "ForcePointsManagerForcePoint"), "not a saved entity");

        Restart();
        Assert.Contains(Output.Lines, l => l.StartsWith("[log] Failed loading entity of type Int32 to /ForcePointsManagerForcePoint in Hangar: "));
        Assert.Contains(Output.Lines, l => l.StartsWith("[analytics] LogError saveEntityAtPathError {message=Failed loading entity of type Int32"));
    }
}
