/*
 * Moves a droid around a network of waypoints along Bezier spline paths. Each leg has two phases:
 * the droid first spins in place until it faces the path direction, then advances along the
 * spline, raises OnDroidArrived at either end and starts a new random leg. Update drives both
 * phases through the _isRotating and _isMoving flags and starts or stops looping sounds whenever
 * either flag changes. lookAtUser and startMoving pause and resume a leg by saving and restoring
 * the target rotation, while head wiggling, random talking and a hologram pop-up run alongside.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Serializable, so its fields can be set in the inspector and saved with the scene.
/// </summary>
[Serializable]
public class DroidPart
{
    public Transform startPiece;
    public Transform endPiece;
    public Vector3 startPos;
    public Quaternion startRot;
};

public class Droid : MonoBehaviour 
{
    /// <summary>
    /// Degrees. At 85 deg/s and 60 fps the spin turns about 1.4 degrees per frame, so a 6 degree
    /// window is reached instead of stepped over.
    /// </summary>
    private const float ANGLE_TARGET_TRESHOLD = 6;
    /// <summary>
    /// Body lean in degrees while moving. It is negated when travelling from progress 0 toward 1.
    /// </summary>
    private const float BODY_ROTATION = 22;

    /// <summary>
    /// Seconds to cross a whole spline from 0 to 1, whatever its length.
    /// </summary>
    public float moveDuration = 10;
    public Transform floor;
    public Transform droidContainer;
    public Transform droidBody;
    public Transform   waypointsContainer;
    public Animator droidAnimator;
    public RectTransform hologram;

    private List<Waypoint> _waypoints = new List<Waypoint>();
    /// <summary>
    /// Taken from the floor's forward axis. Its negation is the up vector in every LookRotation, so
    /// the droid stays upright on the floor.
    /// </summary>
    private Vector3 _gravity_dir;
    private Waypoint _targetWaypoint;
    public Waypoint startWaypoint;

    private BezierSpline _currentPath;
    /// <summary>
    /// Normalized spline position: 0 is the first point and 1 the last.
    /// </summary>
    private float _splineProgress;
    private bool _goingForwardOnSpline = true;
    private bool _isMoving = false;
    private bool _isRotating = false;
    private float rotateSpeed = 85;
    /// <summary>
    /// -1 or +1, chosen at random for each leg.
    /// </summary>
    private float _rotationDir = 1;
    private Quaternion _targetRotation;
    /// <summary>
    /// Stays 0 until the first spin ends.
    /// </summary>
    private float bodyTargetRot = 0;

    public event Droid.OnDroidArrivedEvent OnDroidArrived;
    public event Droid.OnCenterOnDroidEvent OnCenterOnDroid;

    //head   
    public Transform droidHead;
    /// <summary>
    /// Time.time at which the head reverses and picks a new speed.
    /// </summary>
    private float headTurnTime = 0;
    private float headRotateSpeed = 10;
    private float headRotateDir = 1;

    //sounds
    private bool _isDroidMoving = true;
    private AudioSource droidMovementSource;
    private AudioSource droidHeadRotatingSource;
    private Vector3 prevDroidPos;


    //move rotation
    private Quaternion _droidRotationWhilePaused;
    

    /// <summary>
    /// Audio sources are fetched here because Update uses them every frame.
    /// </summary>
    void Start () {
        _gravity_dir = floor.forward.normalized;
        this.setupWaypoints();

        Quaternion targetRotation = Quaternion.LookRotation(-Vector3.right, -_gravity_dir);
        droidContainer.rotation = targetRotation;

        droidMovementSource = SoundManager.instance.getAudioSource(SoundEvent.DROID_MOVE_LOOP);
        droidHeadRotatingSource = SoundManager.instance.getAudioSource(SoundEvent.DROID_HEADTURN_LOOP);

        //check if we should play the intro animation
        bool assembled = GameStateManager.instance.isDroidAssembled();
        if (assembled) {
            this.startDroidMovement ();
            this.startTalking ();
        } else {

            droidAnimator.enabled = true;
            // Intro pose: a quarter turn about local Y on top of the floor-aligned rotation.
            droidContainer.rotation *= Quaternion.Euler(0, 90, 0);

        }
    }

    public void showHologram()
    {
        hologram.gameObject.SetActive(true);

        // Starts squashed on X and tweens back to 0.01 over 0.2 s, so the hologram opens sideways.
        hologram.localScale = new Vector3(0.0001f, 0.01f, 0.01f);
        LeanTween.scaleX(hologram.gameObject, 0.01f, 0.2f).setEase(LeanTweenType.easeOutQuart);

        if(OnCenterOnDroid != null) {
            OnCenterOnDroid();
        }
    }

    public void hideHologram()
    {
        if(hologram.gameObject.activeSelf) {
            hologram.gameObject.SetActive(true);

            LeanTween.scaleX(hologram.gameObject, 0.0001f, 0.2f).setEase(LeanTweenType.easeInQuart).setOnComplete((object trg) => {
                hologram.gameObject.SetActive(false);
            });
        }
        
    }

    public void startTalking()
    {
        // Cancelling first keeps repeated calls from stacking several talk chains.
        this.CancelInvoke("talk");

        Invoke("talk", 1);
    }

    public void stopTalking()
    {
        this.CancelInvoke("talk");
        SoundManager.instance.stopSound(SoundEvent.DROID_TALKING);
    }

    /// <summary>
    /// Reschedules itself every 5 to 10 s, so talking continues until stopTalking cancels it.
    /// </summary>
    private void talk()
    {
        SoundManager.instance.playRandomSound(SoundEvent.DROID_TALKING);

        Invoke("talk", UnityEngine.Random.Range(5f, 10f));
    }

    /// <summary>
    /// Retries up to 10 times while the pick lies within 5 units of the droid or is the current
    /// waypoint. After the tenth try the last pick is returned even if it still fails.
    /// connectedWaypoints must not be empty.
    /// </summary>
    private WaypointTarget getRandomWaypoint() {

        float distance = 0;
        WaypointTarget randomWaypoint;

        int loops = 0;
        do {
            randomWaypoint = _targetWaypoint.connectedWaypoints[UnityEngine.Random.Range(0, _targetWaypoint.connectedWaypoints.Length)];

            distance = Vector3.Distance(randomWaypoint.waypoint.transform.position, droidContainer.position);
            loops ++;
        } while ((distance < 5 || _targetWaypoint == randomWaypoint.waypoint) && loops < 10);  

        return randomWaypoint;
    }

    private void setupWaypoints()
    {
        foreach(Transform wayTransform in waypointsContainer)
        {
            Waypoint way = wayTransform.GetComponent<Waypoint>();
            // GetComponent returns null for a child without a Waypoint, and that null is added.
            _waypoints.Add(way);
        }

        _targetWaypoint = startWaypoint;

        // Only a path from the first connection is used, just to snap the droid onto whichever end
        // of it is nearer.
        BezierSpline spline = _targetWaypoint.connectedWaypoints[0].getRandomPath();
        Vector3 splinePos = spline.transform.position;
        Vector3 startPos = spline.GetPoint(0) + splinePos;
        Vector3 endPos = spline.GetLastPoint() + splinePos;

        // Standing on an end lets getProgressFromPath later resolve to exactly 0 or 1.
        droidContainer.position = Vector3.Distance(droidContainer.position, startPos) < Vector3.Distance(droidContainer.position, endPos) ? startPos : endPos;
    }

    public void startDroidMovement()
    {
        var toWaypoint = this.getRandomWaypoint();
        _targetWaypoint = toWaypoint.waypoint;
        _currentPath = toWaypoint.getRandomPath();
        _splineProgress = this.getProgressFromPath(_currentPath);

        //go from start -> end if progress is 0
        _goingForwardOnSpline = _splineProgress == 0;

        _rotationDir = UnityEngine.Random.value < 0.5 ? -1 : 1;

        _targetRotation = Quaternion.LookRotation(_currentPath.GetDirection(_splineProgress), -_gravity_dir);


        _isRotating = true;
        _isMoving = false;

        //make sure we start exactly at the spline position
        Vector3 point = _currentPath.GetPoint(_splineProgress);
        // Snapping prevents a jump on the first move frame.
        droidContainer.localPosition = point;

        //disable intro animation

        droidAnimator.enabled = false;

        SoundManager.instance.fadeIn(SoundEvent.DROID_MOVETURN_LOOP);
    }

    /// <summary>
    /// Returns 0 when the droid is nearer the first point and 1 otherwise, so ties give 1. For
    /// example, distances 2 and 8 give 0.
    /// </summary>
    private float getProgressFromPath(BezierSpline spline) {
        float startDistance = Vector3.Distance(this.droidContainer.position, spline.GetPoint(0));
        float endDistance = Vector3.Distance(this.droidContainer.position, spline.GetLastPoint());

        return startDistance < endDistance ? 0 : 1;
    }

    void Update () {

        // Snapshots taken before the updates let the end of Update detect phase changes and toggle
        // each loop sound once.
        bool wasRotating = _isRotating;
        bool wasMoving = _isMoving;

        // Rotation runs even while paused, so lookAtUser can turn the droid.
        if(_isRotating) {
            this.updateDroidRotation();
        }

        if(_isDroidMoving && _isMoving) {
            this.updateMovementSound();
            this.updatePosition();
            this.updateMoveRotation();
            this.updateBodyRotation();
        }

        this.updateHeadRotation();



        //check if status is changed
        if(wasRotating != _isRotating) {
            if(_isRotating) {
                SoundManager.instance.playSound(SoundEvent.DROID_MOVETURN_LOOP);
            } else {
                SoundManager.instance.stopSound(SoundEvent.DROID_MOVETURN_LOOP);
            }
        }

        if(wasMoving != _isMoving) {
            if(_isMoving) {
                SoundManager.instance.playSound(SoundEvent.DROID_MOVE_LOOP);
            } else {
                SoundManager.instance.stopSound(SoundEvent.DROID_MOVE_LOOP);
            }
        }

    }

    /// <summary>
    /// Speed is per-frame displacement times 100. For example, 0.0065 units in a frame gives 0.65
    /// and a target pitch of 1. prevDroidPos only updates while moving.
    /// </summary>
    private void updateMovementSound()
    {
        float idealVelocity = 0.65f;
        float velRef = 0.1f;

        float movementSpeed = (droidContainer.position - prevDroidPos).magnitude * 100;
        float targetPitch = movementSpeed / idealVelocity;

        droidMovementSource.pitch = Mathf.SmoothDamp(targetPitch, 1, ref velRef, Time.deltaTime);

        prevDroidPos = droidContainer.position;
    }

    private void updateBodyRotation()
    {
        // Eases the lean about local X at up to 60 degrees per second.
        droidBody.localRotation = Quaternion.RotateTowards(droidBody.localRotation, Quaternion.Euler(bodyTargetRot, 0, 0), Time.deltaTime * 60);
    }

    private void updateHeadRotation()
    {
        // The next reversal comes 0.35 to 3.35 s later. One time in five the head holds still,
        // otherwise it turns at 25 to 85 deg/s.
        if(Time.time > headTurnTime) {
            headRotateDir *= -1;
            headTurnTime = Time.time + UnityEngine.Random.value * 3 + 0.35f;

            if(UnityEngine.Random.value < 0.2f) {
                //next rotation is fixed, stop sound
                headRotateSpeed = 0;
                SoundManager.instance.stopSound(SoundEvent.DROID_HEADTURN_LOOP);
            } else {
                //next rotation is not fixed start the movement sound
                headRotateSpeed = (UnityEngine.Random.value * 60) + 25;
                SoundManager.instance.playSound(SoundEvent.DROID_HEADTURN_LOOP);
            }
        }

        droidHead.Rotate(Vector3.forward * Time.deltaTime * headRotateSpeed * headRotateDir, Space.Self);

        //change the headrotate sound pitch
        droidHeadRotatingSource.pitch = (headRotateSpeed - 25) / 60 / 10 + 1;
    }

    private void updateDroidRotation()
    {
        if(_isRotating) {
            // Spins about local up. It never snaps to the target; the move phase overwrites the
            // rotation from the tangent on its first frame.
            droidContainer.Rotate(_rotationDir * Vector3.up * Time.deltaTime * rotateSpeed, Space.Self);

            float angle = Quaternion.Angle(droidContainer.rotation, _targetRotation);
            if(angle < ANGLE_TARGET_TRESHOLD) {
                _isRotating = false;
                _isMoving = true;

                bodyTargetRot = BODY_ROTATION;
                if(_goingForwardOnSpline) {
                    bodyTargetRot *= -1;
                }
            }
        }
    }

    private void updateMoveRotation() {
        if(_isMoving && _currentPath != null) {
            //set the rotation of the ship to the path rotation (derivative)
            var dir = _currentPath.GetDirection(_splineProgress);


            Quaternion targetRotation = Quaternion.LookRotation(dir, -_gravity_dir);
            // Overwritten every move frame, which also removes the up to 6 degree error left by
            // the spin.
            droidContainer.rotation = targetRotation;
        } 
    }

    private void updatePosition()
    {
        bool arrived = false;

        // With moveDuration 10 at 60 fps, each frame changes progress by about 0.00167, so a leg
        // takes about 600 frames. Reaching either clamp ends the leg.
        _splineProgress += (_goingForwardOnSpline ? 1 : -1) * Time.deltaTime / moveDuration;
        if (_splineProgress > 1f) {
            _splineProgress = 1f;
            arrived = true;
        }
        if(_splineProgress < 0) {
            _splineProgress = 0;
            arrived = true;
        }
    

        //set the position of the droid
        if(_currentPath != null) {
            Vector3 point = _currentPath.GetPoint(_splineProgress);

            droidContainer.localPosition = point;

            if(arrived) {
                // Fires before the next leg replaces _targetWaypoint, so subscribers receive the
                // waypoint just reached.
                if(OnDroidArrived != null) {
                    OnDroidArrived(this._targetWaypoint);
                }

                //Set random direction!              
                startDroidMovement();
            }                
        }
    }

    public void stopMoving()
    {
        // _isMoving is unchanged, so Update sees no transition and the loop is faded out here
        // instead.
        _isDroidMoving = false;

        SoundManager.instance.fadeOut(SoundEvent.DROID_MOVE_LOOP);
    }

    public void lookAtUser() {
        // Saved so startMoving can face the leg again.
        _droidRotationWhilePaused = _targetRotation;

        Vector3 dir = droidContainer.position - Camera.main.transform.position;
        // The camera-to-droid direction is flattened onto the floor plane so the turn stays
        // upright. After the spin ends, _isMoving turns true, but movement stays blocked by
        // _isDroidMoving.
        dir = Vector3.ProjectOnPlane(dir, -_gravity_dir);

        _targetRotation = Quaternion.LookRotation(dir, -_gravity_dir);


       _isRotating = true;
       _isDroidMoving = false;
    }

    /// <summary>
    /// Expects an earlier lookAtUser to have saved the rotation. It resumes the same leg and
    /// progress after re-spinning.
    /// </summary>
    public void startMoving() {
        _targetRotation = _droidRotationWhilePaused;
        _isDroidMoving = true;
        _isRotating = true;
        _isMoving = false;

        SoundManager.instance.fadeIn(SoundEvent.DROID_MOVETURN_LOOP);
    }

    public void showHappy()
    {
        droidAnimator.SetBool("happy", true);
        // Restarts the happy state from time 0. DroidHappyState clears the flag on exit.
        droidAnimator.Play("happy", -1, 0);
    }

    public void placeAtWaypoint(Waypoint waypoint)
    {
        // Path and progress are untouched, so a following moveToWaypointTarget picks the spline
        // end nearest this spot.
        droidContainer.position = waypoint.transform.position;
    }

    public void moveToWaypointTarget(WaypointTarget waypointTarget)
    {
        _targetWaypoint = waypointTarget.waypoint;
        _currentPath = waypointTarget.getRandomPath();
        _splineProgress = this.getProgressFromPath(_currentPath);

        //go from start -> end if progress is 0
        _goingForwardOnSpline = _splineProgress == 0;

        _rotationDir = UnityEngine.Random.value < 0.5 ? -1 : 1;

        _targetRotation = Quaternion.LookRotation(_currentPath.GetDirection(_splineProgress), -_gravity_dir);
        // Setting the rotation to the target makes the angle 0, so the spin phase ends on the next
        // frame. Unlike startDroidMovement, this neither snaps the position nor disables the
        // animator.
        droidContainer.rotation = _targetRotation;

        _isRotating = true;
        _isMoving = false;

        _isDroidMoving = true;
    }

    internal void stopAllSounds()
    {
        this.stopTalking();
        SoundManager.instance.stopSound(SoundEvent.DROID_MOVE_LOOP);
        SoundManager.instance.stopSound(SoundEvent.DROID_MOVETURN_LOOP);
        SoundManager.instance.stopSound(SoundEvent.DROID_HEADTURN_LOOP);
    }

    public delegate void OnDroidArrivedEvent(Waypoint waypoint);
    public delegate void OnCenterOnDroidEvent();
}

public class DroidHappyState : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Cleared on exit so the state is not re-entered.
        animator.SetBool("happy", false);
    }
}

public class DroidSpinIntroComplete : StateMachineBehaviour {
    
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The animator's parent must carry a DroidSpinner.
        DroidSpinner spinner = animator.transform.parent.GetComponent<DroidSpinner>();
        spinner.startRotating();
    }
}
