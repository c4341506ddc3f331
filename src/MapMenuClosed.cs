/*
 * Animator state behaviour that raises a shared static event whenever its state exits; Map uses
 * that event to finish closing.
 */
using UnityEngine;
using UnityEngine.Events;

public class MapMenuClosed : StateMachineBehaviour {
    public static UnityEvent onMapMenuAnimationClosed = new UnityEvent();

    void Awake()
    {
        onMapMenuAnimationClosed = new UnityEvent();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        onMapMenuAnimationClosed.Invoke();
    }
}
