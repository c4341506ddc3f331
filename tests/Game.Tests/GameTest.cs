using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Base of the job tests: a fresh program start (own save folder, the game's plain singletons dropped as a new
// process would have them) through the start program's own scene building, and its printed output.
[Collection("Engine")]
public abstract class GameTest : IDisposable
{
    protected readonly string Save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected Player.Output Output = new Player.Output(null);

    protected void Start(string scene = "Hangar", bool offline = true, string server = null, float seconds = 1f)
    {
        Engine.Reset();
        foreach (var field in typeof(GameStateManager).Assembly.GetTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => f.FieldType == f.DeclaringType && !f.IsLiteral && !f.IsInitOnly))
            field.SetValue(null, null);
        // the phone's buzz times, on the clock of the run before
        typeof(Vibration).GetField("lastBuzz", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, float.NegativeInfinity);
        Vibration.Cancel();
        Player.Program.Start(new Player.Options { Save = Save, Offline = offline, Server = server, Scene = scene }, Output);
        Player.Program.Run(seconds, Output);
    }

    /// <summary>Plays actions-file lines (click NAME, hold X,Y 4, wait 2 ...).</summary>
    protected void Act(params string[] lines)
    {
        new Player.Actions(lines).Run(Output);
    }

    /// <summary>A second start of the program on the same save folder.</summary>
    protected void Restart(string scene = "Hangar", float seconds = 1f)
    {
        PlayerPrefs.Save();
        Output.Dispose();
        Output = new Player.Output(null);
        Start(scene, true, null, seconds);
    }

    public void Dispose()
    {
        Output.Dispose();
        Engine.Reset();
        try { Directory.Delete(Save, true); } catch (IOException) { }
    }
}
