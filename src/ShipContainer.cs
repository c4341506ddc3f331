/*
 * Holds a spawned ship model and runs its mission-complete flight. spawnShip builds the model from
 * a specification, scales it, parents it, moves the whole hierarchy to layer 22 and, when a prefab
 * is set, adds engine fire and mesh colliders. performMissionCompleteFlight fetches the Animator
 * and starts "Fly". Update does nothing until then. Once the animator reaches the Completed state,
 * Update destroys the ship and notifies part2Controller.
 */
using UnityEngine;
using System.Collections;

public class ShipContainer: MonoBehaviour {

	public CompletedPart2Controller part2Controller;
	private ModelSegment modelSegment; 
	private Animator animator;
	private Transform ship;

	void Awake() {
		modelSegment = GetComponent<ModelSegment> (); 
	}

	public void spawnShip(ModelSpecification specification, float scale, bool setRotation = false) {
		
		ship = modelSegment.LoadSpecification (specification);
		ship.localScale = new Vector3 (scale, scale, scale);

		ship.parent = transform;
		if (setRotation) {
			transform.rotation = specification.rotation;
		}

		// Passing true includes inactive children and the container itself. This runs before
		// addEngineFire, so fire instances keep their own layers.
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = 22;

		if (engineFirePrefab != null) {
			addEngineFire ();
		}
	}

	public void startHovering() {
		
		// Moves 0.3 units up in world space over 2 seconds, then back, looping with ease-in-out.
		Hashtable args = iTween.Hash("y", 0.3f, "time",2, "space","world", "looptype", iTween.LoopType.pingPong, "easeType", iTween.EaseType.easeInOutQuad);
		iTween.MoveBy(gameObject, args);
	}

	public void performMissionCompleteFlight() {
		transform.rotation = Quaternion.Euler (0f, 0f, 0f);
		animator = gameObject.GetComponent(typeof(Animator)) as Animator;
		animator.SetTrigger ("Fly");
		animator.Play ("Fly");
	}

	public void playFlyBySound() {
		SoundManager.instance.playSound (SoundEvent.MISSIONBAY_COMPLETE_FLYBY);
	}

	/**
	*
	* Engine fire code
	*
	**/

	public GameObject engineFirePrefab;

	private void addEngineFire() {
		// Every descendant named exactly "Nozzle" gets one fire instance, offset slightly on local
		// x. Layer 8 is set only on the instance's root object.
		foreach (Transform nozzle in GetComponentsInChildren<Transform>()) {
			if (nozzle.name.Equals ("Nozzle")) {
				GameObject child = Instantiate(engineFirePrefab);
				child.transform.SetParent(nozzle);
				child.transform.localPosition = new Vector3 (-0.004f, 0.0f, 0.0f);
				child.gameObject.layer = 8;
			}
		}

		// add mesh colliders
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		// This runs after the fire is attached, so MeshRenderers inside fire instances also get
		// colliders. Inactive children are skipped.
		foreach( var r in renderers)
		{
			var collider = r.gameObject.AddComponent<MeshCollider>();
			// The collider shares the filter's mesh, so no copy outlives the ship. A renderer
			// without a MeshFilter throws here.
			collider.sharedMesh = r.gameObject.GetComponent<MeshFilter>().sharedMesh;
		}

	}
	/**
	 *
	 * Engine fire code end
	 *
	 **/

	void Update() {
		if (animator != null) {
			// Unity reports a destroyed object as null. After DestroyImmediate, ship != null
			// fails, so flightCompleted is called only once.
			if (animator.GetCurrentAnimatorStateInfo (0).fullPathHash == Animator.StringToHash ("Base Layer.Completed") && ship != null && part2Controller != null) {
				DestroyImmediate (ship.gameObject);
				part2Controller.flightCompleted ();
			}
		}
	}
}
