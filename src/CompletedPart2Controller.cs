/*
 * Builds the second completion screen. setUpForMission spawns the finished ship, hides the canvas
 * and continue button, creates one badge per reward and hands the mission to MissionsManager.
 * performFlightAnimation starts the ship's flight with music, and flightCompleted then shows the
 * canvas, starts each badge's animation, plays the reward sounds and reveals the continue button
 * after a delay that grows with totalRewards. rewardBadges and totalRewards carry state from setup
 * into flightCompleted, so setup must run first.
 */
using System.Collections;using System.Collections.Generic; using System.Linq; using UnityEngine; using UnityEngine.UI; using System;

public class CompletedPart2Controller : MonoBehaviour {

	public ShipContainer shipContainer;
	public MissionsRewardBadge rewardBadgeOriginal;
	public Button continueButton;
	public Canvas part2Canvas;
	public Transform badgeContainer;
	public Animator generalAnimation;

	private int totalRewards;

	private List<MissionsRewardBadge> rewardBadges = new List<MissionsRewardBadge>();
    
	public void setUpForMission(Mission mission) {
		shipContainer.spawnShip (mission.completedSpecification, 12, false);
		continueButton.gameObject.SetActive (false);
		part2Canvas.gameObject.SetActive (false);

		// First completion: one badge for force points when positive, one for each non-null part
		// that is not an R_Wing, plus a replica badge; a repeat gets a single rewardForceRepeat
		// points badge and leaves totalRewards at its prior value.
		if (!mission.givenReward) {
			totalRewards = totalRewardsForMission (mission);

			if (mission.rewardForce > 0) {
				createPointsRewardBadge (mission.rewardForce);
			}
			if (mission.rewardPart1 != null && mission.rewardPart1.partType!= ModelSegmentType.R_Wing) {
				createPartRewardBadge (mission.rewardPart1);
			}
			if (mission.rewardPart2 != null && mission.rewardPart2.partType != ModelSegmentType.R_Wing) {
				createPartRewardBadge (mission.rewardPart2);
			}
			if (mission.rewardPart3 != null && mission.rewardPart3.partType != ModelSegmentType.R_Wing) {
				createPartRewardBadge (mission.rewardPart3);
			}
			if (mission.rewardPart4 != null && mission.rewardPart4.partType != ModelSegmentType.R_Wing) {
				createPartRewardBadge (mission.rewardPart4);
			}
			if (mission.missionType == Mission.MissionTypes.Replica){
				createReplicaRewardBadge (mission);
			}
		} else {
			MissionsRewardBadge badge = createRewardBadge ();
			badge.setUpForPointsReward (mission.rewardForceRepeat);
		}

		// Comes after the givenReward branch, so the badges above reflect the mission as it was on
		// entry.
		MissionsManager.Instance.giveRewardForMission (mission);
	}

	public void performFlightAnimation() {
        SoundManager.instance.playSound(SoundEvent.MISSIONBAY_COMPLETE_MUSIC);
		shipContainer.performMissionCompleteFlight ();
	}

	public void flightCompleted() {
		part2Canvas.gameObject.SetActive (true);
		generalAnimation.SetTrigger ("PlayAnimation");

		int i = 0;
		// Each badge gets its position in creation order: points first, then parts 1 to 4, then
		// replica.
		foreach (MissionsRewardBadge badge in rewardBadges) {
			StartCoroutine (badge.animateBadge (i));
			i++;
		}
        
        SoundManager.instance.playSoundDelayed(SoundEvent.MISSION_ACCOMPLISHED_REWARD_SIGN, 1.0f);
        SoundManager.instance.playSound(SoundEvent.MISSIONSBAY_MISSION_COMPLETE);
        
        StartCoroutine(animateButton (continueButton));
	}

	private void createPartRewardBadge(Part part) {
		MissionsRewardBadge badge = createRewardBadge ();
		badge.setUpForPartReward(part);
	}

	private void createPointsRewardBadge(int points) {
		MissionsRewardBadge badge = createRewardBadge ();
		badge.setUpForPointsReward(points);
	}

	private void createReplicaRewardBadge(Mission mission) {
		MissionsRewardBadge badge = createRewardBadge ();
		badge.setUpForReplicaReward (mission);
	}

	/// <summary>
	/// SetParent keeps world position by default and can change local scale, so the scale is reset
	/// to one; the badge is tracked for flightCompleted.
	/// </summary>
	private MissionsRewardBadge createRewardBadge() {
		MissionsRewardBadge badge = GameObject.Instantiate (rewardBadgeOriginal);
		badge.transform.SetParent (badgeContainer);
		badge.GetComponent<RectTransform> ().localScale = Vector3.one;
		rewardBadges.Add (badge);
		return badge;
	}

	/// <summary>
	/// Uses the same conditions as the badge creation above, so on a first completion it matches
	/// the badge count; e.g. positive force, parts 1 and 2 set with part 2 an R_Wing, and a Replica
	/// mission give 1 + 1 + 1 = 3.
	/// </summary>
	private int totalRewardsForMission(Mission mission) {
		int rewardCount = 0;

		rewardCount +=(mission.rewardPart1 != null && mission.rewardPart1.partType!= ModelSegmentType.R_Wing) ? 1 : 0;
		rewardCount +=(mission.rewardPart2 != null && mission.rewardPart2.partType != ModelSegmentType.R_Wing) ? 1 : 0;
		rewardCount +=(mission.rewardPart3 != null && mission.rewardPart3.partType != ModelSegmentType.R_Wing) ? 1 : 0;
		rewardCount +=(mission.rewardPart4 != null && mission.rewardPart4.partType != ModelSegmentType.R_Wing) ? 1 : 0;
		rewardCount += (mission.rewardForce > 0) ? 1 : 0;
		rewardCount += (mission.missionType == Mission.MissionTypes.Replica) ? 1 : 0;

		return rewardCount;
	}

	public IEnumerator animateButton(Button button, float delay = 0) {
		// With 3 rewards and no extra delay the wait is 1.5 + 3 * 1.2 = 5.1 seconds.
		yield return new WaitForSeconds (1.5f + (totalRewards*1.2f) + delay);
		button.gameObject.SetActive (true);
	}
}
