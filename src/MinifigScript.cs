/*
 * Spawns character minifigs at spawn points and prepares them for different screens. A static
 * spawn method loads the prefab from Resources, adds this component, parents the figure to the
 * spawn point and stores its character (and mission). A setUpFor… call must follow it. That call
 * runs baseSetUp to scale the figure and pick its animator controller, and on some screens it also
 * adds a collider, a frozen rigidbody, a layer or a delayed mission sign. In builder setup, taps
 * on the figure invoke a callback. Collisions with model segments make it fall, and the timers in
 * Update stand it up again.
 */
using UnityEngine;
using System;
using System.Collections;

public class MinifigScript : MonoBehaviour {

	/// <summary>
	/// The figure is scaled by this factor, and addCollider divides by it so the box keeps a fixed
	/// size after scaling.
	/// </summary>
	float scaleFactor = 30f;

	public Mission mission;
	public GameObject missionIcon;

	private Action callbackAction;

	private bool clickable = true;

	AnimatorControllerScript animatorControllerScript;

	public int spawnPointIndex;

	private LegoCharacter legoCharacter;
	private float standUpTimer;
	private float standUpResetTimer;
	/// <summary>
	/// Counts contacts entered minus contacts exited. It is incremented for every collision,
	/// including ones OnCollisionEnter then ignores.
	/// </summary>
	private int onEnterCollisions;
	private bool hasFallen;

	private FallDirection fallDirection;

	enum FallDirection
	{
		Front, Back,
	}

	/// <summary>
	/// Needs an Animator on the prefab, and legoCharacter or mission must already be set. The
	/// controller is chosen by name in order: wampa, roger, bb8, then a location-specific
	/// controller when the mission isn't on the Wheel, else the default. For example, a name
	/// containing "bb8" gets the BB8 controller and a 1.8s idle time even on a Hoth mission.
	/// </summary>
	void baseSetUp()
	{
		transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

		animatorControllerScript = gameObject.AddComponent<AnimatorControllerScript>();

		Animator mAnimator = this.gameObject.GetComponent(typeof(Animator)) as Animator;


		if (mAnimator.gameObject.name.ToLower().IndexOf("wampa") > -1)
		{
			mAnimator.runtimeAnimatorController = Resources.Load("AnimatorControllers/AnimatorControllerWampa") as RuntimeAnimatorController;
		}
		else if (mAnimator.gameObject.name.ToLower().IndexOf("roger") > -1)
		{
			mAnimator.runtimeAnimatorController = Resources.Load("AnimatorControllers/AnimatorControllerRoger") as RuntimeAnimatorController;
		}
		else if (mAnimator.gameObject.name.ToLower().IndexOf("bb8") > -1)
		{
			animatorControllerScript.maximumIdleTime = 1.8f;
			mAnimator.runtimeAnimatorController = Resources.Load("AnimatorControllers/AnimatorControllerBB8") as RuntimeAnimatorController;
		}
		else if (mission != null && mission.location != Location.Wheel)
		{
			mAnimator.runtimeAnimatorController = Resources.Load("AnimatorControllers/AnimatorControllerMinifig" + GameState.locationPrefix[mission.location]) as RuntimeAnimatorController;
		}
		else
		{
			mAnimator.runtimeAnimatorController = Resources.Load("AnimatorControllers/AnimatorControllerMinifig") as RuntimeAnimatorController;
		}
	}

	public void setUpForBriefingAnimations()
	{
		baseSetUp();
	}

	public void setUpForCompletedAnimations()
	{
		baseSetUp();

		// The happy animation loops for every character except BB8.
		playHappyAnimation(legoCharacter.characterID != LegoCharacterID.BB8);
	}

	public void setUpForMissionsOverviewAnimations()
	{
		// A coroutine runs up to its first yield at once, so the hidden sign already exists when
		// setMinifigLayer runs and receives layer 21 too.
		StartCoroutine(addAvailableMissionIcon());

		baseSetUp();
		addCollider();

		setMinifigLayer();
	}

	public void setUpForMissionsLogAnimations()
	{
		baseSetUp();
	}

	public void setUpForBuilderAnimations(Action callbackAction)
	{
		this.callbackAction = callbackAction;

		baseSetUp();
		addCollider();
		addRigidBody();

		setMinifigLayer();
	}

	void setMinifigLayer()
	{
		foreach (Transform trans in GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = 21;
		}
	}


	public void playHappyAnimation(bool shouldLoop = false)
	{
		// The null check covers calls made before any setup, and Darth Vader never plays these
		// reactions.
		if (animatorControllerScript != null && legoCharacter.characterID != LegoCharacterID.DarthVader)
		{
			animatorControllerScript.playHappyAnimation(shouldLoop);
		}
	}

	public void playDisappointedAnimation(bool shouldLoop = false)
	{
		if (animatorControllerScript != null && legoCharacter.characterID != LegoCharacterID.DarthVader)
		{
			animatorControllerScript.playDisappointedAnimation(shouldLoop);
		}
	}
		
	public void playForceReactAnimation(bool shouldLoop = false)
	{
		if (animatorControllerScript != null && legoCharacter.characterID != LegoCharacterID.DarthVader && legoCharacter.characterID != LegoCharacterID.Wampa)
		{
			animatorControllerScript.playForceReactAnimation(shouldLoop);
		}

	}
		
	IEnumerator addAvailableMissionIcon()
	{
		// The sign's height above the figure depends on the character.
		float signY = 0.06f;
		if (legoCharacter.characterID == LegoCharacterID.Wampa)
		{
			signY = 0.0874f;
		}
		else if (legoCharacter.characterID == LegoCharacterID.BB8)
		{
			signY = 0.0434f;
		}

		GameObject prefab = (GameObject)Resources.Load("Prefabs/MissionSign");
		missionIcon = GameObject.Instantiate(prefab);
		missionIcon.SetActive(false);
		missionIcon.transform.SetParent(transform, false);
		missionIcon.transform.localPosition = new Vector3(0, signY, 0);

		// The delay staggers signs by spawn point: index 3 waits 1 + 0.2 × 3 = 1.6s.
		yield return new WaitForSeconds(1f + 0.2f * spawnPointIndex);

		missionIcon.SetActive(true);
	}

	private void addCollider()
	{
		
		BoxCollider collider = gameObject.AddComponent(typeof(BoxCollider)) as BoxCollider;
		// After the 30x scale, the box is 0.75 × 1.5 × 0.75 units, lifted 0.02 local units.
		collider.size = new Vector3(1f / scaleFactor * 0.75f, 1f / scaleFactor * 1.5f, 1f / scaleFactor * 0.75f);
		collider.center = new Vector3(0f, 0.02f, 0f);
	}

	private void addRigidBody()
	{
		Rigidbody body = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		body.freezeRotation = true;
		// With every axis frozen, the body never moves, but its presence lets the collision
		// callbacks below fire.
		body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
	}

	public static MinifigScript spawnMinifigForMissionAtSpawnPoint(Mission mission, GameObject spawnPoint)
	{
		MinifigScript mf = instantiateMinifig(mission.legoCharacter.characterMiniFigFileName, spawnPoint);
		mf.mission = mission;
		mf.legoCharacter = mission.legoCharacter;
		return mf;
	}

	public static MinifigScript spawnMinifigForCharacterAtSpawnPoint(LegoCharacter legoCharacter, GameObject spawnPoint)
	{
		MinifigScript mf = instantiateMinifig(legoCharacter.characterMiniFigFileName, spawnPoint);
		mf.legoCharacter = legoCharacter;
		return mf;
	}

	private static MinifigScript instantiateMinifig(string path, GameObject spawnPoint)
	{
		string miniFigPath = "Characters/Minifigs/";

		// The figure is placed at the spawn point's world pose. SetParent keeps that world pose by
		// default.
		GameObject inst = GameObject.Instantiate(Resources.Load(miniFigPath + path) as GameObject, spawnPoint.transform.position, spawnPoint.transform.rotation);

		MinifigScript returnObject = inst.AddComponent(typeof(MinifigScript)) as MinifigScript;

		inst.transform.SetParent(spawnPoint.transform);

		return returnObject;
	}

	void Update()
	{
		// callbackAction is set only by builder setup, so taps are handled only there. On a miss,
		// hit keeps its default value and hit.transform is null.
		if (callbackAction != null && InputHelper.didTap())
		{
			Ray ray = Camera.main.ScreenPointToRay(InputHelper.inputPosition());
			RaycastHit hit;

			Physics.Raycast(ray, out hit);

			if (hit.transform && hit.transform.gameObject == gameObject && clickable)
			{
				callbackAction();
			}
		}

		// Both timers count down every frame. standUp returns at once when the figure hasn't
		// fallen, so these calls do nothing while it stands.
		standUpTimer -= Time.deltaTime;

		// Handles a figure that lost all contacts before its 1.5s fall finished.
		if (standUpTimer < 0 && shouldStandUpAfterTime)
		{
			standUp();
		}

		standUpResetTimer -= Time.deltaTime;

		// Contacts refresh this to 3s, so the figure stands up after 3s with no collision
		// reported.
		if (standUpResetTimer < 0)
		{
			standUp();
		}
	}


	void OnCollisionEnter(Collision collision)
	{
		onEnterCollisions++;

		if (legoCharacter.characterID == LegoCharacterID.DarthVader)
		{
			return;
		}

		ModelSegmentGlow mSeg = collision.gameObject.GetComponent<ModelSegmentGlow>();
		if (mSeg == null)
		{
			return;
		}

		// Segments with Alpha below 0.5 don't knock the figure down.
		if (mSeg.Alpha < 0.5f)
		{
			return;
		}

		// Any qualifying hit cancels a pending delayed stand-up.
		standUpResetTimer = 3f;
		if (shouldStandUpAfterTime)
		{
			shouldStandUpAfterTime = false;
		}

		if (!hasFallen)
		{
			hasFallen = true;
			standUpTimer = 1.5f;

			// A contact normal with negative x plays the forward fall, otherwise the backward one,
			// and the direction is stored for standUp.
			if (collision.contacts[0].normal.x < 0)
			{
				animatorControllerScript.playFallForward();
				fallDirection = FallDirection.Front;
			}
			else
			{
				animatorControllerScript.playFallBack();
				fallDirection = FallDirection.Back;
			}
		}
	}

	bool shouldStandUpAfterTime = false;

	void OnCollisionExit(Collision col)
	{
		onEnterCollisions--;

		// For example, a hit at 0s sets the timer to 1.5s. If the last contact exits at 0.5s, the
		// flag is set and Update stands the figure up at 1.5s.
		if (hasFallen && onEnterCollisions == 0)
		{
			if (standUpTimer < 0)
			{
				standUp();
			}
			else
			{
				shouldStandUpAfterTime = true;
			}
		}
	}

	void OnCollisionStay(Collision col)
	{
		standUpResetTimer = 3f;
	}

	/// <summary>
	/// Clears both fall flags and plays the stand-up that matches the stored fall direction.
	/// </summary>
	void standUp()
	{
		if (!hasFallen)
		{
			return;
		}

		hasFallen = false;
		shouldStandUpAfterTime = false;

		if (fallDirection == FallDirection.Front)
		{
			animatorControllerScript.playFallForwardStandUp();
		}
		else
		{
			animatorControllerScript.playFallBackStandUp();
		}
	}

	public void setClickable(bool clickable)
	{
		this.clickable = clickable;
	}
}
