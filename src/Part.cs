using UnityEngine;

/// <summary>
/// One entry of the parts catalogue (PartsFactory): the prefab's file name, its kind, the four
/// stats the garage and the missions add up, and whether a new game starts with it unlocked.
/// </summary>
public class Part
{
	public string fileName;
	public ModelSegmentType partType;
	public float firePower;
	public float maneuver;
	public float speed;
	public float size;
	public bool unlockedAtStart;

	public Part(string fileName, ModelSegmentType partType, float firePower, float maneuver, float speed, float size, bool unlockedAtStart)
	{
		this.fileName = fileName;
		this.partType = partType;
		this.firePower = firePower;
		this.maneuver = maneuver;
		this.speed = speed;
		this.size = size;
		this.unlockedAtStart = unlockedAtStart;
	}

	/// <summary>
	/// The blueprint drawing of this part, as the blueprint picker shows it.
	/// </summary>
	public Sprite bluePrintForPart()
	{
		return BlueprintSpriteDatabase.Get(fileName);
	}
}
