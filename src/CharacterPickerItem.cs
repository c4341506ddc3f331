/*
 * Shows one character slot: a frame and a portrait that show whether the character is unlocked.
 * The slot animates in from transparent and enlarged, and it dims when the missions-log location
 * filter leaves the character no missions. Pointer handlers forward presses here, and only
 * unlocked characters react to them or report a selection to the owning CharacterPicker.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterPickerItem : MonoBehaviour {

	public Image itemFrame;
	public Image itemPortrait;

	public Sprite emptyFrameSprite;
	public Sprite normalFrameSprite;
	public Sprite selectedFrameSprite;

	public CharacterPicker	characterPicker;
	public GameObject pickerButton;
	
	private LegoCharacter legoCharacter;

	/// <summary>
	/// Sets both images to alpha 0 and the portrait to scale 1.2, so startInAnimation must follow
	/// to make the item visible. A locked character (unlockedAt null) gets the empty frame and a
	/// disabled portrait.
	/// </summary>
	public void displayForLegoCharacter(LegoCharacter legoCharacter) {
		this.legoCharacter = legoCharacter;
		gameObject.SetActive(true);

		if (legoCharacter.unlockedAt != null) {
			itemFrame.sprite = normalFrameSprite;
			itemPortrait.sprite = legoCharacter.GetSprite(itemPortrait);
		}
		else {
			itemFrame.sprite = emptyFrameSprite;
			itemPortrait.enabled = false;
		}

		Color currentFrameColor= itemFrame.color;
		currentFrameColor.a = 0;
		itemFrame.color = currentFrameColor;

		Color currentPortraitColor = itemPortrait.color;
		currentPortraitColor.a = 0;
		itemPortrait.color = currentPortraitColor;
		itemPortrait.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
	}

	/// <summary>
	/// Alpha that startInAnimation fades both images to. It is 1 by default and 0.25 once
	/// filterLegoCharacter finds no missions for the chosen location.
	/// </summary>
	float itemTargetAlpha = 1;

	public void filterLegoCharacter(int index) {
		Location filterByLocation = characterPicker.missionsLog.filter;
		if (MissionsManager.Instance.missionsForCharacter(legoCharacter, filterByLocation).Count > 0) { 
			var color = itemPortrait.color;
			itemTargetAlpha = 1f;
			color.a = itemTargetAlpha;
			itemPortrait.color = color;  
			pickerButton.SetActive(true);
		}
		else
		{
			var color = itemPortrait.color;
			itemTargetAlpha = 0.25f;
			color.a = itemTargetAlpha;
			itemPortrait.color = color;  
			pickerButton.SetActive(false);
			
		}
	}

	public void startInAnimation(float delay) {
		
		// Cancelling first stops a new animation from running alongside one still in progress when
		// the filter changes.
		LeanTween.cancel(itemPortrait.gameObject);
		LeanTween.cancel(itemFrame.gameObject);		

		LeanTween.scale(itemPortrait.rectTransform, new Vector3(1f, 1f, 1), 0.8f).setDelay(delay).setEase(LeanTweenType.easeOutElastic);
		LeanTween.alpha(itemPortrait.rectTransform, itemTargetAlpha, 0.8f).setDelay(delay).setEase(LeanTweenType.easeOutCirc);
		LeanTween.alpha(itemFrame.rectTransform, itemTargetAlpha, 0.8f).setDelay(delay).setEase(LeanTweenType.easeOutCirc);	

	
	}





	public void itemSelectedDown() {
		if (legoCharacter.unlockedAt != null) {
			itemFrame.sprite = selectedFrameSprite;
		}
	}
	
	public void itemSelectedUp() {
		if (legoCharacter.unlockedAt != null) {
			itemFrame.sprite = normalFrameSprite;
		}
	}
	
	public void itemSelected() {
		if (legoCharacter.unlockedAt != null) {
			characterPicker.legoCharacterSelected(legoCharacter);
		}
	}
	
}
