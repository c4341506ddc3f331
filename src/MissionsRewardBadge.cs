/*
 * Shows one mission reward badge in one of three styles: force points on blue sprites, a part
 * blueprint on silver, or a replica ship on gold. Each setUp method sets visibility, sprites and
 * the title, then leaves the container hidden. animateBadge later reveals the container, fires the
 * animator trigger and plays the reward sound. A setUp call is therefore expected before
 * animateBadge is started as a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MissionsRewardBadge: MonoBehaviour {

	public GameObject container;
	public Text forceText;
	public Text partTitle;
	public Text forceTitle;
	public Image partImage;
	public Image badgeImage;
	public Image topImage;
	public Sprite badgeSpriteGold;
	public Sprite badgeSpriteBlue;
	public Sprite badgeSpriteSilver;
	public Sprite topSpriteGold;
	public Sprite topSpriteBlue;
	public Sprite topSpriteSilver;
	public Animator animator;
	private int index = 0;


	public void setUpForPointsReward(int forcePoints) {
		forceText.text = forcePoints.ToString();
		forceText.gameObject.SetActive (true);
		forceTitle.gameObject.SetActive (true);
		partImage.gameObject.SetActive (false);
		badgeImage.sprite = badgeSpriteBlue;
		topImage.sprite = topSpriteBlue;
		// For points rewards, partTitle carries the force points caption, while forceText holds
		// the number.
		partTitle.text = LocalizationManager.Instance.Translate ("OTHER/FORCEPOINTS").ToUpper ();

		container.SetActive (false);
	}

	public void setUpForPartReward(Part rewardPart) {
		forceText.gameObject.SetActive (false);
		forceTitle.gameObject.SetActive (false);
		partImage.gameObject.SetActive (true);
		partImage.sprite = rewardPart.bluePrintForPart();
		badgeImage.sprite = badgeSpriteSilver;
		topImage.sprite = topSpriteSilver;

		// These are separate ifs with no fallback. A part type that matches none of them leaves
		// partTitle with its earlier text, and the left and right wings share one caption.
		if (rewardPart.partType == ModelSegmentType.hyperdrive) {
			partTitle.text = LocalizationManager.Instance.Translate ("MISSIONBAY/COREUNLOCKED").ToUpper ();
		}
		if (rewardPart.partType == ModelSegmentType.Engine) {
			partTitle.text = LocalizationManager.Instance.Translate ("MISSIONBAY/NEWENGINE").ToUpper ();
		}
		if (rewardPart.partType == ModelSegmentType.Gun) {
			partTitle.text = LocalizationManager.Instance.Translate ("MISSIONBAY/NEWBLASTER").ToUpper ();
		}
		if (rewardPart.partType == ModelSegmentType.Flap) {
			partTitle.text = LocalizationManager.Instance.Translate ("MISSIONBAY/NEWFLAP").ToUpper ();
		}
		if (rewardPart.partType == ModelSegmentType.Front) {
			partTitle.text = "NEW FRONT";
		}
		if (rewardPart.partType == ModelSegmentType.L_Wing || rewardPart.partType == ModelSegmentType.R_Wing) {
			partTitle.text = LocalizationManager.Instance.Translate ("MISSIONBAY/NEWWING").ToUpper ();
		}
		container.SetActive (false);
	}

	public void setUpForReplicaReward(Mission mission) {
		forceText.gameObject.SetActive (false);
		forceTitle.gameObject.SetActive (false);
		partImage.gameObject.SetActive (true);
		badgeImage.sprite = badgeSpriteGold;
		topImage.sprite = topSpriteGold;
		partImage.sprite = MissionsManager.Instance.spriteForReplicaMission (mission);
		partTitle.text = LocalizationManager.Instance.Translate ("MISSIONBAY/NEWSHIP").ToUpper ();

		container.SetActive (false);

		// Comes after the sprite is assigned, so the image takes that sprite's pixel size.
		partImage.SetNativeSize ();

	}

	/// <summary>
	/// This does nothing unless it is run with StartCoroutine. A delay of 2 reveals the badge after
	/// 1.5 + 2.4 = 3.9 seconds, which lets callers stagger several badges.
	/// </summary>
	public IEnumerator animateBadge(float delay) {


		yield return new WaitForSeconds (1.5f + delay * 1.2f);

		container.SetActive (true);
		animator.SetTrigger ("PlayAnimation");

		SoundManager.instance.playSound (SoundEvent.MISSIONSBAY_MISSION_REWARD);
	}
		
}
