using UnityEngine;
using Xunit;

// Boots through the start program's own scene building: the Hangar loads with the boot objects, and
// the hatch (pressed the way a player would, through the event system) leads to the Garage.
public class PlayerStartTests : GameTest
{
    [Fact]
    public void BootsIntoHangarAndHatchOpensGarage()
    {
        Start();

        Assert.Equal("Hangar", Application.loadedLevelName);
        Assert.Equal(Scene.HANGAR, GameStateManager.instance.getCurrentScene());
        Assert.Contains("[scene] Hangar", Output.Lines);

        Act("click Hatch", "wait 4");

        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Equal(Scene.GARAGE, GameStateManager.instance.getCurrentScene());
    }
}
