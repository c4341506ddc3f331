/*
 * Checks the garage screen over ships saved by an earlier run: the carousel, the 3D ships, the
 * stat bars, hold-to-delete, selecting, adding and the empty-garage tip. Most tests save ships on
 * the Empty scene with HangarTests.SaveShips and then restart into Garage on the same save folder,
 * so the garage builds its lists from the saved file.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J8: the garage built by the start program over ships saved by earlier runs — carousel and 3D ships, stat bars
// summed from the parts, hold-to-delete (never the last ship), select -> hangar, add -> builder, empty -> droid tip.
public class GarageTests : GameTest
{
    /// <summary>
    /// Text of the UI Text on the object named bar + "Lit"; throws if that object is missing.
    /// </summary>
    static string Lit(string bar) { return GameObject.Find(bar + "Lit").GetComponent<UnityEngine.UI.Text>().text; }

    [Fact]
    public void BrowseDeleteByHoldingAndSelect()
    {
        Start("Empty", seconds: 0.1f);
        HangarTests.SaveShips(3);
        Restart("Garage", 1.5f);

        var hud = Object.FindObjectOfType<GarageHUD>();
        var specs = GameStateManager.instance.specificationsManager.userModelSpecifications;
        Assert.Equal(3, specs.Count);
        Assert.Equal(3, hud._shipContainer.transform.childCount);
        Assert.Equal(3, hud._ship3DContainer.ships.Count);
        // With three ships the carousel opens on index 2, the last one.
        Assert.Equal(2, hud._snapScrollList.CurrentItemIndex.Value);

        Act("click LeftArrow", "wait 2.5");
        Assert.Equal(1, hud._snapScrollList.CurrentItemIndex.Value);
        var parts = specs[1].allPartsDictionary().Values;
        // Each bar's power is the sum of that stat over the ship's parts divided by 20, compared
        // to three decimals.
        Assert.Equal(parts.Sum(p => p.speed) / 20f, hud._speedBar.power, 3);
        Assert.Equal(parts.Sum(p => p.firePower) / 20f, hud._firePowerBar.power, 3);
        Assert.Equal("6/10", Lit("SpeedBar"));

        var deleted = specs[1];
        // Holding for 3 seconds deletes the centred ship; the wait covers the explosion before the
        // saved file is read back.
        Act("hold DeleteButton 3", "wait 2");
        var saved = DataManager.loadEntityAtPath<List<ModelSpecification>>("/saved_user_model_specifications.gd");
        Assert.Equal(2, saved.Count);
        Assert.DoesNotContain(deleted, specs);
        // After the delete the carousel is back at index 0.
        Assert.Equal(0, hud._snapScrollList.CurrentItemIndex.Value);
        Assert.Contains("[sound] play FORCE_DESTROY_START", Output.Lines);
        Assert.DoesNotContain(Output.Lines, l => l.StartsWith("[log] exception"));

        Act("hold DeleteButton 3", "wait 2");
        Assert.Single(specs);
        // With a single ship left the delete button is removed, so the last ship cannot be held
        // away.
        Assert.Null(GameObject.Find("DeleteButton"));

        var last = specs[0];
        // Tapping the remaining slot loads the hangar with that very ship as the current one.
        Act("click ShipSlot(Clone)", "wait 3");
        Assert.Equal("Hangar", Application.loadedLevelName);
        Assert.Same(last, GameStateManager.instance.specificationsManager.currentShip);
        // the hatch closes behind the ship: hatch and ship back where the scene put them
        Assert.True(GameObject.Find("ShipContainer").transform.localPosition.magnitude < 0.01f);
        Assert.True(GameObject.Find("Hatch3D").transform.localPosition.magnitude < 0.01f);
    }

    [Fact]
    public void ExplodingShipPlaysAtMost35BrickSoundsAFrame()
    {
        Start("Empty", seconds: 0.1f);
        HangarTests.SaveShips(2);
        Restart("Garage", 1.5f);
        Act("hold DeleteButton 3");

        // A floor collider to stand as the other body in the simulated collisions.
        var floor = new GameObject("Floor").AddComponent<BoxCollider>();
        // The exploded ship's bricks, found by their ConstantForce components.
        var bricks = Object.FindObjectsOfType<ConstantForce>();
        int plays = 0;
        System.Action<AudioSource, string> count = (source, what) => { if (what == "play" && source.name.StartsWith("BRICK_COLLISION")) plays++; };
        AudioSource.OnPlayStateChanged += count;
        // 40 collisions with no frame step in between, cycling over the bricks with i % Length; 35
        // sounds play and the other 5 are dropped.
        for (int i = 0; i < 40; i++)
            bricks[i % bricks.Length].SendMessage("OnCollisionEnter", new Collision(floor, Vector3.right, new ContactPoint(Vector3.zero, Vector3.up, null, floor)));
        // Unsubscribed so the static event counts nothing in later tests.
        AudioSource.OnPlayStateChanged -= count;
        Assert.NotEmpty(bricks);
        Assert.Equal(35, plays);
    }

    [Fact]
    public void AddLoadsBuilderAndEmptyGarageBringsDroidTip()
    {
        Start("Garage", seconds: 5);
        // Five seconds on an empty garage bring the droid's tip dialog with its close button.
        Assert.Contains("[dialog] info: !!!TUTORIALNEW/GARAGEEMPTY [InfoCloseButton]", Output.Lines);
        Assert.Null(GameObject.Find("DeleteButton"));

        Act("click AddButton", "wait 3");
        // The add-ship event carries number-of-ships=1 on an empty garage.
        Assert.Contains(Output.Lines, l => l.StartsWith("[analytics] LogEvent garage-add-ship") && l.Contains("number-of-ships=1"));
        Assert.Equal("Builder", Application.loadedLevelName);
    }
}
