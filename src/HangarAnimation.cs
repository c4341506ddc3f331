/// <summary>
/// The hangar's entry or exit animation currently playing; None when the hangar is idle.
/// </summary>
public enum HangarAnimation
{
    None,
    FromTunnel,
    ToTunnel,
    FromGarage,
    ToGarage,
    FromLocation,
    ToLocation
}
