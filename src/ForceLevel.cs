using UnityEngine;

/// <summary>
/// One rank of the Force meter: its number, the points it needs, its localized name, its badge
/// sprites and the replica mission it unlocks (null when it unlocks none). Sprites are loaded
/// from Resources/ForceBadges on first use.
/// </summary>
public class ForceLevel
{
    public const string SPRITE_FOLDER = "ForceBadges/";

    public int level;
    public int requiredPoints;
    public MissionsManager.ReplicaMissionNumbers? replicaMission;

    private string displayNameKey;
    private string badgeFrameName;
    private string badgeIconName;
    private string iconName;

    private Sprite _badgeFrameSprite;
    private Sprite _badgeIconSprite;
    private Sprite _iconSprite;

    public ForceLevel(int level, string displayNameKey, int requiredPoints, string badgeFrameName,
        string badgeIconName, string iconName, MissionsManager.ReplicaMissionNumbers? replicaMission)
    {
        this.level = level;
        this.displayNameKey = displayNameKey;
        this.requiredPoints = requiredPoints;
        this.badgeFrameName = badgeFrameName;
        this.badgeIconName = badgeIconName;
        this.iconName = iconName;
        this.replicaMission = replicaMission;
    }

    /// <summary>
    /// Translated on every read, so a language change shows at once.
    /// </summary>
    public string displayName
    {
        get { return LocalizationManager.Instance.Translate(displayNameKey); }
    }

    public Sprite badgeFrameSprite
    {
        get { return _badgeFrameSprite ?? (_badgeFrameSprite = Resources.Load<Sprite>(SPRITE_FOLDER + badgeFrameName)); }
    }

    public Sprite badgeIconSprite
    {
        get { return _badgeIconSprite ?? (_badgeIconSprite = Resources.Load<Sprite>(SPRITE_FOLDER + badgeIconName)); }
    }

    public Sprite iconSprite
    {
        get { return _iconSprite ?? (_iconSprite = Resources.Load<Sprite>(SPRITE_FOLDER + iconName)); }
    }
}
