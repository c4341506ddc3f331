/*
 * Keeps a registry of the sound sources under this object, keyed by sound event, and forwards
 * play, stop and fade requests to them. An event with no entry logs a warning and is ignored. Each
 * Awake sets the static instance, which is how other code reaches the manager. On Start, ambient
 * sources are faded in and the manager sets up its own exit for the next scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using MoreLinq;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public bool debug = false;
	private Dictionary<SoundEvent, SoundEventSource> soundListDict = new Dictionary<SoundEvent, SoundEventSource>();
	private List<SoundEventSource> ambients = new List<SoundEventSource>();

	void Awake()
	{
		instance = this;
		// Only direct children are scanned. The first source for an event wins; a later duplicate
		// is logged and skipped, though if it is ambient it has already been added to the ambient
		// list.
		foreach (Transform child in transform)
		{
			var src = child.GetComponent<SoundEventSource>();
			if (src != null)
			{
				if (src.isAmbient)
				{
					ambients.Add(src);
				}
				if (src.hasSoundEvent)
				{
					if (soundListDict.ContainsKey(src.soundEvent))
					{
						Debug.LogWarning("trying to set duplicate key  (" + src.soundEvent + ") on transform " + child.name);
						continue;
					}
					soundListDict.Add(src.soundEvent, child.GetComponent<SoundEventSource>());
				}
			}
		}
	}


	void Start()
	{
		fadeInAmbients();
		SetupSceneTransition();
	}

	void SetupSceneTransition()
	{
		// After two seconds the manager survives scene loads. The first later load of a level not
		// named Empty renames it and fades out every registered and ambient sound. 2.5 seconds
		// later that event reaches FirstOrDefault, the sequence completes, and Finally destroys
		// the manager. If a second such load comes during the delay, TakeUntil (which skips the
		// first load) ends the wait early, and the manager is destroyed then.
		Observable.Return(Unit.Default).Delay(System.TimeSpan.FromSeconds(2))
			.Do(x=>GameObject.DontDestroyOnLoad(gameObject))
			.SelectMany(x=>
				this.OnLevelWasLoadedAsObservable()
					.Where(y=>Application.loadedLevelName != "Empty")
					.Do(y=>
						{
							gameObject.name = "SoundManager (Transition from old scene)";
							soundListDict.Keys
								.ForEach(z=>fadeOut(z));
							fadeOutAmbients();
						})
					.Delay(System.TimeSpan.FromSeconds(2.5))
					.TakeUntil(
						this.OnLevelWasLoadedAsObservable()
							.Where(y=>Application.loadedLevelName != "Empty")
							.Skip(1)))
			.FirstOrDefault()
			.Finally(()=>GameObject.Destroy(this.gameObject))
		.Subscribe()
		.AddTo(this.gameObject);
	}

	public void playSound(SoundEvent soundEvent)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null) {
			audio.Play();
		}
	}

	public AudioSource playRandomSound(SoundEvent soundEvent)
	{
		var audio = getRandomAudioSource(soundEvent);
		if (audio != null)
		{
			// Calls the picked child's source directly rather than the wrapper's Play, so a fade
			// in progress is not cancelled and the volume is not reset.
			audio.Play();
			return audio;
		}
		return null;
	}

	internal void playSoundDelayed(SoundEvent soundEvent, float delay)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null)
		{
			audio.PlayDelayed(delay);
		}
	}

	internal AudioSource playRandomSoundDelayed(SoundEvent soundEvent, float delay)
	{
		var audio = getRandomAudioSource(soundEvent);
		if (audio != null)
		{
			audio.PlayDelayed(delay);
			return audio;
		}
		return null;
	}

	public void stopSound(SoundEvent soundEvent)
	{
		var audio = getAudioSource(soundEvent);
		if (audio != null)
		{
			audio.Stop();
		}
	}

	public bool isPlaying(SoundEvent soundEvent)
	{
		var audio = getAudioSource(soundEvent);
		return audio != null ? audio.isPlaying : false;

	}

	private SoundEventSource getAudioEventSource(SoundEvent soundEvent)
	{
		if (debug)
		{
			Debug.Log("SoundManager.getAudioEventSource: " + soundEvent);
		}

		SoundEventSource eventSource;
		// TryGetValue leaves eventSource null for a missing key, and the check below turns that
		// into a warning and a null result.
		soundListDict.TryGetValue(soundEvent, out eventSource);
		if (eventSource != null)
		{
			return eventSource;
		}
		Debug.LogWarning("SoundEventSource for key " + soundEvent + " not found");
		return null;
	}

	public AudioSource getAudioSource(SoundEvent soundEvent)
	{
		if (debug)
		{
			Debug.Log("SoundManager.getAudioSource: " + soundEvent);
		}
		var eventSource = getAudioEventSource(soundEvent);
		if (eventSource != null)
		{
			// After a random pick, this is the last child chosen, not the object's own source.
			return eventSource.audioSource;
		}

		return null;
	}

	public AudioSource getRandomAudioSource(SoundEvent soundEvent)
	{
		var eventSource = getAudioEventSource(soundEvent);
		if (eventSource != null)
		{
			return eventSource.getRandomSound();
		}
		return null;
	}

	public void fadeIn(SoundEvent soundEvent)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null)
		{
			audio.fadeIn();
		}
	}

	public void fadeIn(SoundEvent soundEvent, float time)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null) {
			audio.fadeIn(time);
		}
	}

	public void fadeInVolume(SoundEvent soundEvent)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null)
		{
			audio.fadeInVolume();
		}
	}

	
	public void fadeOut(SoundEvent soundEvent)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null)
		{
			audio.fadeOut();
		}
	}

	public void fadeOut(SoundEvent soundEvent, float time)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null)
		{
			audio.fadeOut(time);
		}
	}

	public void stopFading(SoundEvent soundEvent)
	{
		var audio = getAudioEventSource(soundEvent);
		if (audio != null) {
			audio.stopFading();
		}
	}

	public void fadeInAmbients()
	{
		foreach (var sound in ambients)
		{
			// Only sources set to play on awake are faded in, and each restarts from zero volume. A
			// source without an audio component of its own, one of random child sounds, is skipped.
			if (sound.audioSource != null && sound.audioSource.playOnAwake)
			{
				sound.fadeIn();
			}
		}
	}

	public void fadeOutAmbients()
	{
		foreach (var sound in ambients)
		{
			sound.fadeOut();
		}
	}
}
