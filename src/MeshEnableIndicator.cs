/*
 * Shows the state by enabling or disabling one mesh renderer; at Awake it starts hidden, or shown
 * when inverted.
 */
using UnityEngine;

public class MeshEnableIndicator : BaseIndicator
{
    public MeshRenderer target;

    public override void Awake()
    {
        target.enabled = inverted;
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();
        target.enabled = true;
    }

    override protected void SetStateOff()
    {
        target.enabled = false;
        base.SetStateOff();
    }
}
