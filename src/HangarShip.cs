/*
 * Loads the current ship specification into a model segment, gives its meshes box colliders and
 * recenters it. Each late update it spins the ship while rotation is on, and keeps the screen icon
 * at the ship's viewport position while the icon is shown.
 */
using MoreLinq;
using UnityEngine;

public class HangarShip : MonoBehaviour
{
	private bool iconHidden = true;
	public ModelSegment segment;
	public GameObject shipIcon;
	public GameObject shipIconNumber;
	private bool rotating = false;
	private RectTransform iconRT;

	// Use this for initialization
	void Start()
	{
		iconRT = shipIcon.GetComponent<RectTransform>();

		ModelSpecification spec = GameStateManager.instance.specificationsManager.currentShip;
		if (spec != null)
		{
			segment.LoadSpecification(spec);
			// The colliders let the ship's meshes be hit by clicks and raycasts.
			segment.GetComponentsInChildren<MeshRenderer>().ForEach(x => x.gameObject.AddComponent<BoxCollider>());
			ModelRecenter.ReCenter(segment.transform.GetChild(0), ModelRecenter.CenterMode.Minimum);
		}

		rotating = false;
	}

	void LateUpdate()
	{
		if (rotating)
		{
			// Turns -20 degrees per second around local z, independent of frame rate.
			transform.Rotate(0, 0, -20 * Time.deltaTime);
		}

		if (iconHidden == false)
		{
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(transform.position);
			// Viewport coordinates run from 0 to 1, matching anchor space, so setting both anchors
			// keeps the icon over the ship on screen.
			iconRT.anchorMin = iconRT.anchorMax = viewportPos;
		}
	}

	public void hideIcon()
	{
		shipIcon.SetActive(false);
		iconHidden = true;
	}

	public void showIcon(bool animated = false)
	{
		ModelSpecification spec = GameStateManager.instance.specificationsManager.currentShip;
		// Without a current ship the icon stays hidden.
		if (spec == null) return;

		iconHidden = false;

		shipIcon.SetActive(true);
	}

	public void startRotation()
	{
		rotating = true;
	}

	public void endRotation()
	{
		rotating = false;
		iTween.RotateTo(gameObject,
			iTween.Hash("x", 274f,
				"y", 198f,
				"z", 256f,
				"islocal", true,
				"time", 0.3f,
				"easetype", iTween.EaseType.easeOutQuad));
	}
}
