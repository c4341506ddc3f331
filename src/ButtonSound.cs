/*
 * Plays a short click sound for a UI control through one audio source shared by every instance.
 * The first instance to start loads a clip for each sound type into a shared table. Each instance
 * then plays its own type when its Button is clicked or when click() is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
	public ButtonSoundType buttonSoundType;
	static AudioSource audioSource;
	static GameObject audioClipHolder;

	static Dictionary<ButtonSoundType, AudioClip> soundClips;
	static private Dictionary<ButtonSoundType, string> resources;
	/// <summary>
	/// Runs once before any instance is used, so the path table exists before the first Start reads
	/// it.
	/// </summary>
	static ButtonSound()
	{
		soundClips = new Dictionary<ButtonSoundType, AudioClip>();
	
		resources = new Dictionary<ButtonSoundType, string>()
		{
			{ButtonSoundType.GENERIC_OK, "Sounds/GENERAL_OTHER/sw_general_click_ok"},
			{ButtonSoundType.GENERIC_OK2, "Sounds/GENERAL_OTHER/sw_general_click_ok_alt"},
			{ButtonSoundType.DENY, "Sounds/GENERAL_OTHER/sw_general_click_deny"},
			{ButtonSoundType.GENERIC_CLICK, "Sounds/GENERAL_OTHER/sw_general_lego_click_for_buttons"},
		};
	}

	void Start()
	{
		// Later instances find the table already filled and reuse the loaded clips.
		if (soundClips.Count == 0)
		{
			foreach (ButtonSoundType sound in System.Enum.GetValues(typeof(ButtonSoundType)))
			{
				var clip = Resources.Load(resources[sound]) as AudioClip;
				soundClips.Add(sound, clip);
				
			}
		}

		if (audioSource == null)
		{
			audioClipHolder = new GameObject();
			audioClipHolder.name = "generic button sound";
			audioSource = audioClipHolder.AddComponent<AudioSource>();
		}

		audioSource.playOnAwake = false;
		audioSource.loop = false;

		var b = GetComponent<Button>();
		if (b != null)
		{
			b.onClick.AddListener(()=>{clickHandler();});
		}
	}

	private void clickHandler()
	{
		if (audioSource != null)
		{
			audioSource.clip = soundClips[buttonSoundType];
			audioSource.Play();
		}
	}

	public void click()
	{
		clickHandler();
	}
}
