/*
 * Extends mesh enabling to a collider, so the collider is disabled whenever the mesh is hidden.
 */
using UnityEngine;

public class MeshAndColliderEnableIndicator : MeshEnableIndicator
{
    public Collider colliderTarget;

    public override void Awake()
    {
        base.Awake();
        // Starts off, or on when inverted.
        colliderTarget.enabled = inverted;
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();
        colliderTarget.enabled = true;
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        colliderTarget.enabled = false;
    }
}
