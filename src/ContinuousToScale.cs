/*
 * Scales a target from the 0..1 state: baseScale (1,1,1), scaleMod (0,1,0), start 0, end 2 and
 * state 0.5 give (1,2,1).
 */
using DG.Tweening;
using UnityEngine;

public class ContinuousToScale : BaseContinuousIndicator
{
    public Vector3 baseScale;
    public float startScale;
    public float endScale;
    public Vector3 scaleMod;

    public Transform target;

    public override void SetState(float newState)
    {
        base.SetState(newState);

        target.localScale = baseScale + (scaleMod * (((endScale - startScale) * state)));
    }
}
