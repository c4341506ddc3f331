using UnityEngine;

/// <summary>
/// Drives a minifig's Animator. While idle it fires the "idle" trigger after a random wait of up
/// to maximumIdleTime seconds, so the controller plays one of its idle variations; the play
/// methods set the reaction's trigger and, for loopable ones, the "loop" bool.
/// </summary>
public class AnimatorControllerScript : MonoBehaviour
{
    public float maximumIdleTime = 6f;
    public float minimumIdleTime = 1f;

    private Animator animator;
    private float nextIdle;

    void Start()
    {
        animator = GetComponent<Animator>();
        scheduleIdle();
    }

    void Update()
    {
        if (animator == null || Time.time < nextIdle)
            return;
        animator.SetTrigger("idle");
        scheduleIdle();
    }

    private void scheduleIdle()
    {
        nextIdle = Time.time + Random.Range(Mathf.Min(minimumIdleTime, maximumIdleTime), maximumIdleTime);
    }

    public void playHappyAnimation(bool loop)
    {
        play("happy", loop);
    }

    public void playDisappointedAnimation(bool loop)
    {
        play("disappointed", loop);
    }

    public void playForceReactAnimation(bool loop)
    {
        play("forceReact", loop);
    }

    public void playFallForward()
    {
        play("fallForward", false);
    }

    public void playFallBack()
    {
        play("fallBack", false);
    }

    public void playFallForwardStandUp()
    {
        play("fallForwardStandUp", false);
    }

    public void playFallBackStandUp()
    {
        play("fallBackStandUp", false);
    }

    private void play(string trigger, bool loop)
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        if (animator == null)
            return;
        animator.SetBool("loop", loop);
        animator.SetTrigger(trigger);
        // No idle variation interrupts the reaction.
        scheduleIdle();
    }
}
