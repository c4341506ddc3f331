/// <summary>
/// What a ScreenTransition shows over the screen while the next scene loads.
/// </summary>
public enum ScreenTransitionCaptureMode
{
    /// <summary>The picture of the scene being left, rendered from its cameras.</summary>
    RenderCameras,
    /// <summary>A plain colour, with no capture.</summary>
    SolidColor
}
