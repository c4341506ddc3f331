/*
 * Makes this camera follow the main camera: field of view copied once in Awake, position and
 * rotation copied every LateUpdate.
 */
using UnityEngine;

public class TrackMainCamera : MonoBehaviour {

	Camera camera;
	Camera mainCamera;
	
	void Awake() {
		camera = GetComponent<Camera>();
		mainCamera = Camera.main;
		camera.fieldOfView = mainCamera.fieldOfView;
	}

	void LateUpdate() {
		camera.transform.position = mainCamera.transform.position;
		camera.transform.rotation = mainCamera.transform.rotation;
	}
}
