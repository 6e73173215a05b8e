/*
 * Writes the tween's 0..1 progress to the animator's motion float every frame.
 */
using UnityEngine;

public class AnimationVariableIndicator : BaseTweenIndicator
{
    public Animator targetAnimator;

    private void Update()
    {
        targetAnimator.SetFloat("motion", progress);
    }
}
