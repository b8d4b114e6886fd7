/*
 * Caches the Animator on first use and plays the named state. AnimationComplete invokes the stored
 * callback, and each PlayAnimation call replaces it.
 */
using System;
using UnityEngine;

public class PlayAnimationAndNotify : MonoBehaviour
{
    private Animator animator;

    private Action CompleteAction;

    public void PlayAnimation(string animation, Action completeAction)
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        CompleteAction = completeAction;
        animator.Play(animation);
    }

    public void AnimationComplete()
    {
        CompleteAction();
    }
}
