/// <summary>
/// A replica mission offered once the player's total Force points reach requiredPoints,
/// independent of the Force level.
/// </summary>
public class ExtraReplicaMission
{
    public int requiredPoints;
    public MissionsManager.ReplicaMissionNumbers replicaMission;

    public ExtraReplicaMission(int requiredPoints, MissionsManager.ReplicaMissionNumbers replicaMission)
    {
        this.requiredPoints = requiredPoints;
        this.replicaMission = replicaMission;
    }
}
