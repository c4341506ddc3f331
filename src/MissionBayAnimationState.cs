/*
 * Plays sound effects for character idle animations from an animator state. characterAnim is a
 * public field set per state, and it picks which sounds OnStateEnter starts, some at once and some
 * after a delay via playSoundDelayed. OnStateExit stops sounds for the four look animations only,
 * and it does not stop the others. Both callbacks return early when the animator's GameObject name
 * passes the isR2D2 check, and every name check is a lowercase substring test.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MissionBayAnimationState : StateMachineBehaviour {

    /// <summary>
    /// Unity serializes the chosen value as its integer, so inserting or reordering members shifts
    /// what existing states select; new members belong at the end.
    /// </summary>
    public enum CharacterIdleAnim { LOOK_RIGHT, LOOK_AT_FOOT, LOOK_LEFT_RIGHT, LOOK_AT_ARM, APPLAUSE, ARMS_OUT, JUMP, GET_HIT, FREEZE, SLIP, SNEEZE, WIND, WARM_1, WARM_2, WARM_3, SCARED,
        WAMPA_1, WAMPA_2, WAMPA_ROAR, WAMPA_HAPPY,
        BB8_ROLL, BB8_HAPPY, BB8_SAD, ROGER};

    public CharacterIdleAnim characterAnim;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Checked first, so a matching animator gets no sounds at all, whatever characterAnim is
        // set to.
        if (isR2D2(animator))
        {
            return;
        }

        if (characterAnim == CharacterIdleAnim.LOOK_RIGHT)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HEAD_RIGHT);
            // The second cue comes 2.1 after the first and is one of the pair stopped in
            // OnStateExit.
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_HEAD_RIGHT_MIDDLE, 2.1f);

            // The extra mumble plays only in LOOK_RIGHT, alongside the head sound, and only for
            // animators passing the isYoda check.
            if (isYoda(animator))
            {
                SoundManager.instance.playSound(SoundEvent.CHARACTER_YODA_MUMBLE);
            }
        }
        else if (characterAnim == CharacterIdleAnim.LOOK_AT_FOOT)
        {
            // Three cues: one at state entry, then 0.61 and 2.1 later; all three are stopped on
            // exit.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HEAD_DOWN);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_FOOT_FLOOR, 0.61f);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_HEAD_UP, 2.1f);
        }
        else if (characterAnim == CharacterIdleAnim.LOOK_LEFT_RIGHT)
        {
            // Cues at entry, 1.12 and 2.55; OnStateExit stops all three.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HEAD_RIGHT);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_HEAD_LEFT, 1.12f);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_HEAD_LEFT_MIDDLE, 2.55f);
        }
        else if (characterAnim == CharacterIdleAnim.LOOK_AT_ARM)
        {
            // Same events as LOOK_RIGHT but with a 1.1 delay and no extra mumble.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HEAD_RIGHT);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_HEAD_RIGHT_MIDDLE, 1.1f);
        }
        else if (characterAnim == CharacterIdleAnim.APPLAUSE)
        {
            // The single-sound branches from here down are never stopped in OnStateExit.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_APPLAUSE);
        }
        else if (characterAnim == CharacterIdleAnim.ARMS_OUT)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_ARMS_OUT);
        }
        else if (characterAnim == CharacterIdleAnim.JUMP)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_JUMP);
        }
        else if (characterAnim == CharacterIdleAnim.SLIP)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_SLIP);
        }
        else if (characterAnim == CharacterIdleAnim.SNEEZE)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_SNEEZE);
        }
        else if (characterAnim == CharacterIdleAnim.FREEZE)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_FREEZE);
        }
        else if (characterAnim == CharacterIdleAnim.WIND)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_WIND);
        }
        else if (characterAnim == CharacterIdleAnim.WARM_1)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HOT_1);
        }
        else if (characterAnim == CharacterIdleAnim.WARM_2)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HOT_2);
        }
        else if (characterAnim == CharacterIdleAnim.WARM_3)
        {
            // WARM_3 reuses the WARM_2 sound event.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_HOT_2);
        }
        else if (characterAnim == CharacterIdleAnim.SCARED)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_SCARED);
        }
        else if (characterAnim == CharacterIdleAnim.WAMPA_1)
        {
            // Two-part cue 1.12 apart, like WAMPA_2 below; neither is stopped on exit.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_WAMPA_1);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_WAMPA_2, 1.12f);
        }
        else if (characterAnim == CharacterIdleAnim.WAMPA_2)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_WAMPA_3);
            SoundManager.instance.playSoundDelayed(SoundEvent.CHARACTER_WAMPA_4, 1.12f);
        }
        else if (characterAnim == CharacterIdleAnim.WAMPA_ROAR)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_WAMPA_5);
        }
        else if (characterAnim == CharacterIdleAnim.WAMPA_HAPPY)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_WAMPA_6);
        }
        else if (characterAnim == CharacterIdleAnim.BB8_ROLL)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_BB8_ROLL);
        }
        else if (characterAnim == CharacterIdleAnim.BB8_HAPPY)
        {
            // BB8_HAPPY reuses the roll sound.
            SoundManager.instance.playSound(SoundEvent.CHARACTER_BB8_ROLL);
        }
        else if (characterAnim == CharacterIdleAnim.BB8_SAD)
        {
            //No SFX
        }
        else if (characterAnim == CharacterIdleAnim.ROGER)
        {
            SoundManager.instance.playSound(SoundEvent.CHARACTER_ROGER);
        }
    }

    /// <summary>
    /// Handles the same four look animations that schedule several cues on entry, stopping each
    /// event they may start; every other value falls through with no stop call.
    /// </summary>
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (isR2D2(animator))
        {
            return;
        }

        if (characterAnim == CharacterIdleAnim.LOOK_RIGHT)
        {
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_RIGHT);
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_RIGHT_MIDDLE);
        }
        else if (characterAnim == CharacterIdleAnim.LOOK_AT_FOOT)
        {
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_DOWN);
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_FOOT_FLOOR);
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_UP);
        }
        else if (characterAnim == CharacterIdleAnim.LOOK_LEFT_RIGHT)
        {
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_RIGHT);
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_LEFT);
            SoundManager.instance.stopSound( SoundEvent.CHARACTER_HEAD_LEFT_MIDDLE);
        }
        else if (characterAnim == CharacterIdleAnim.LOOK_AT_ARM)
        {
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_RIGHT);
            SoundManager.instance.stopSound(SoundEvent.CHARACTER_HEAD_RIGHT_MIDDLE);
        }
    }

    /// <summary>
    /// All four checks share this pattern: lowercase the animator's GameObject name with the
    /// current culture and test for a substring, so any name containing the token, in any case,
    /// matches.
    /// </summary>
    private bool isYoda(Animator animator)
    {
        if (animator.gameObject.name.ToLower().IndexOf("yoda") > -1)
        {
            return true;
        }

        return false;
    }

    private bool isR2D2(Animator animator)
    {
        if (animator.gameObject.name.ToLower().IndexOf("r2d2") > -1)
        {
            return true;
        }

        return false;
    }

    private bool isBB8(Animator animator)
    {
        if (animator.gameObject.name.ToLower().IndexOf("bb8") > -1)
        {
            return true;
        }

        return false;
    }

    private bool isWampa(Animator animator)
    {
        if (animator.gameObject.name.ToLower().IndexOf("wampa") > -1)
        {
            return true;
        }
        return false;
    }
}
