/*
 * Turns the main camera about its vertical axis from horizontal drags, with momentum after
 * release, or animates it to a set angle while touch is disabled. The angle is clamped to a range
 * that screen aspect narrows or widens. It is then copied to a second camera and used to turn a
 * parallax object by the change since the last frame. It also lowers a mixer volume the further
 * the angle is from 4.5 degrees.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class CameraSwipeController : MonoBehaviour
{
	
	
	
	
	public GameObject backGround;
	
	public Camera secondCamera;
	
	Camera _camera;
	
	Vector2 _lastPos;
	
	public float  moveSensitivity = 7.0f;
	
	public bool invertMove = true;
	
	public float maxRotation = 360;
	
	public float minRotation = -360;
	
	public float rotation;
	
	public float oldRotation;
	
	public bool touchDisabled;
	
	public bool touchDisabledAfterAnimation;
	
	public float targetRotation;
	
	public float targetRotationVelocity = 0.1f;
	
	public float targetRotationDelay;
	
	public float parallaxSpeed = 0.01f;
	
	public GameObject parallaxObject;
	
	bool currentlyEasing = false;
	
	Vector2 delta;
	
	const float SWIPE_SCALE_BASE_CAMERA_HEIGHT_PIXELS = 750;
	
	public AudioMixer droidTalk;
	
	const float TARGET_FRAMERATE = 1.0f/60.0f;
	
	public bool disableSwipeRotation;
	
	float easingSpeed = 0.85f;
	
	int numberOfEasingFrames = 5;
	
	float initialVolume;
	
	float modifiedVolume;
	
	LinkedList<Vector2> recentPositions = new LinkedList<Vector2>();
	
	
	float ViewportScale
	{
		// Drags are scaled to a screen 750 pixels tall. On a 1500-pixel screen the factor is 0.5,
		// so the same fraction of screen height gives the same turn.
		get { return SWIPE_SCALE_BASE_CAMERA_HEIGHT_PIXELS / Camera.main.pixelHeight; }
	}
	
	
	
	
	
	void Start()
	{
		
		_camera = Camera.main;
		
		// Euler y runs from 0 to 360, and angles above maxRotation are moved below zero: with
		// maxRotation 30, an angle of 350 becomes -10. This uses maxRotation before the aspect
		// adjustment below.
		rotation = (_camera.transform.rotation.eulerAngles.y > maxRotation)? _camera.transform.rotation.eulerAngles.y - 360 : _camera.transform.rotation.eulerAngles.y;
		
		
		if (parallaxObject != null) 
		{
			
			Vector3 rotateAround = _camera.transform.position;
			
			rotateAround.z = -14.4f;
			
			parallaxObject.transform.RotateAround(rotateAround, Vector3.up, minRotation);
		}
		
		delta = new Vector2(0, 0);

		float difference = ((float)Screen.width / (float)Screen.height) - 1.250936f;

		// On a 16:9 screen the difference is about 0.527, so both limits move about 6.85 degrees
		// inward. Screens narrower than the base ratio widen the range instead.
		maxRotation = -difference * 13f + maxRotation;

		minRotation = difference * 13f  + minRotation;

		if (droidTalk != null)
		{
			
			droidTalk.GetFloat("Volume", out initialVolume);				
			
		}
		
	}
	
	
	
	
	
	void Update()
	{
		
		if (touchDisabled)
		{
			
			if (targetRotationDelay <= 0)
			{
				
				rotation = Mathf.Lerp (rotation, targetRotation, targetRotationVelocity);
				
				// Within 0.3 degrees the animation counts as finished. touchDisabled then takes
				// the value of touchDisabledAfterAnimation, so true keeps the camera following
				// targetRotation.
				if (rotation < targetRotation + 0.3f && rotation > targetRotation - 0.3f)
				{
					touchDisabled = touchDisabledAfterAnimation;
				}
				
			} else {
				
				targetRotationDelay -= Time.deltaTime;
				
			}
			
		}
		else if (!disableSwipeRotation)
		{
			
			if (InputHelper.inputIsDown() || currentlyEasing)
			{
				if (InputHelper.inputStarted())
				{
					
					_lastPos = InputHelper.inputPosition();
					
					// The first frame of a touch only records the start point, stops any momentum
					// and clears the history.
					currentlyEasing = false;
					
					recentPositions.Clear();
					
				}
				else {
					
					if (currentlyEasing)
					{
						
						// Decay is scaled by frame time: 0.85 per frame at 60 fps, and about 0.72
						// per frame at 30 fps.
						delta = delta * Mathf.Pow(easingSpeed, Time.deltaTime / TARGET_FRAMERATE);
					}
					else
					{
						
						
						
						recentPositions.AddFirst(InputHelper.inputPosition());
						
						if (recentPositions.Count > numberOfEasingFrames)
						{
							recentPositions.RemoveLast();
						}
						
						// Example: a 30-pixel drag in one frame on a 750-pixel screen gives
						// delta.x 30, which turns 30 × 7 / 60 = 3.5 degrees.
						delta =  (_lastPos - InputHelper.inputPosition()) * ViewportScale;
					}
					
					
					_lastPos = InputHelper.inputPosition();
					
					rotation += delta.x * moveSensitivity * TARGET_FRAMERATE;
					
					if (rotation < minRotation)
					{
						
						rotation = minRotation;
						
					}
					else if (rotation > maxRotation)
					{
						
						rotation = maxRotation;
						
					}
					
				}
			}	
			else if (InputHelper.inputEnded())
			{
				
				
				
				currentlyEasing = true;
				
				if (recentPositions.Last != null)
				{
					// Last holds the oldest of up to five recent positions, so the release speed
					// comes from the motion across those frames. Easing then continues until the
					// next touch starts.
					delta = (recentPositions.Last.Value - _lastPos) * ViewportScale;
				}
				
			}
			
		}
		
		if (parallaxObject != null)
		{
			
			// The parallax turn uses the change since the previous frame, so oldRotation is
			// updated only when a parallax object exists.
			parallaxObject.transform.RotateAround(_camera.transform.position, Vector3.up, (rotation - oldRotation)*moveSensitivity * parallaxSpeed);
			
			oldRotation = rotation;
			
		}
		
		_camera.transform.rotation = Quaternion.Euler(new Vector3(0,rotation,0));
		
		
		if (secondCamera != null)
		{
			
			secondCamera.transform.rotation = _camera.transform.rotation;
		}
		
		
		if (droidTalk != null)
		{
			
			
			// Example: rotation 14.5 gives initialVolume minus 3.
			modifiedVolume = initialVolume - 0.3f * Mathf.Abs(rotation - 4.5f);
			
			
			droidTalk.SetFloat("Volume", modifiedVolume);				
			
		}
		
	}	
	
	
}
