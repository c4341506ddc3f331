/// <summary>
/// A feature icon shown under a planet in the galaxy map. Each PlanetItem lists the features of
/// its planet, and PlanetFeatures shows the icon set up for each one.
/// </summary>
public enum PlanetFeature
{
    Missions,
    Pilots,
    Parts,
    Replicas
}
