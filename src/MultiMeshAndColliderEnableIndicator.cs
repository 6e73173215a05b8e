/*
 * Toggles the collider and the mesh renderer on each target object together; a target missing
 * either component has only the other one toggled. Awake starts them hidden, or shown when
 * inverted.
 */
using UnityEngine;

public class MultiMeshAndColliderEnableIndicator : BaseIndicator
{
    public GameObject[] targets;

    public override void Awake()
    {
        base.Awake();
        
        foreach (var go in targets)
        {
            // GetComponent takes only the first collider on each object, so extra colliders keep
            // their state.
            var col = go.GetComponent<Collider>();
            var mr = go.GetComponent<MeshRenderer>();

            if (col != null)
            {
                col.enabled = inverted;
            }

            if (mr != null)
            {
                mr.enabled = inverted;
            }
        }
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();
        
        foreach (var go in targets)
        {
            // Components are looked up again on every change rather than cached, so ones added
            // later are also toggled.
            var col = go.GetComponent<Collider>();
            var mr = go.GetComponent<MeshRenderer>();

            if (col != null)
            {
                col.enabled = true;
            }

            if (mr != null)
            {
                mr.enabled = true;
            }
        }
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        
        foreach (var go in targets)
        {
            var col = go.GetComponent<Collider>();
            var mr = go.GetComponent<MeshRenderer>();

            if (col != null)
            {
                col.enabled = false;
            }

            if (mr != null)
            {
                mr.enabled = false;
            }
        }
    }
}
