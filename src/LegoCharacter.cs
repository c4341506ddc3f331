/*
 * Describes one playable character: its ID, display name, portrait and minifig file names, a good
 * or dark side tag, and an optional unlock time. The static table maps each ID to a localization
 * key, and characterName translates that key through LocalizationManager on every read. Portraits
 * load through UnloadAssetRx from a base folder, optionally under a per-location subfolder, tied
 * to a GameObject passed in. Equality looks only at the ID, while ordering looks only at the
 * unlock time, putting locked characters first.
 */
using System.Collections;using System.Collections.Generic; using System.Linq; using System.Text; using UnityEngine; using UnityEngine.Events; using UnityEngine.UI; using System;

public class LegoCharacter : IEquatable<LegoCharacter>, IComparable<LegoCharacter> {

    /// <summary>
    /// Several IDs share a key, and some entries hold string.Empty, which is still passed to
    /// Translate; IDs absent from the table read as string.Empty without a lookup.
    /// </summary>
    public static Dictionary<LegoCharacterID, string> characterLocalization = new Dictionary<LegoCharacterID, string> {
		{ LegoCharacterID.AWingPilot, "CHARACTERS/AWINGPILOT" },
		{ LegoCharacterID.AdmiralAckbar, "CHARACTERS/ADMIRALACKBAR" },
		{ LegoCharacterID.AnakinSkywalker, "CHARACTERS/ANAKIN" },
		{ LegoCharacterID.Astomech_1, string.Empty },
		{ LegoCharacterID.BB8, "CHARACTERS/BB8" },
		{ LegoCharacterID.BobaFett, "CHARACTERS/BOBAFETT" },
		{ LegoCharacterID.C3PO, "CHARACTERS/C3PO" },
		{ LegoCharacterID.CaptainPhasma, "CHARACTERS/CAPTAINPHASMA" },
		{ LegoCharacterID.Chewbacca, "CHARACTERS/CHEWBACCA" },
		{ LegoCharacterID.CloneTrooper,  "CHARACTERS/CLONETROOPER" },
		{ LegoCharacterID.DarthVader, "CHARACTERS/DARTHVADER" },
		{ LegoCharacterID.Dengar, "CHARACTERS/DENGAR" },
		{ LegoCharacterID.EmperorPalpatine_Era2, "CHARACTERS/EMPERORPALATINE" },
		{ LegoCharacterID.EmperorPalpatine, "CHARACTERS/EMPERORPALATINE" },
		{ LegoCharacterID.Finn, "CHARACTERS/FINN" },
		{ LegoCharacterID.GangMember_1, "CHARACTERS/GANGMEMBER" },
		{ LegoCharacterID.GangMember_2, "CHARACTERS/GANGMEMBER" },
		{ LegoCharacterID.GrandMoffTarkin, string.Empty },
		{ LegoCharacterID.HanSolo_old, "CHARACTERS/HANSOLO" },
		{ LegoCharacterID.HanSoloYoung, "CHARACTERS/HANSOLO" },
		{ LegoCharacterID.Hero_05, string.Empty },
		{ LegoCharacterID.ImperialCrew, "CHARACTERS/IMPERIALCREW" },
		{ LegoCharacterID.JangoFett, "CHARACTERS/JANGOFETT" },
		{ LegoCharacterID.JarJarBinks, "CHARACTERS/JARJARBINKS" },
		{ LegoCharacterID.Jawa,"CHARACTERS/JAWA" },
		{ LegoCharacterID.Kanaan,"CHARACTERS/KANAAN" },
		{ LegoCharacterID.KyloRen, "CHARACTERS/KYLOREN" },
		{ LegoCharacterID.LeiaOld, "CHARACTERS/LEIA" },
		{ LegoCharacterID.LukeSkywalker, "CHARACTERS/LUKE" },
		{ LegoCharacterID.MaceWindu, "CHARACTERS/MACEWINDU" },
		{ LegoCharacterID.MasterYoda, "CHARACTERS/MASTERYODA" },
		{ LegoCharacterID.MiniFig_01, string.Empty },
		{ LegoCharacterID.MiniFig_02, string.Empty },
		{ LegoCharacterID.MiniFig_03, string.Empty },
		{ LegoCharacterID.ObieWanKenobi, "CHARACTERS/OBIWAN" },
		{ LegoCharacterID.PirateGroundCrew, string.Empty },
		{ LegoCharacterID.PirateTrooper, "CHARACTERS/PIRATETROOPER" },
		{ LegoCharacterID.PoeDameron_2, "CHARACTERS/POEDAMERON" },
		{ LegoCharacterID.PoeDameron, "CHARACTERS/POEDAMERON" },
		{ LegoCharacterID.R2D2, "CHARACTERS/R2D2" },
		{ LegoCharacterID.Rey, "CHARACTERS/REY" },
		{ LegoCharacterID.RogerBattleDroid, "CHARACTERS/BATTLEDROID" },
		{ LegoCharacterID.Sabine, "CHARACTERS/SABINE" },
		{ LegoCharacterID.SithWitch, "CHARACTERS/SITHWITCH" },
		{ LegoCharacterID.StormTrooper_1, "CHARACTERS/STROMTROOPER" },
		{ LegoCharacterID.StormTrooper_2, "CHARACTERS/STROMTROOPER" },
		{ LegoCharacterID.TieCrewman, "CHARACTERS/TIECREWMAN" },
		{ LegoCharacterID.TieOfficer, "CHARACTERS/TIEOFFICER" },
		{ LegoCharacterID.TiePilot, "CHARACTERS/TIEPILOT" },
		{ LegoCharacterID.XWingPilot, "CHARACTERS/XWINGPILOT" },
	
		{ LegoCharacterID.FlameTrooper, "CHARACTERS/FLAMETROOPER" },
		{ LegoCharacterID.HanSolo_Hoth, "CHARACTERS/HANSOLOHOTH" },
		{ LegoCharacterID.JakkuScavenger, "CHARACTERS/JAKKUSCAVENGER" },
		{ LegoCharacterID.LorSanTekka, "CHARACTERS/LORSANTEKKA" },
		{ LegoCharacterID.Luke_Hoth, "CHARACTERS/LUKEHOTH" },
		{ LegoCharacterID.SnowTrooper, "CHARACTERS/SNOWTROOPER" },
		{ LegoCharacterID.UnkarPlutt, "CHARACTERS/UNKARPLUTT" },
		{ LegoCharacterID.Wampa, "CHARACTERS/WAMPA" },

		{ LegoCharacterID.Ezra, "CHARACTERS/EZRA" },
		{ LegoCharacterID.Rowan, "CHARACTERS/ROWAN" },
		{ LegoCharacterID.Kordi, "CHARACTERS/KORDI" },
		{ LegoCharacterID.Zander, "CHARACTERS/ZANDER" },
		{ LegoCharacterID.Naare, "CHARACTERS/NAARE" },	
		{ LegoCharacterID.Zeb, "CHARACTERS/ZEB" },
		{ LegoCharacterID.Hera, "CHARACTERS/HERA" },
		{ LegoCharacterID.Kallus, "CHARACTERS/KALLUS" },
		{ LegoCharacterID.Inquisitor, "CHARACTERS/INQUISITOR" },

		{ LegoCharacterID.Leia_Era2, "CHARACTERS/LEIAERA2" },
	};

	public LegoCharacterID characterID { get; private set; } 
    /// <summary>
    /// The getter never reads _characterName: the translated key of characterID wins, so the value
    /// given to the constructor or setter only lands in the backing field.
    /// </summary>
    public string characterName { get { return characterLocalization.ContainsKey(characterID) ? LocalizationManager.Instance.Translate(characterLocalization[characterID]) : string.Empty; } set { _characterName = value; } }
	public string characterSpriteFileName { get; private set; }
	public string characterMiniFigFileName { get; private set; }
	public string characterGoodDark { get; private set; }
	/// <summary>
	/// null means locked; after the first unlock call sets it, later unlock calls leave it
	/// unchanged.
	/// </summary>
	public DateTime? unlockedAt { get; private set; }

    private string _characterName;
    /// <summary>
    /// Prefix for every portrait path built below.
    /// </summary>
    private string basePath = "Characters/Portraits/";

    public LegoCharacter(LegoCharacterID characterID, string characterName, string characterSpriteFileName, string characterMiniFigFileName, string characterGoodDark) {
		this.characterID = characterID;
        this.characterName = characterName;
		this.characterSpriteFileName = characterSpriteFileName;
		this.characterMiniFigFileName = characterMiniFigFileName;
		this.characterGoodDark = characterGoodDark;
		unlockedAt = null;
	}

	/// <summary>
	/// Leaves every property at its default: characterID is the enum's zero value, the file names
	/// are null and unlockedAt is null, while basePath still gets its initializer.
	/// </summary>
	public LegoCharacter() {
	}

	public Sprite GetSprite(Component unloadWith) {
		// A null component is passed on as a null GameObject, leaving null handling to
		// LoadAssetAutoUnload.
		return GetSprite(unloadWith != null ? unloadWith.gameObject : null);
	}

    public Sprite GetSprite(GameObject unloadWith) {
        return UnloadAssetRx.LoadAssetAutoUnload<Sprite>(unloadWith, basePath + characterSpriteFileName);
    }

    /// <summary>
    /// Builds basePath + location.ToString() + "/" + characterSpriteFileName, so each location
    /// needs a subfolder named exactly after its enum member.
    /// </summary>
    public Sprite GetSpriteAtLocation(Location location, GameObject unloadWith){
        StringBuilder pathBuilder = new StringBuilder();
        pathBuilder.Append(basePath);
        pathBuilder.Append(location.ToString());
        pathBuilder.Append("/");
        pathBuilder.Append(characterSpriteFileName);

        return UnloadAssetRx.LoadAssetAutoUnload<Sprite>(unloadWith, pathBuilder.ToString());
    }

	public void unlockCharacter() {
		// Repeated calls keep the first unlock time; DateTime.Now gives local time.
		if (unlockedAt == null) {
			unlockedAt = DateTime.Now;
		}
	}

	public void unlockCharacterAt(DateTime date) {
		// Same first-write-wins rule, but with a caller-supplied time.
		if (unlockedAt == null) {
			unlockedAt = date;
		}
	}

	/// <summary>
	/// Compares IDs only, so two instances with different names or files are equal whenever they
	/// share characterID.
	/// </summary>
	public bool Equals(LegoCharacter other) {
		return other.characterID.Equals (this.characterID);
	}

    public override string ToString(){
        return "Name: " + this.characterName + " ID: " + this.characterID;
    }

	/// <summary>
	/// An ascending sort puts locked characters first, then unlocked ones from newest to oldest.
	/// The final Compare takes other before this, which reverses date order: if this was unlocked
	/// later than other, Compare(other, this) is negative, so this sorts ahead. Two locked
	/// characters compare equal, and any instance sorts after null.
	/// </summary>
	public int CompareTo(LegoCharacter other) {
		if (other == null) {
			return 1;
		}

		if (!other.unlockedAt.HasValue && unlockedAt.HasValue) {
			return 1;
		}

		if (!unlockedAt.HasValue && other.unlockedAt.HasValue) {
			return -1;
		}

		if (!other.unlockedAt.HasValue && !unlockedAt.HasValue) {
			return 0;
		}

		return DateTime.Compare (other.unlockedAt.Value, unlockedAt.Value);
    }

    public bool isGoodSide() {
        // An exact, case-sensitive match, so any other value, including different casing, counts
        // as not good.
        return characterGoodDark.Equals("Good");
    }
}
