/*
 * Shows the state by putting onMaterial or offMaterial on the target's mesh renderer, either as
 * the whole material or in one slot.
 */
using UnityEngine;

public class MaterialChangeIndicator : BaseIndicator
{
    private MeshRenderer _stateRenderer;
    public Material onMaterial;
    public Material offMaterial;
    public GameObject target;

    /// <summary>
    /// -1 replaces the renderer's main material; any other value picks that slot in the materials
    /// array.
    /// </summary>
    public int materialIndex = -1;
    
    public override void Awake()
    {
        base.Awake();
        _stateRenderer = target.GetComponent<MeshRenderer>();
    }

    override protected void SetStateOn()
    {
        base.SetStateOn();

        _stateRenderer = target.GetComponent<MeshRenderer>();

        if (materialIndex == -1)
        {
            _stateRenderer.material = onMaterial;
        }
        else
        {
            // The materials array is a copy, so it must be edited and assigned back before the
            // change takes effect.
            var mats = _stateRenderer.materials;
            mats[materialIndex] = onMaterial;
            _stateRenderer.materials = mats;
        }
    }

    override protected void SetStateOff()
    {
        base.SetStateOff();
        _stateRenderer = target.GetComponent<MeshRenderer>();

        if (materialIndex == -1)
        {
            _stateRenderer.material = offMaterial;
        }
        else
        {
            var mats = _stateRenderer.materials;
            mats[materialIndex] = offMaterial;
            _stateRenderer.materials = mats;
        }
    }
}
