using UnityEngine;

public class SoundCollision : MonoBehaviour
{
	public SoundEvent soundEvent;
	public bool hasMultipleSounds;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnCollisionEnter(Collision collision)
	{
		// Impacts at 0.5 units per second or slower are ignored; this needs SoundManager.instance
		// to be set.
		if(collision.relativeVelocity.magnitude > 0.5f) //only play when it makes a big enough impact
		{
			if(hasMultipleSounds)
				SoundManager.instance.playRandomSound(soundEvent);
			else
				SoundManager.instance.playSound(soundEvent);
		}
	}

}
