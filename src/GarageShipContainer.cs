/*
 * Rebuilds one invisible, clickable slot per user ship in a strip 2560 units wide per ship.
 * Clicking a slot calls GarageHUD.SelectClicked, which selects the ship at the current scroll
 * index, not by slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GarageShipContainer : MonoBehaviour 
{
	public GameObject shipContainerPrefab;
	public GarageHUD mainHud;

	public void Reload () {
		foreach (Transform child in transform) {
			// Destroy is deferred to the end of the frame, so old children still exist during the
			// rest of this call.
			Destroy (child.gameObject);
		}

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

        int count =  GameStateManager.instance.specificationsManager.userModelSpecifications.Count;
        float width = 2560;
        rectTransform.sizeDelta = new Vector2(width * count + 1, rectTransform.sizeDelta.y);

		for (int i = 0; i < count; i++) {
			GameObject shipContainer = GameObject.Instantiate (shipContainerPrefab);
			RectTransform shipRect = shipContainer.GetComponent<RectTransform> ();
			shipRect.SetParent (transform);
			shipRect.sizeDelta = new Vector3 (600, 1440); 
			Image image = shipContainer.GetComponent<Image> ();
			// Alpha 0 keeps the slot invisible while the Image still receives clicks.
			image.color = new Color (UnityEngine.Random.Range (0f, 1f), UnityEngine.Random.Range (0f, 1f), UnityEngine.Random.Range (0f, 1f), 0);

			Button button = shipContainer.GetComponent<Button> ();
			button.onClick.AddListener (() => {
				mainHud.SelectClicked ();
			});

			Vector3 position = shipContainer.transform.localPosition;
            // Centres the slot in its band and hangs it below the top. For example, slot 2 lands
            // at x 6400 and y -720.
            position.x = i * width + width/2;
			position.y = -shipRect.sizeDelta.y/2;
			shipContainer.transform.localPosition = position;
				
		}
	}

}
