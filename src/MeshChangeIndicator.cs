/*
 * Swaps the target's mesh between onMesh and the mesh it had at Awake, which overwrites any
 * offMesh set in the inspector.
 */
using UnityEngine;

public class MeshChangeIndicator : BaseIndicator
{
    public Mesh onMesh;
    public Mesh offMesh;

    public MeshFilter target;

    public override void Awake()
    {
        offMesh = target.mesh;
    }

    override protected void SetStateOn()
    {
        target.mesh = onMesh;
        base.SetStateOn();
    }

    override protected void SetStateOff()
    {
        target.mesh = offMesh;
        base.SetStateOff();
    }
}
