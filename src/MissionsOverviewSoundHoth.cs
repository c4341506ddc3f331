/*
 * Plays and fades the battle station sound from the camera swipe rotation, the reverse of
 * MissionsOverviewSound: it is loud at low angles and silent at high ones.
 */
using UnityEngine;

public class MissionsOverviewSoundHoth : MonoBehaviour {

	private float SCREEN_AUDIO_ANGLE_OUT = 321.0f;
	private float SCREEN_AUDIO_ANGLE_IN = 353.0f;

	public AudioSource battleStationAudio;
	public CameraSwipeController cameraSwipeController;
	private float battleStationAudioVolume;

	void Start () {
		battleStationAudio.Stop ();
	}

	void Update () {
		/** Screen sound **/
		float rot = cameraSwipeController.rotation;
		// Above 353 the sound stops. Below 321 the volume is full, and in between it is (353 −
		// rot) / 32, so 337 gives 0.5.
		if(rot > SCREEN_AUDIO_ANGLE_IN) {
			battleStationAudioVolume = 0.0f;

			if(battleStationAudio.isPlaying) {
				battleStationAudio.Stop();
			}

		} else if(!battleStationAudio.isPlaying) {
			battleStationAudio.Play();
		}

		if(rot < SCREEN_AUDIO_ANGLE_OUT) {
			battleStationAudioVolume = 1.0f;
		}

		if (rot >= SCREEN_AUDIO_ANGLE_OUT && rot <= SCREEN_AUDIO_ANGLE_IN) {
			battleStationAudioVolume = -1 * ((rot - SCREEN_AUDIO_ANGLE_IN) / 32.0f);
		}

		battleStationAudio.volume = Mathf.Lerp (battleStationAudio.volume, battleStationAudioVolume, Time.deltaTime * 4.0f);
	}
}
