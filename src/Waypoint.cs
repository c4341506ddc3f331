/*
 * Node that lists reachable waypoints and destroys its own MeshRenderer on Awake.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {

	public WaypointTarget[] connectedWaypoints;

	void Awake() {
		Destroy (GetComponent<MeshRenderer> ());
	}
}
