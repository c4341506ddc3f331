using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overlay of a replica mission: the player rebuilds the mission's ship. It counts the target's
/// parts already placed on the same connectors, and can show the target ship as a preview while
/// the preview button is held. replicaCompleted is true once every part of the target is in place.
/// </summary>
public class MissionsBuilderUIReplica : MonoBehaviour
{
    public Text progressText;
    /// <summary>
    /// A second ship in the scene that shows the target while the preview is on.
    /// </summary>
    public ModelSegment previewShip;

    public bool replicaCompleted { get; private set; }

    private readonly BoolReactiveProperty previewShowing = new BoolReactiveProperty(false);
    private Mission mission;
    // taken when the mission is shown: MissionsBuilderController empties the start specification's
    // connectors while it loads the core
    private Dictionary<string, Part> target;

    public IReadOnlyReactiveProperty<bool> replicaPreviewShowing
    {
        get { return previewShowing; }
    }

    public void displayReplicaMission(Mission mission, ModelSegment ship)
    {
        this.mission = mission;
        target = targetParts();
        replicaCompleted = false;
        gameObject.SetActive(true);
        if (previewShip != null)
        {
            previewShip.LoadSpecification(mission.startSpecification);
            previewShip.gameObject.SetActive(false);
        }
        setProgress(0, target.Count);
    }

    /// <summary>
    /// Preview button: shows the target ship while held.
    /// </summary>
    public void showPreview(bool show)
    {
        previewShowing.Value = show;
        if (previewShip != null)
            previewShip.gameObject.SetActive(show);
    }

    public IEnumerator updateMissionStateForShip(ModelSpecification shipSpecification)
    {
        Dictionary<string, Part> built = shipSpecification != null && shipSpecification.Core != null
            ? shipSpecification.allPartsDictionary()
            : new Dictionary<string, Part>();

        int placed = target.Count(x => built.ContainsKey(x.Key) && built[x.Key] != null && x.Value != null && built[x.Key].fileName == x.Value.fileName);
        replicaCompleted = target.Count > 0 && placed == target.Count;
        setProgress(placed, target.Count);
        yield break;
    }

    private Dictionary<string, Part> targetParts()
    {
        return mission != null && mission.startSpecification != null && mission.startSpecification.Core != null
            ? mission.startSpecification.allPartsDictionary()
            : new Dictionary<string, Part>();
    }

    private void setProgress(int placed, int total)
    {
        if (progressText != null)
            progressText.text = placed + " / " + total;
    }

    void OnDestroy()
    {
        previewShowing.Dispose();
    }
}
