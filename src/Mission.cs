using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Representing a mission.
/// </summary>
public class Mission : IEquatable<Mission>
{
	#region Public classes

	public enum Difficulty
	{
		Easy,
		Medium,
		Hard
	}

	public enum Eras
	{
		Era1 = 1,
		Era2 = 2,
		Era3 = 3,
		Era4 = 4
	}

	public enum MissionTypes
	{
		CharactersWithShip_CustomizeShip, //Player has a ship and it has to be customized
		CharactersWithShip_FixShip, //Player has a ship and it has to be fixed before customizing
		CharactersWithoutShip_FreeBuild, //Player has no ship, but it can build a ship from scratch
		CharactersWithoutShip_ConstraintBased, //Player has no ship, and it has to build a ship based on military constraints
		Replica // Player has no ship and must replicate a predefined ship
	}

	#endregion Public classes

	#region Public properties

	/// <value>Gets the number of the mission in a sequence of missions.</value>
	public int missionNumber { get; private set; }

	/// <value>Gets the era in which the mission is located.</value>
	public Eras era { get; private set; }

	/// <value>Gets the location in which the mission is located.</value>
	public Location location { get; private set; }

	/// <value>Gets the type of mission.</value>
	public MissionTypes missionType { get; private set; }

	/// <value>Gets the lego character involved in the mission.</value>
	public LegoCharacter legoCharacter { get; private set; }

	/// <value>Gets the translated mission introduction content.</value>
	public string missionDialogue
	{
		// The key is stored untranslated and translated on every read, so the text follows the
		// current language.
		get { return LocalizationManager.Instance.Translate(_missionDialogue); }
		private set { _missionDialogue = value; }
	}
	private string _missionDialogue;

	/// <value>Gets the translated mission reward content.</value>
	public string rewardDialogue
	{
		get { return LocalizationManager.Instance.Translate(_rewardDialogue); }
		private set { _rewardDialogue = value; }
	}
	private string _rewardDialogue;

	/// <value>Gets the number of Force points given as a reward after this mission</value>
	public int rewardForce { get; private set; }

	/// <summary>
	/// A fixed Force amount, separate from rewardForce, and not set by the constructor.
	/// </summary>
	public readonly int rewardForceRepeat = 50;

	/// <value>The first part of the reward parts received after a successfull mission</value>
	public Part rewardPart1 { get; private set; }

	/// <value>The second part of the reward parts received after a successfull mission</value>
	public Part rewardPart2 { get; private set; }

	/// <value>The third part of the reward parts received after a successfull mission</value>
	public Part rewardPart3 { get; private set; }

	/// <value>The 4th part of the reward parts received after a successfull mission</value>
	public Part rewardPart4 { get; private set; }

	public IEnumerable<Part> RewardParts { get {
		// Reward parts that were not set (null) are left out, so the sequence can have 0 to 4
		// parts, kept in slot order.
		return new Part[] { rewardPart1, rewardPart2, rewardPart3, rewardPart4 }.Where(x => x != null);
	} }

	/// <value>Category of color group required to complete the mission, if any</value>
	public BrickColorCategory colorCriteria1 { get; private set; }

	/// <value>Category of color group required to complete the mission, if any</value>
	public BrickColorCategory colorCriteria2 { get; private set; }

	/// <value>Category of color group required to complete the mission, if any</value>
	public BrickColorCategory colorCriteria3 { get; private set; }

	/// <value>Category of color group required to complete the mission, if any</value>
	public BrickColorCategory colorCriteria4 { get; private set; }

	/// <value>Maneuver threshold required to complete the mission, if any</value>
	public float maneuverThreshold { get; private set; }

	/// <value>Maneuver max value required to complete the mission, if any</value>
	public float maneuverMaxValue { get; private set; }

	/// <value>Speed threshold required to complete the mission, if any</value>
	public float speedThreshold { get; private set; }

	/// <value>Speed max value required to complete the mission, if any</value>
	public float speedMaxValue { get; private set; }

	/// <value>FirePower threshold required to complete the mission, if any</value>
	public float firePowerThreshold { get; private set; }

	/// <value>FirePower max value required to complete the mission, if any</value>
	public float firePowerMaxValue { get; private set; }

	/// <value>Size threshold required to complete the mission, if any</value>
	public float sizeThreshold { get; private set; }

	/// <value>Size max value required to complete the mission, if any</value>
	public float sizeMaxValue { get; private set; }

	/// <value>Gets the start specification for missions of type CharactersWithShip_FixShip.
	/// This is the broken ship specification stripe of some parts.
	/// </value>
	public ModelSpecification startSpecification { get; private set; }

	/// <value>Mission difficulity - Easy, Medium or Hard difficulity.</value>
	public Difficulty missionDifficulty { get; private set; }

	/// <value>The model specification for which the mission was completed.</value>
	public ModelSpecification completedSpecification { get; private set; }

	/// <value>Property telling whether the mission has been completed or not.</value>
	public bool completed { get; private set; }

	/// <value>Property telling whether the character for the mission is unlocked.</value>
	public bool unlocked {
		get
		{
			// Always reports true, whatever setUnlocked stored.
			return true;
		}
		private set
		{
			_unlocked = value;
		}
	}
	private bool _unlocked;

	/// <value>telling whether the mission has given reward.</value>
	public bool givenReward { get; private set; }

	/// <value>
	/// Property telling whether the mission is being replayed.
	/// </value>
	public bool replaying { get; private set; }
	#endregion Public properties

	#region Public methods

	/// <summary>
	/// Marks a mission as completed.
	/// </summary>
	/// <param name='modelSpecification'>Model specification for which the mission was completed</param>
	public void completedMissionWithShip(ModelSpecification modelSpecification)
	{
		completed = true;
		completedSpecification = modelSpecification;
	}

	/// <summary>
	/// Unlocks the character associated with the mission.
	/// </summary>
	public void setUnlocked()
	{
		unlocked = true;
	}

	/// <summary>
	/// Called when character was given reward for mission.
	/// </summary>
	public void setGiveReward()
	{
		givenReward = true;
	}

	public void setCompleted()
	{
		completed = true;
	}

	public void setReplaying()
	{
		replaying = true;
	}
	#endregion Public methods

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="Mission"/> class.
	/// </summary>
	/// <param name='missionNumber'>Mission number - the number of the mission in the era.</param>
	/// <param name='era'>Era - representing the era in which the mission is found.</param>
	/// <param name='missionType'>Mission type - type of this mission.</param>
	/// <param name='legoCharacter'>Lego character - character that represents this mission.</param>
	/// <param name='missionDialogue'>Mission dialogue - initial mission dialogue.</param>
	/// <param name='rewardDialogue'>Reward dialogue - mission reward dialogue.</param>
	/// <param name='missionDifficulty'>Mission difficulty - e.g Easy, Medium, Hard.</param>
	/// <param name='rewardForce'>Force reward - number of Force points given when the mission is completed</param>
	/// <param name='rewardPart1'>Part reward 1 - Part 1 given when the mission is complted</param>
	/// <param name='rewardPart2'>Part reward 2 - Part 2 given when the mission is complted</param>
	/// <param name='rewardPart3'>Part reward 3 - Part 3 given when the mission is complted</param>
	/// <param name='rewardPart4'>Part reward 4 - Part 4 given when the mission is complted</param>
	/// <param name='colorCriteria1'>Optional color requirement 1 to complete the mission</param>
	/// <param name='colorCriteria2'>Optional color requirement 2 to complete the mission</param>
	/// <param name='colorCriteria3'>Optional color requirement 3 to complete the mission</param>
	/// <param name='colorCriteria4'>Optional color requirement 4 to complete the mission</param>
	/// <param name='firePowerThreshold'>Optional FirePower threshold requirement to complete the mission</param>
	/// <param name='firePowerMaxValue'>Optional FirePower max value requirement to complete the mission</param>
	/// <param name='maneuverThreshold'>Optional Maneuver threshold requirement to complete the mission</param>
	/// <param name='maneuverMaxValue'>Optional Maneuver max value requirement to complete the mission</param>
	/// <param name='speedThreshold'>Optional Speed threshold requirement to complete the mission</param>
	/// <param name='speedMaxValue'>Optional Speed max value requirement to complete the mission</param>
	/// <param name='sizeThreshold'>Optional Size threshold requirement to complete the mission</param>
	/// <param name='sizeMaxValue'>Optional Size max value requirement to complete the mission</param>
	/// <param name='startSpecification'>Start specification used for some missions</param>
	/// <param name='location'>Location in which the mission is found.</param>
	public Mission(
		int missionNumber, Eras era, MissionTypes missionType, LegoCharacter legoCharacter, string missionDialogue,
		string rewardDialogue, Difficulty missionDifficulty, int rewardForce = 0, Part rewardPart1 = null, Part rewardPart2 = null,
		Part rewardPart3 = null, Part rewardPart4 = null,  BrickColorCategory colorCriteria1 = BrickColorCategory.NONE,
		BrickColorCategory colorCriteria2 = BrickColorCategory.NONE, BrickColorCategory colorCriteria3 = BrickColorCategory.NONE,
		BrickColorCategory colorCriteria4 = BrickColorCategory.NONE, float firePowerThreshold = 0, float firePowerMaxValue = 0,
		float maneuverThreshold = 0, float maneuverMaxValue = 0, float speedThreshold = 0, float speedMaxValue = 0,
		float sizeThreshold = 0, float sizeMaxValue = 0, ModelSpecification startSpecification = null, Location location = Location.Wheel
	)
	{
		this.missionNumber = missionNumber;
		this.era = era;
		this.missionType = missionType;
		this.legoCharacter = legoCharacter;
		this.missionDialogue = missionDialogue;
		this.rewardDialogue = rewardDialogue;
		this.missionDifficulty = missionDifficulty;
		this.rewardForce = rewardForce;
		this.rewardPart1 = rewardPart1;
		this.rewardPart2 = rewardPart2;
		this.rewardPart3 = rewardPart3;
		this.rewardPart4 = rewardPart4;
		this.colorCriteria1 = colorCriteria1;
		this.colorCriteria2 = colorCriteria2;
		this.colorCriteria3 = colorCriteria3;
		this.colorCriteria4 = colorCriteria4;
		this.firePowerThreshold = firePowerThreshold;
		this.firePowerMaxValue = firePowerMaxValue;
		this.maneuverThreshold = maneuverThreshold;
		this.maneuverMaxValue = maneuverMaxValue;
		this.speedThreshold = speedThreshold;
		this.speedMaxValue = speedMaxValue;
		this.sizeThreshold = sizeThreshold;
		this.sizeMaxValue = sizeMaxValue;
		this.startSpecification = startSpecification;
		this.location = location;
	}

	public bool Equals(Mission other)
	{
		if ( other == null ) {
			return false;
		}

		// Two missions are equal when era, location and missionNumber all match. Type, character,
		// rewards and progress are ignored. GetHashCode is not overridden here, so hash-based
		// collections do not use this equality.
		return ( other.era == this.era ) && (other.location == this.location) && (this.missionNumber == other.missionNumber);
	}

	public override string ToString()
	{
		// Throws if legoCharacter is null.
		return "Nr: " + this.missionNumber + " type: " + this.missionType + " Char: " + this.legoCharacter.characterMiniFigFileName + " completed: " + this.completed;
	}
	#endregion Constructors
}
