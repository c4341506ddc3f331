/*
 * Drives scene loads through GameStateManager and checks the "[scene]" lines the harness logs,
 * Time.timeScale and the recorded previous scene. Each test starts in the Hangar and triggers a
 * load by a tap or a direct manager call. It then advances frames with "wait" or
 * Player.Program.Step so the transition can finish before it asserts. Scenes reads the harness
 * output, so it lists only the scenes logged since Start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J2 scene navigation: loads go through the transition and the Empty scene, one at a time, and the back stack
// returns to the scene left.
public class NavigationTests : GameTest
{
    static GameStateManager Gsm => GameStateManager.instance;

    /// <summary>
    /// Drops the 8-character "[scene] " prefix, so "[scene] Garage" becomes "Garage".
    /// </summary>
    string[] Scenes => Output.Lines.Where(l => l.StartsWith("[scene] ")).Select(l => l.Substring(8)).ToArray();

    [Fact]
    public void HangarToGarageAndBackThroughTheTransition()
    {
        Start();
        Act("click Hatch");
        while (Application.loadedLevelName != "Empty") Player.Program.Step(Output);
        // Time stays frozen while the load sits between scenes; once the load finishes it must be
        // 1 again.
        Assert.Equal(0f, Time.timeScale);
        Gsm.loadScene(Scene.VIDEOS); // ignored while a load runs
        Act("wait 2");

        // Only three scenes are logged, so the VIDEOS request made mid-load left no trace.
        Assert.Equal(new[] { "Hangar", "Empty", "Garage" }, Scenes);
        Assert.Equal(Scene.HANGAR, Gsm.getPreviousScene());
        Assert.Empty(Object.FindObjectsOfType<ScreenTransition>());
        Assert.Equal(1f, Time.timeScale);

        Act("click BackButton", "wait 4");
        Assert.Equal("Hangar", Application.loadedLevelName);
        // Back popped the Hangar entry, so nothing is recorded before it.
        Assert.Equal(Scene.NONE, Gsm.getPreviousScene());

        Gsm.loadSceneDelayed(Scene.BUILDER);
        Act("wait 4");
        Assert.Equal("Builder", Application.loadedLevelName);
        Gsm.back();
        Act("wait 4");
        Assert.Equal("Hangar", Application.loadedLevelName);
    }

    [Fact]
    public void HyperSpaceThenTheTargetLocationScene()
    {
        Start();
        Gsm.loadHyperSpaceScene(Location.Hoth, Scene.MISSIONSOVERVIEW);
        int flareFrames = 0;  // the flare is placed hidden; the animation's Ending shows it for its 0.3 s fade
        for (int i = 0; i < 8 * 60; i++) { Player.Program.Step(Output); if (GameObject.Find("HyperSpeedFlare") != null) flareFrames++; }
        // At 60 steps a second, as the 8 * 60 loop bound implies, the 0.3 s fade is about 18
        // frames; one frame either side is allowed.
        Assert.InRange(flareFrames, 17, 19);

        // Hyperspace adds a second hop, each load passing through Empty.
        Assert.Equal(new[] { "Hangar", "Empty", "HyperSpace", "Empty", "Hoth_MissionsOverview" }, Scenes);
        Assert.Equal(Location.Hoth, Gsm.getCurrentLocationScene().location);
        // The HyperSpace stop is not recorded as the previous scene; the Hangar is.
        Assert.Equal(Scene.HANGAR, Gsm.getPreviousScene());
    }

    [Fact]
    public void DelayedBackOnAnEmptyStackLogsAndTheNextDelayedLoadRuns()
    {
        Start();
        Gsm.loadSceneDelayed(Scene.BACK);
        Act("wait 2");
        // A delayed Back with nothing on the stack logs an error instead of loading.
        Assert.Contains("[log] error: GameStateManager: no previous view to go back to", Output.Lines);

        // The failed back must not block the next delayed load.
        Gsm.loadSceneDelayed(Scene.GARAGE);
        Act("wait 4");
        Assert.Equal("Garage", Application.loadedLevelName);
    }

    [Fact]
    public void ClearNavStackKeepsOnlyTheSceneLeft()
    {
        Start();
        Act("click Hatch", "wait 4");
        // After clearNavStack the history holds only the Garage that was left, so back returns
        // there and then nothing remains.
        Gsm.loadScene(Scene.HANGAR, clearNavStack: true);
        Act("wait 4");
        Gsm.back();
        Act("wait 4");

        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Equal(Scene.NONE, Gsm.getPreviousScene());
    }
}
