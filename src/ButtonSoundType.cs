/// <summary>
/// The click a button plays. ButtonSound keeps one clip per value, so a new value needs a
/// resource entry there too.
/// </summary>
public enum ButtonSoundType
{
    GENERIC_OK,
    GENERIC_OK2,
    DENY,
    GENERIC_CLICK
}
