/*
 * Mirrors the shown state into a named animator bool, after updating children, so animator
 * transitions can react to it.
 */
using UnityEngine;

public class ChangeAnimationBoolIndicator : BaseIndicator
{
    public Animator target;
    public string animBoolName = "default";

    override protected void SetStateOn()
    {
        base.SetStateOn();
        target.SetBool(animBoolName, true);
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        target.SetBool(animBoolName, false);
    }
}
