/*
 * Plays and fades a screen sound from the camera swipe rotation.
 */
using UnityEngine;

public class MissionsOverviewSound : MonoBehaviour {

	private float SCREEN_AUDIO_ANGLE_OUT = 365.0f;
	private float SCREEN_AUDIO_ANGLE_IN = 385.0f;

	public AudioSource screenAudio;
	public CameraSwipeController cameraSwipeController;
	private float screenAudioVolume;

	void Start () {
		screenAudio.Stop ();
	}

	void Update () {
		/** Screen sound **/
		float rot = cameraSwipeController.rotation;
		// Below 365 the sound is stopped. From 365 to 385 the volume ramps linearly (375 gives
		// 0.5), and above 385 it is full.
		if (rot < SCREEN_AUDIO_ANGLE_OUT) {
			screenAudioVolume = 0.0f;

			if (screenAudio.isPlaying) {
				screenAudio.Stop ();		
			}

		} else if (!screenAudio.isPlaying) {
			screenAudio.Play();
		}

		if (rot > SCREEN_AUDIO_ANGLE_IN) {
			screenAudioVolume = 1.0f;
		}

		if (rot >= SCREEN_AUDIO_ANGLE_OUT && rot <= SCREEN_AUDIO_ANGLE_IN) {
			screenAudioVolume = (rot - SCREEN_AUDIO_ANGLE_OUT) / 20.0f;
		}

		// Lerp at 4 × deltaTime eases the actual volume toward the target rather than jumping to
		// it.
		screenAudio.volume = Mathf.Lerp (screenAudio.volume, screenAudioVolume, Time.deltaTime * 4.0f);
	}
}
