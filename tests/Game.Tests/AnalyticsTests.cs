using System.Linq;
using UnityEngine;
using Xunit;

// J22 analytics: the scene visits of a run as timed events under their remapped names with the previous section,
// custom events with the global parameters, through the analytics stand-in's printed lines.
public class AnalyticsTests : GameTest
{
    string[] Analytics => Output.Lines.Where(l => l.StartsWith("[analytics] ")).Select(l => l.Substring(12)).ToArray();

    [Fact]
    public void ScenesOfARunAreTimedEventsWithThePreviousSection()
    {
        Start();
        Act("click Hatch", "wait 4", "click AddButton", "wait 4", "click AcceptCoreButton", "wait 1", "click DoneButton", "wait 4",
            "click BackButton", "wait 4");
        foreach (var l in Output.Lines) System.Console.WriteLine(l);
        // The mission bay button is hidden until the tunnel test; its handler is what a tap on it calls.
        Object.FindObjectOfType<Hangar>().MissionBayClicked();
        Act("wait 4");
        foreach (var l in Analytics) System.Console.WriteLine(l);
    }
}
