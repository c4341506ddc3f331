/*
 * Holds every mission as three era lists built by MissionsFactory, each saved under its own key.
 * On first access it copies the saved unlocked, completed and reward flags onto the fresh lists,
 * and every change writes all three lists back. It also chooses what the missions overview offers.
 * A pending replica mission is returned on its own. Otherwise it returns up to three incomplete
 * non-replica missions from a single era, with a ship mission placed first and the rest using
 * characters not already chosen. Completing a mission can flag or unlock all parts through
 * PartsManager.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using System.Linq;

public class MissionsManager {

    /// <summary>
    /// Same value as ReplicaMissionNumbers.Start.
    /// </summary>
    public const int START_MISSION_NUMBER = 34;

    private string era1MissionsKey = "/MissionsManagerEra1Missions";
    private string era2MissionsKey = "/MissionsManagerEra2Missions";
    private string era3MissionsKey = "/MissionsManagerEra3Missions";

    private List<Mission> era1Missions;
    private List<Mission> era2Missions;
    private List<Mission> era3Missions;

    /// <summary>
    /// Protected, so instances come only through Instance, which builds one lazily on first use.
    /// </summary>
    protected MissionsManager() {
        era1Missions = MissionsFactory.missionsForEra1();
        era2Missions = MissionsFactory.missionsForEra2();
        era3Missions = MissionsFactory.missionsForEra3();

        // reload last state from persistent storage
        loadMissions(era1Missions, era1MissionsKey);
        loadMissions(era2Missions, era2MissionsKey);
        loadMissions(era3Missions, era3MissionsKey);
    }

    static MissionsManager _instance = null;
    public static MissionsManager Instance {
        get {
            if (_instance == null) {
                _instance = new MissionsManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Saved entries are matched to factory missions with Equals, and only the givenReward,
    /// unlocked and completed flags are copied over. Saved entries with no match are ignored, and
    /// factory missions with no saved entry keep their factory state.
    /// </summary>
    void loadMissions(List<Mission> missions, string missionsKey) {
        // load existing
        List<Mission> savedMissions = DataManager.loadEntityAtPath<List<Mission>>(missionsKey);
        if (savedMissions != null) {
            foreach (Mission storedMission in savedMissions) {
                if (storedMission.givenReward) {
                    Mission mission = missions.Find(x => x.Equals(storedMission));
                    if (mission != null) {
                        mission.setGiveReward();
                    }
                }
                if (storedMission.unlocked) {
                    Mission mission = missions.Find(x => x.Equals(storedMission));
                    if (mission != null) {
                        mission.setUnlocked();
                    }
                }
                if (storedMission.completed) {
                    Mission mission = missions.Find(x => x.Equals(storedMission));
                    if (mission != null) {
                        mission.setCompleted();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the flag on the manager's own copy found by Equals, not on the object passed in,
    /// because the manager's copy is the one that gets saved.
    /// </summary>
    public void unlockMission(Mission mission) {
        if (mission.era == Mission.Eras.Era1) {
            Mission era1Mission = era1Missions.Find(x => x.Equals(mission));
            era1Mission.setUnlocked();
        }
        if (mission.era == Mission.Eras.Era2) {
            Mission era2Mission = era2Missions.Find(x => x.Equals(mission));
            era2Mission.setUnlocked();
        }
        if (mission.era == Mission.Eras.Era3) {
            Mission era3Mission = era3Missions.Find(x => x.Equals(mission));
            era3Mission.setUnlocked();
        }

        saveAllMissions();
    }

    /// <summary>
    /// The first payout unlocks the four reward parts and adds rewardForce; replica missions also
    /// unlock every part of their start specification. Any later call adds only rewardForceRepeat.
    /// </summary>
    public void giveRewardForMission(Mission mission) {
        // unlock the parts
        if (!mission.givenReward) {
            PartsManager.Instance.unlockPart(mission.rewardPart1, true);
            PartsManager.Instance.unlockPart(mission.rewardPart2, true);
            PartsManager.Instance.unlockPart(mission.rewardPart3, true);
            PartsManager.Instance.unlockPart(mission.rewardPart4, true);
            // give reward - only once
            ForcePointsManager.Instance.addForcePoints(mission.rewardForce);

            // other rewards for replica missions
            if (mission.missionType == Mission.MissionTypes.Replica) {
                foreach (Part part in mission.startSpecification.allPartsDictionary().Values) {
                    PartsManager.Instance.unlockPart(part, true);
                }
            }
        } else {
            ForcePointsManager.Instance.addForcePoints(mission.rewardForceRepeat);
        }
        

        if (mission.era == Mission.Eras.Era1) {
            Mission era1Mission = era1Missions.Find(x => x.Equals(mission));
            era1Mission.setGiveReward();
        }
        if (mission.era == Mission.Eras.Era2) {
            Mission era2Mission = era2Missions.Find(x => x.Equals(mission));
            era2Mission.setGiveReward();
        }
        if (mission.era == Mission.Eras.Era3) {
            Mission era3Mission = era3Missions.Find(x => x.Equals(mission));
            era3Mission.setGiveReward();
        }

        // Flagging the passed object as well means a later call with this same object takes the
        // repeat branch.
        mission.setGiveReward();

        saveAllMissions();
    }

    /// <summary>
    /// Returns null for a null character. Location.None matches missions at any location.
    /// </summary>
    public List<Mission> missionsForCharacter(LegoCharacter character, Location location = Location.None) {
        if (character == null) {
            Debug.Log("Can't find missions for null character");
            return null;
        }

        List<Mission> missionsForCharacter = new List<Mission>();
        foreach (Mission mission in allMissions()) {
            if (mission.legoCharacter.Equals(character)) {
                if (mission.location == location || location == Location.None) {
                    missionsForCharacter.Add(mission);
                }
            }
        }

        return missionsForCharacter;
    }

    public bool IsLastMission
    {
        get {
            // True when exactly one mission in all eras is still incomplete.
            return allMissions().Count(x=>!x.completed) == 1;
        }
    }
    

    /// <summary>
    /// Order matters: IsLastMission is checked before completedMissionWithShip, so its count of 1
    /// still includes this mission; a replayed mission, already completed, is not the last one.
    /// The final unlock runs only after the save.
    /// </summary>
    public void completedMission(Mission mission, ModelSpecification shipSpecification = null) {
        GameStateManager.instance.setVisitMissionBay(true);

        if (IsLastMission && !mission.completed) {
            PartsManager.Instance.flagUnlockAllParts();
        }

        if (mission.location == Location.Jakku) {
            GameStateManager.instance.setVisitPlanet(true);
        }

        // Once every mission is done, the check below unlocks all parts on each completion,
        // replays included.
        mission.completedMissionWithShip(shipSpecification);

        saveAllMissions();

        if (allMissionsCompleted()) {
            PartsManager.Instance.unlockAllParts();
        }
    }

    /// <summary>
    /// Same steps as completedMission, but spread over frames. The final unlock runs as a coroutine
    /// started on receiver, because MissionsManager is a plain class and cannot start coroutines
    /// itself.
    /// </summary>
    public IEnumerator completedMissionAsync(MonoBehaviour receiver, Mission mission, ModelSpecification shipSpecification) {
        GameStateManager.instance.setVisitMissionBay(true);

        if (IsLastMission && !mission.completed) {
            PartsManager.Instance.flagUnlockAllParts();
        }

        if (mission.location == Location.Jakku) {
            GameStateManager.instance.setVisitPlanet(true);
        }

        yield return new WaitForEndOfFrame();

        mission.completedMissionWithShip(shipSpecification);

        saveAllMissions();

        yield return new WaitForEndOfFrame();

        if (allMissionsCompleted()) {
            yield return receiver.StartCoroutine(PartsManager.Instance.unlockAllPartsAsync(30));
        }
    }

    /// <summary>
    /// True for empty lists as well, since nothing is found incomplete.
    /// </summary>
    bool allMissionsCompleted() {
        foreach (Mission mission in allMissions()) {
            if (!mission.completed) {
                return false;
            }
        }
        return true;
    }

    public Mission missionForMissionNumber(int number) {
        // First mission with that number in era order, or null if none has it.
        return allMissions().Find(x => x.missionNumber == number);
    }

    public List<Mission> allMissions() {
        // A new list on each call, in era order 1, 2, 3, so adding to or removing from it leaves
        // the era lists untouched.
        List<Mission> allMissions = new List<Mission>();
        allMissions.AddRange(era1Missions);
        allMissions.AddRange(era2Missions);
        allMissions.AddRange(era3Missions);
        return allMissions;
    }

    /// <summary>
    /// Hands back the manager's own list, not a copy; any era other than 1 to 3 gives null.
    /// </summary>
    public List<Mission> missionsForEra(int era) {
        if (era == 1) {
            return era1Missions;
        } 
        if (era == 2) {
            return era2Missions;
        }
        if (era == 3) {
            return era3Missions;
        }
        return null;
    }

    /// <summary>
    /// counts the completed and incomplete missions
    /// at the location passed in
    /// </summary>
    /// <returns><c>true</c>, if all missions at the location
    /// are completed, <c>false</c> otherwise</returns>
    /// <param name="location">Location.</param>
    /// <param name="completed">Number of missions
    /// completed at that location.</param>
    /// <param name="incompleted">Number of uncompleted
    /// missions at that location.</param>
    public bool missionsCompletedAtLocation(Location location, out int completed, out int incompleted) {
        completed = 0;
        incompleted = 0;
        // A location with no missions returns true with both counts at zero.
        bool completedAll = true;

        foreach (Mission mission in allMissions()) {
            if (mission.location == location) {
                if (mission.completed) {
                    completed++;
                } else {
                    completedAll = false;
                    incompleted++;
                }
            }
        }

        return completedAll;
    }

    void saveAllMissions() {
        DataManager.saveEntityAtPath(era1Missions, era1MissionsKey);
        DataManager.saveEntityAtPath(era2Missions, era2MissionsKey);
        DataManager.saveEntityAtPath(era3Missions, era3MissionsKey);
    }

    // for debugging purposes only
    public void resetMissionsProgress() {
        DataManager.deleteEntryAtPath(era1MissionsKey);
        DataManager.deleteEntryAtPath(era2MissionsKey);
        DataManager.deleteEntryAtPath(era3MissionsKey);

        era1Missions = MissionsFactory.missionsForEra1();
        era2Missions = MissionsFactory.missionsForEra2();
        era3Missions = MissionsFactory.missionsForEra3();

        saveAllMissions();
    }

    /// <summary>
    /// Null for non-replica missions and for replica numbers not listed here.
    /// </summary>
    public Sprite spriteForReplicaMission(Mission mission) {
        if (mission.missionType == Mission.MissionTypes.Replica) {
            if (mission.missionNumber == 1) {
                return BlueprintSpriteDatabase.Get("ObiWanStarfighter");
            }
            if (mission.missionNumber == 12) {
                return BlueprintSpriteDatabase.Get("EscapePod");
            }
            if (mission.missionNumber == 29) {
                return BlueprintSpriteDatabase.Get("XWing");
            }
            if (mission.missionNumber == 32) {
                return BlueprintSpriteDatabase.Get("PirateTransport");
            }
            if (mission.missionNumber == 36) {
                return BlueprintSpriteDatabase.Get("Tie");
            }
            if (mission.missionNumber == 52) {
                return BlueprintSpriteDatabase.Get("AWing");
            }
            if (mission.missionNumber == 68) {
                return BlueprintSpriteDatabase.Get("EclipseFighter");
            }
            if (mission.missionNumber == 70) {
                return BlueprintSpriteDatabase.Get("SnowSpeeder");
            }
            if (mission.missionNumber == 62) {
                return BlueprintSpriteDatabase.Get("StarScavenger");
            }
            if (mission.missionNumber == 50) {
                return BlueprintSpriteDatabase.Get("VaderTie");
            }
            return null;
        }
        return null;
    }


    // this is a massive mess
	public List<Mission> getMissionsForMissionsOverview(Location location = Location.None,Mission includedMission = null) {
        // the following is preparing the enumeration for the replica missions,
        // the extra replica missions and checks whether the start planet was visited.
        // the extra replica missions are only a later addition, hence the extra if

		foreach (MissionsManager.ReplicaMissionNumbers replicaMissionNumbers in ForcePointsManager.Instance.replicaMissionsForLevel ()) {
			// The first replica from this list that is incomplete and at the location (None
			// matches any) is returned alone, so it hides every other mission.
			Mission replicaMission = missionForMissionNumber ((int)replicaMissionNumbers);
            // new replica missions to replay
			if (!replicaMission.completed) {
				
				if(replicaMission.location == location || location ==Location.None) {
					return new List<Mission> { replicaMission };
				} 
			}
            
            

        }
        // this part checks if one of the extra replica missions is to be played

		int completedMissions;
		int notCompletedMissions;
		bool completedAll;
		completedAll = MissionsManager.Instance.missionsCompletedAtLocation(location, out completedMissions, out notCompletedMissions);
		// Extra replicas are offered only once more than five missions at this location are
		// completed. With Location.None, only missions whose location is None are counted.
		if(completedMissions>5) {
			foreach (MissionsManager.ReplicaMissionNumbers replicaMissionNumbers in ForcePointsManager.Instance.getExtraReplicaMissions()) {
				Mission replicaMission = missionForMissionNumber ((int)replicaMissionNumbers);
				// new replica missions to replay
				if (!replicaMission.completed) {

					if(replicaMission.location == location || location ==Location.None) {
						return new List<Mission> { replicaMission };
					} 
				}



			}
		}

		// The start-planet replica comes up only at Location.Jakku while that planet is unvisited,
		// and only if the replica's own location is also Jakku.
		if (!GameStateManager.instance.hasVisitPlanet()&&location==Location.Jakku) {
			Mission replicaMission = missionForMissionNumber ((int)MissionsManager.ReplicaMissionNumbers.StartPlanet);
			// new replica missions to replay
            if (!replicaMission.completed)
			{
				
                if (replicaMission.location == location || location==Location.None) {
					return new List<Mission> { replicaMission };
				} 
			}

		}



        // Predicate used for each era: incomplete, not a replica, and at the location (None
        // matches any).
        System.Predicate<Mission> notCompletedNotReplicaInThisLocation = (Mission x) => (!x.completed) && (x.missionType != Mission.MissionTypes.Replica) && (x.location == location || location == Location.None);

        // Select all non-replica missions at this location that aren't complete.
        List<List<Mission>> eraMissions = new List<List<Mission>>();
        eraMissions.Add(era1Missions.FindAll(notCompletedNotReplicaInThisLocation));
        eraMissions.Add(era2Missions.FindAll(notCompletedNotReplicaInThisLocation));
        eraMissions.Add(era3Missions.FindAll(notCompletedNotReplicaInThisLocation));

        // we want to trim and match missions
        if (eraMissions[0].Count > 0 || eraMissions[1].Count > 0 || eraMissions[2].Count > 0) {
            // first restrict to a single era
            int missionsEra = 0;
            do {
                // Without includedMission, random era indexes 0 to 2 are drawn until a non-empty
                // list comes up; the check above guarantees one exists. With includedMission, the
                // index comes from its era.
                missionsEra = includedMission == null ? Random.Range(0, eraMissions.Count) : (int)includedMission.era;
            } while (eraMissions[missionsEra].Count == 0);

            return selectMissionsFromAllMissions(eraMissions[missionsEra],includedMission);
        }
        // nothing left to play
        return new List<Mission>();
    }


    /// <summary>
    /// Returns a target of n missions, where n runs from 1 to min(3, incomplete count); it returns
    /// fewer if too few eligible character missions remain.
    /// </summary>
    List<Mission> selectMissionsFromAllMissions(List<Mission> originaMissions,Mission includedMission) {
        List<Mission> allMissions = new List<Mission>(originaMissions);
        // filter out completed missions
        allMissions = allMissions.FindAll(x => !x.completed);

        shuffleArray(allMissions);

        List<Mission> selectedMissions = new List<Mission>();

        int numberOfSelectedMissions;

        // Random.Range with ints excludes the upper bound, so with 5 candidates this gives 0 to 2
        // plus 1, that is 1 to 3.
        numberOfSelectedMissions = Random.Range(0, Mathf.Min (3, allMissions.Count)) + 1;

		// includedMission is added first without being checked for completion, and it takes one of
		// the n slots.
		if (includedMission != null) {
			numberOfSelectedMissions--;
			selectedMissions.Add (includedMission);
			allMissions.Remove (includedMission);
		}
        // A ship mission inserted here takes the slot that the loop's start at i = 1 skips.
        // Otherwise n is raised by one so the loop still fills n. For example, with n = 3 and a
        // ship inserted, the loop adds 2 more; with no ship, n becomes 4 and the loop adds 3.
        numberOfSelectedMissions += addShipMissionIfNotExist(allMissions, ref selectedMissions) ? 0 : 1;

        for (int i = 1; i < numberOfSelectedMissions; i++) {

            // Only without-ship missions come back from here, so an inserted ship mission left in
            // allMissions cannot be picked twice.
            Mission selectedMission = selectUniqueCharacterMissionFromMissions(allMissions, selectedMissions);

            if (selectedMission == null) {
                break;
            } else {
                selectedMissions.Add(selectedMission);
                allMissions.Remove(selectedMission);
            }
        }

        return selectedMissions;
    }

    /// <summary>
    /// Acts only when nothing is selected yet or the first pick is a without-ship mission. It puts
    /// the first fix-ship, replica or customize-ship mission from the shuffled list at index 0, so
    /// which ship mission is chosen is random.
    /// </summary>
    bool addShipMissionIfNotExist(List<Mission> allMissions, ref List<Mission> selectedMissions) {
        if (selectedMissions.Count == 0 || selectedMissions[0].missionType == Mission.MissionTypes.CharactersWithoutShip_ConstraintBased || selectedMissions[0].missionType == Mission.MissionTypes.CharactersWithoutShip_FreeBuild) {
            foreach (Mission mission in allMissions) {
                if (mission.missionType == Mission.MissionTypes.CharactersWithShip_FixShip || mission.missionType == Mission.MissionTypes.Replica || mission.missionType == Mission.MissionTypes.CharactersWithShip_CustomizeShip) {
                    selectedMissions.Insert(0, mission);
                    return true;
                }
            }
        }
        return false;
    }

    Mission selectUniqueCharacterMissionFromMissions(List<Mission> allMissions, List<Mission> selectedMissions) {
        foreach (Mission mission in allMissions) {
            // characterExists is true when the mission is eligible: it starts true only for
            // without-ship types and is cleared if its character is already selected.
            bool characterExists = mission.missionType == Mission.MissionTypes.CharactersWithoutShip_ConstraintBased || mission.missionType == Mission.MissionTypes.CharactersWithoutShip_FreeBuild;
            foreach (Mission otherMission in selectedMissions) {
                if (mission.legoCharacter.Equals(otherMission.legoCharacter)) {
                    characterExists = false;
                }
            }
            if (characterExists) {
                return mission;
            }
        }
        return null;
    }

    /// <summary>
    /// Swaps a random index into each position from the end. With 3 items, t = 3 swaps an index
    /// from 0 to 2 into slot 2, then t = 2 swaps an index from 0 to 1 into slot 1.
    /// </summary>
    void shuffleArray(List<Mission> array) {    // Knuth shuffle algorithm
        for (int t = array.Count; t > 1; t--) {
            int r = UnityEngine.Random.Range(0, t);
            Mission tmp = array[r];
            array[r] = array[t - 1];
            array[t - 1] = tmp;
        }
    }
    /// <summary>
    /// Each value is cast to int and passed to missionForMissionNumber.
    /// </summary>
    public enum ReplicaMissionNumbers
    {
        Start = 34,
        StartPlanet = 79,
        OB1 = 1,
        EscapePod = 12,
        XWing = 29,
        Pirate = 32,
        Tie = 36,
        AW = 52,
        EF = 68,
        SS = 62,
        SSpeeder = 70,
        VT = 50

    };


}
