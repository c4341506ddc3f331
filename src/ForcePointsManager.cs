/*
 * Tracks the player's force points, saving the running total through DataManager and mapping it
 * onto a fixed ladder of force levels and onto replica missions that unlock at point thresholds. A
 * singleton, created on first access, loads the saved total once. It builds the level table in
 * ascending order, plus a reversed copy used for lookups, and it builds the list of extra
 * missions. Adding points raises both the saved total and a separate session counter that
 * getAcquiredPoints empties. All level and mission queries read the in-memory total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForcePointsManager
{	
	private int forcePoints;

	/// <summary>
	/// Not saved. It starts at zero each run and collects the points added since the last
	/// getAcquiredPoints call.
	/// </summary>
	private int acquiredForcePoints;

	private List<ForceLevel> forceLevels;

	/// <summary>
	/// Holds the same ForceLevel objects as forceLevels, but from highest to lowest, so a forward
	/// scan finds the highest level whose threshold is met.
	/// </summary>
	private List<ForceLevel> forceLevelsReversed;

	private List<ExtraReplicaMission> extraReplicaMissions;

	private string forcePointsKey = "/ForcePointsManagerForcePoint";

	/// <summary>
	/// The reversed copy has to be made after allForceLevels fills forceLevels, or it would have
	/// nothing to copy.
	/// </summary>
	protected ForcePointsManager ()
	{
		forcePoints = DataManager.loadEntityAtPath<int> (forcePointsKey);

		forceLevels = allForceLevels ();

		forceLevelsReversed = new List<ForceLevel> (forceLevels);

		forceLevelsReversed.Reverse ();

		extraReplicaMissions = allExtraReplicaMissions ();
	}

	private static ForcePointsManager _instance = null;

	public static ForcePointsManager Instance {
		get {
			// Built lazily, so the saved total is read from DataManager at the first access to
			// Instance and not again.
			if (_instance == null) {
				_instance = new ForcePointsManager ();
			}
			
			return _instance;
		}
	}

	private void saveForcePoints() {
		DataManager.saveEntityAtPath<int> (forcePoints, forcePointsKey);
	}

	/// <summary>
	/// Each call saves the new total straight away and plays the meter sound. The session counter
	/// rises by the same amount.
	/// </summary>
	public void addForcePoints(int points) {
		this.acquiredForcePoints += points;

		this.forcePoints += points;

		this.saveForcePoints ();

		SoundManager.instance.playSound (SoundEvent.FORCE_METER_INCREASE);
	}

	/// <summary>
	/// Reads and clears the session counter. After addForcePoints(500) twice, this returns 1000,
	/// and a second call returns 0.
	/// </summary>
	public int getAcquiredPoints(){
		int ret = acquiredForcePoints;

		acquiredForcePoints = 0;

		return ret;
	}

	public int totalForcePoints() {
		return forcePoints;
	}

	/// <summary>
	/// Clears both counters and saves zero as the persisted total.
	/// </summary>
	public void resetForcePoints() {
		forcePoints = 0;

		acquiredForcePoints = 0;

		saveForcePoints ();
	}

	/// <summary>
	/// Scans from the top threshold down. For 13000 points, levels 16 to 4 need more than that, and
	/// level 3 needs 12000, so level 3 is returned. Level 1 needs 0, so only a negative count falls
	/// through to the last entry, level 16.
	/// </summary>
	public ForceLevel forceLevelForPoints(int points) {
		foreach (ForceLevel level in forceLevelsReversed) {
			if (points >= level.requiredPoints) {
				return level;
			}
		}

		return forceLevels [forceLevels.Count - 1];
	}

	/// <summary>
	/// Level numbers start at 1, so level n sits at index n-1. A number outside 1 to 16 makes the
	/// List indexer throw.
	/// </summary>
	public ForceLevel getForceLevel(int level){
		return forceLevels [level - 1];
	}
	
	public ForceLevel currentForceLevel() {
		return forceLevelForPoints (forcePoints);
	}		

	public ForceLevel nextForceLevel(ForceLevel level) {		
		// A null argument means the current level. The match depends on ForceLevel's Equals. If
		// nothing matches, index is -1 and the first level is returned.
		int index = forceLevels.FindIndex (x => x.Equals (level ?? currentForceLevel ()));

		// At level 16 the index is 15, and 16 is not less than the count, so the top level counts
		// as its own next level.
		if (index + 1 < forceLevels.Count) {
			return forceLevels [index + 1];
		}
		return forceLevels [forceLevels.Count - 1];
	}

	/// <summary>
	/// Collects the mission of every level numbered at or below the given one and skips levels
	/// without a mission. For level 4 the result is Start, Pirate and Tie.
	/// </summary>
	public List<MissionsManager.ReplicaMissionNumbers> replicaMissionsForLevel(ForceLevel level = null){
		level = level ?? currentForceLevel ();

		List<MissionsManager.ReplicaMissionNumbers> missionsList = new List<MissionsManager.ReplicaMissionNumbers> ();

		foreach (ForceLevel lvl in forceLevels) {
			if (level.level >= lvl.level) {
				if (lvl.replicaMission != null) {
					missionsList.Add ((MissionsManager.ReplicaMissionNumbers)lvl.replicaMission);
				}
			}
		}

		return missionsList;
	}

	/// <summary>
	/// Depends only on the total points, not on the level. With 110000 points the result is VT and
	/// AW.
	/// </summary>
	public List<MissionsManager.ReplicaMissionNumbers> getExtraReplicaMissions(){
		List<MissionsManager.ReplicaMissionNumbers> missionNumbers = new List<MissionsManager.ReplicaMissionNumbers> ();
		foreach (ExtraReplicaMission replicaMission in extraReplicaMissions) {
			if (replicaMission.requiredPoints <= this.totalForcePoints ()) {
				missionNumbers.Add (replicaMission.replicaMission);
			}
		}
		return missionNumbers;
	}

	/// <summary>
	/// The thresholds rise in steps of 14000, and the missions are added in that order.
	/// </summary>
	private List<ExtraReplicaMission> allExtraReplicaMissions(){
		List<ExtraReplicaMission> missionsList = new List<ExtraReplicaMission> ();
		missionsList.Add (new ExtraReplicaMission(89000,
			MissionsManager.ReplicaMissionNumbers.VT));

		missionsList.Add (new ExtraReplicaMission(103000,
			MissionsManager.ReplicaMissionNumbers.AW));

		missionsList.Add (new ExtraReplicaMission(117000,
			MissionsManager.ReplicaMissionNumbers.SS));

		missionsList.Add (new ExtraReplicaMission (131000,
			MissionsManager.ReplicaMissionNumbers.EF));

		missionsList.Add (new ExtraReplicaMission (145000,
			MissionsManager.ReplicaMissionNumbers.SSpeeder));

		return missionsList;
	}

	/// <summary>
	/// Keep the entries sorted by level number with rising thresholds. getForceLevel indexes by
	/// number, and forceLevelForPoints expects the reversed copy to run from the highest threshold
	/// down. A null mission adds nothing to replicaMissionsForLevel.
	/// </summary>
	private List<ForceLevel> allForceLevels(){
		List<ForceLevel> levels = new List<ForceLevel> ();
		
		levels.Add (new ForceLevel(1, 
			"FORCELEVEL/PADAWAN", 
			0,
			"force_badge_padawan", 
			"force_badge_padawan_0_stars", 
			"force_badge_padawan_0_stars", 
			MissionsManager.ReplicaMissionNumbers.Start));

		levels.Add (new ForceLevel(2, 
			"FORCELEVEL/PADAWAN1", 
			6000,
			"force_badge_padawan", 
			"force_badge_padawan_1_stars", 
			"force_badge_padawan_0_stars", 
			MissionsManager.ReplicaMissionNumbers.Pirate));
		
		levels.Add (new ForceLevel(3, 
			"FORCELEVEL/PADAWAN2", 
			12000,
			"force_badge_padawan", 
			"force_badge_padawan_2_stars", 
			"force_badge_padawan_0_stars", 
			null));

		levels.Add (new ForceLevel(4, 
			"FORCELEVEL/PADAWAN3", 
			20000,
			"force_badge_padawan", 
			"force_badge_padawan_3_stars", 
			"force_badge_padawan_0_stars", 
			MissionsManager.ReplicaMissionNumbers.Tie));
		
		levels.Add (new ForceLevel(5,
			"FORCELEVEL/JEDIAPPRENTICE", 
			35000,
			"force_badge_apprentice", 
			"force_badge_apprentice_0_stars", 
			"force_badge_apprentice_0_stars", 
			MissionsManager.ReplicaMissionNumbers.EscapePod));
		
		levels.Add (new ForceLevel(6, 
			"FORCELEVEL/JEDIAPPRENTICE1", 
			45000,
			"force_badge_apprentice", 
			"force_badge_apprentice_1_stars", 
			"force_badge_apprentice_0_stars", 
			MissionsManager.ReplicaMissionNumbers.XWing));
		
		levels.Add (new ForceLevel(7, 
			"FORCELEVEL/JEDIAPPRENTICE2", 
			60000,
			"force_badge_apprentice", 
			"force_badge_apprentice_2_stars", 
			"force_badge_apprentice_0_stars", 
			null));

		levels.Add (new ForceLevel(8, 
			"FORCELEVEL/JEDIAPPRENTICE3", 
			75000,
			"force_badge_apprentice", 
			"force_badge_apprentice_3_stars", 
			"force_badge_apprentice_0_stars", 
			MissionsManager.ReplicaMissionNumbers.OB1));
		
		levels.Add (new ForceLevel(9, 
			"FORCELEVEL/JEDIKNIGHT", 
			100000,
			"force_badge_knight", 
			"force_badge_knight_0_stars", 
			"force_badge_knight_0_stars", 
			null));
		
		levels.Add (new ForceLevel(10, 
			"FORCELEVEL/JEDIKNIGHT1", 
			150000,
			"force_badge_knight", 
			"force_badge_knight_1_stars", 
			"force_badge_knight_0_stars", 
			null));
		
		levels.Add (new ForceLevel(11, 
			"FORCELEVEL/JEDIKNIGHT2", 
			250000,
			"force_badge_knight", 
			"force_badge_knight_2_stars", 
			"force_badge_knight_0_stars", 
			null));
		
		levels.Add (new ForceLevel(12, 
			"FORCELEVEL/JEDIKNIGHT3", 
			400000,
			"force_badge_knight", 
			"force_badge_knight_3_stars", 
			"force_badge_knight_0_stars", 
			null));
		
		levels.Add (new ForceLevel(13, 
			"FORCELEVEL/JEDIMASTER", 
			800000,
			"force_badge_master", 
			"force_badge_master_0_stars", 
			"force_badge_master_0_stars", 
			null));
		
		levels.Add (new ForceLevel(14, 
			"FORCELEVEL/JEDIMASTER1", 
			1000000,
			"force_badge_master", 
			"force_badge_master_1_stars", 
			"force_badge_master_0_stars", 
			null));

		levels.Add (new ForceLevel(15, 
			"FORCELEVEL/JEDIMASTER2", 
			1500000,
			"force_badge_master", 
			"force_badge_master_2_stars", 
			"force_badge_master_0_stars", 
			null));
		
		levels.Add (new ForceLevel(16, 
			"FORCELEVEL/JEDIMASTER3", 
			2000000,
			"force_badge_master", 
			"force_badge_master_3_stars", 
			"force_badge_master_0_stars", 
			null));		

		return levels;
	}
}
