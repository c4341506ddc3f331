/*
 * Wraps the audio source on the same object with play, stop and volume fades. The volume found in
 * Awake is kept as the full volume that plays and fade-ins return to. Update steps any active fade
 * each frame.
 */
using UnityEngine;

public class SoundEventSource : MonoBehaviour
{
	private float volume;
	public SoundEvent soundEvent;
	public bool hasSoundEvent = true;

	[System.NonSerialized]
	public AudioSource audioSource;

	private float targetVolume;
	private bool isFading;
	private float fadeTime = 1f;

	public bool isAmbient = false;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		if (audioSource != null)
		{
			volume = audioSource.volume;
		}
	}

	void Start()
	{
	}

	void Update()
	{
		if (isFading)
		{
			if (audioSource == null)
			{
				return;
			}
			// Moves at 1/fadeTime volume units per second rather than over a fixed span. With
			// fadeTime 2, a fade from 1 to 0 takes two seconds, and a fade from 0.5 to 0 takes one
			// second.
			audioSource.volume = Mathf.MoveTowards(audioSource.volume, targetVolume, Time.deltaTime / fadeTime);
			if (Mathf.Approximately(audioSource.volume, targetVolume))
			{
				isFading = false;
				if (targetVolume == 0)
				{
					audioSource.Stop();
				}
			}
		}
	}

	public void fadeIn(float fadeTime)
	{
		if (audioSource != null)
		{
			audioSource.Play();
			audioSource.volume = 0;
			targetVolume = volume;
			isFading = true;
			this.fadeTime = fadeTime;
		}
	}

	public void fadeOut(float fadeTime)
	{
		if (audioSource != null)
		{
			targetVolume = 0;
			isFading = true;
			this.fadeTime = fadeTime;
		}
	}

	public void fadeIn()
	{
		fadeIn(1);
	}

	public void fadeInVolume()
	{
		targetVolume = volume;
		isFading = true;
	}

	public void fadeOut()
	{
		fadeOut(1);
	}

	public AudioSource getRandomSound()
	{
		int randomIndex = Random.Range(0, transform.childCount);
		// Replaces the wrapped source with a random child's source, so later plays, stops and
		// fades act on that child.
		audioSource = transform.GetChild(randomIndex).GetComponent<AudioSource>();
		return audioSource;
	}

	public void Play()
	{
		isFading = false;
		if (audioSource != null)
		{
			audioSource.volume = volume;
			audioSource.Play();
		}
	}

	public void PlayDelayed(float delay)
	{
		isFading = false;
		audioSource.volume = volume;
		audioSource.PlayDelayed(delay);
	}

	public void stop() {
		isFading = false;
		audioSource.Stop();
	}

	public void stopFading()
	{
		isFading = false;
	}
}
