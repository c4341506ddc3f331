using UnityEngine;

/// <summary>
/// Background mover.
/// </summary>
public class BackgroundMover : MonoBehaviour 
{
	
	Vector3 skyWidth;
	Vector3 initialPosition;
	GameObject skyClone;

	// Use this for initialization
	void Start () 
	{
		// The renderer's world-space width is both the clone's offset and the distance after which
		// the layer jumps back.
		skyWidth = gameObject.GetComponent<Renderer> ().bounds.size;
		initialPosition = gameObject.transform.position;

		Vector3 clonePostion = new Vector3 (gameObject.transform.position.x - skyWidth.x, gameObject.transform.position.y, gameObject.transform.position.z);

		// If the parent of the instantiated object is the `Background`, create a clone placed behind it
		if(gameObject.transform.parent.name == "Background") 
		{
			// The clone sits one width to the left, so it covers the gap as the layer slides
			// right; as a child it moves with the original.
			skyClone = Instantiate (gameObject, clonePostion, transform.rotation);
			skyClone.transform.parent = gameObject.transform;
			// The clone's z scale is multiplied by the parent's x lossy scale, not its z.
			skyClone.transform.localScale = new Vector3 (skyClone.transform.localScale.x * gameObject.transform.parent.transform.lossyScale.x,
			                                               skyClone.transform.localScale.y * gameObject.transform.parent.transform.lossyScale.y,
			                                               skyClone.transform.localScale.z * gameObject.transform.parent.transform.lossyScale.x);
		}
	}
	
	void FixedUpdate () 
	{
		// If the object was moved to the right have a certain distance -> return to its initial position
		if (gameObject.transform.position.x >= initialPosition.x + skyWidth.x) 
		{
			gameObject.transform.position = initialPosition;
		}
		else if (gameObject.transform.parent.name == "Background") 
		{
			var backgroundLayer = gameObject.transform.parent;

			// Move the backgroundlayer relative to its layer
			gameObject.transform.position = new Vector3(gameObject.transform.position.x + (0.0021f * backgroundLayer.lossyScale.x) , gameObject.transform.position.y, gameObject.transform.position.z);
			// -1 in local units is one full width of the original, since the clone's local
			// position is measured in the parent's scaled space.
			skyClone.transform.localPosition = new Vector3 (-1.0f, 0, 0);
		}
	}
}
