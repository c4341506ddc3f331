/*
 * Builds the invisible UI cells that the snap scroll list moves through, one per planet prefab and
 * evenly spaced. Awake removes existing children, sizes this rect to the screen and instantiates
 * the cells side by side. PlanetMenu later measures the first cell to derive the planets' world
 * spacing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetScrollContent : MonoBehaviour {
    public float test;
    public GameObject planetContainerPrefab;
    public PlanetMenu planetMenu;
    public Planets planetsObject;

    public void Awake() {
        //Clear children
        foreach (Transform child in transform) {
            // Unity destroys these at the end of the frame, so they remain in the hierarchy during
            // the rest of Awake.
            Destroy(child.gameObject);
        }

        RectTransform rt = gameObject.GetComponent<RectTransform>();

        float screenW = Screen.width, screenH = Screen.height;
		float camSize = 3.2f * (screenW/screenH);
        // Works out to 200 / camSize = 62.5 * height / width. For 1920x1080, camSize ≈ 5.69 and
        // each cell is about 35.2 wide.
        float width = (screenW / camSize) * (200f / screenW);

        rt.sizeDelta = new Vector2(screenW, screenH);

        for (int i = 0; i < planetsObject.planetPrefabs.Length; i++) {
            GameObject prefab = Instantiate(planetContainerPrefab);
            RectTransform prefabRT = prefab.GetComponent<RectTransform>();

            prefabRT.SetParent(transform, false);
            prefabRT.localRotation = Quaternion.identity;
			
            prefabRT.sizeDelta = new Vector3(width, Screen.height); ;

            Image image = prefab.GetComponent<Image>();
            // Random tint with alpha 0, so the cells are never visible.
            image.color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 0.0f);

            prefabRT.localScale = new Vector3(1, 1, 1);
            Vector3 pos = prefab.transform.localPosition;
            // Cells sit side by side at i times width, shifted down by half their height.
            pos.x = i * width;
            pos.y = -prefabRT.sizeDelta.y / 2;
            prefab.transform.localPosition = pos;
        }
    }

    void Update() {
    }
}
