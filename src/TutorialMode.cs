/// <summary>
/// How GameState treats the tutorial flags: PRODUCTION uses the saved flags, FULL shows every
/// tutorial step again, SKIP counts every step as done.
/// </summary>
public enum TutorialMode
{
    PRODUCTION,
    FULL,
    SKIP
}
