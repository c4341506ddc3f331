/*
 * Links to a waypoint through alternative splines; getRandomPath picks one at random and needs a
 * non-empty path.
 */
using UnityEngine;

[System.Serializable]
public class WaypointTarget {
	public BezierSpline[] path;
	public Waypoint waypoint;

	public BezierSpline getRandomPath() {
		return path[Random.Range(0, path.Length)];
	}

	public int pathCount {
		get { return path.Length; }
	}
}
