using System;
using System.IO;
using UnityEngine;
using Xunit;

// Boots through the start program's own scene building: the Hangar loads with the boot objects, and
// the hatch (pressed the way a player would, through the event system) leads to the Garage.
[Collection("Engine")]
public class PlayerStartTests : IDisposable
{
    readonly string save = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(save, true); } catch (IOException) { }
    }

    [Fact]
    public void BootsIntoHangarAndHatchOpensGarage()
    {
        var output = new Player.Output(null);
        Player.Program.Start(new Player.Options { Save = save, Offline = true }, output);
        Player.Program.Run(1f, output);

        Assert.Equal("Hangar", Application.loadedLevelName);
        Assert.Equal(Scene.HANGAR, GameStateManager.instance.getCurrentScene());
        Assert.Contains("[scene] Hangar", output.Lines);

        new Player.Actions(new[] { "click Hatch", "wait 4" }).Run(output);

        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Equal(Scene.GARAGE, GameStateManager.instance.getCurrentScene());
        output.Dispose();
    }
}
