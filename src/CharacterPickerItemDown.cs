/*
 * Takes pointer events on the item's touch area and passes down, up and click to its
 * CharacterPickerItem; each click also plays the ButtonSound click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterPickerItemDown : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerClickHandler {
	
	public CharacterPickerItem characterPickerItem;
	
	
	public void OnPointerDown(PointerEventData eventData) 
	{
		characterPickerItem.itemSelectedDown();
	}
	
	public void OnPointerUp(PointerEventData data) 
	{
		characterPickerItem.itemSelectedUp();
	}
	
	public void OnPointerClick(PointerEventData data) {
		characterPickerItem.itemSelected();
		GetComponent<ButtonSound>().click();
	}
	
}
