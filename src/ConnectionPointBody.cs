/*
 * Ties a scene connection point to its simulation record through the owning NodeBody and an index,
 * resolving a pointer on each use. setup must run first because it creates the property block that
 * SetMaterial fills. Update works on one tick in six, staggered by instance ID, setting the
 * indicator from whether connectedTo resolves and then tinting the fluid material slot.
 */
using Entities;
using UnityEngine;

public class ConnectionPointBody : MonoBehaviour
{
    public ConnectionPointType connectionPointType;
    public FluidPrototypeId itemType;

    [HideInInspector]
    public NodeBody owner;
    [HideInInspector]
    public int indexInOwner;

    public BaseIndicator connectedIndicator;

    public MeshRenderer hullRenderer;
    public MeshRenderer fluidRenderer;

    public int fluidMatIndex;

    private MaterialPropertyBlock contentsBlock;

    /// <summary>
    /// Null when the owner has no node; otherwise the world looks up the node's connection point at
    /// indexInOwner.
    /// </summary>
    public unsafe ConnectionPoint* tryGetConnectionPoint()
    {
        var node = owner.tryGetNode();
        if (node == null)
        {
            return null;
        }

        return SystemHolder.instance.world.get(node->getConnectionPoint(indexInOwner));
    }

    public void setup(NodeBody owner, int indexInOwner)
    {
        this.owner = owner;
        this.indexInOwner = indexInOwner;
        contentsBlock = new MaterialPropertyBlock();
    }

    public bool CanConnectTo(ConnectionPointBody other)
    {
        if (other == this)
        {
            return false;
        }

        return !IsAlreadyConnected();
    }

    public unsafe bool IsAlreadyConnected()
    {
        var ptr = tryGetConnectionPoint();

        if (ptr == null)
        {
            return false;
        }

        return SystemHolder.instance.world.tryGet(ptr->connectedTo) != null;
    }

    public virtual void PipeBodyFinalized(ConnectionPointBody other)
    {
    }

    public unsafe void Update()
    {
        const ulong modVal = 6;

        // E.g. instance ID 14 gives 14 % 6 = 2, so this body refreshes on ticks 2, 8, 14 and so
        // on.
        if ((ulong) gameObject.GetInstanceID() % modVal !=
            SystemHolder.instance.world.data.currentTick % modVal)
        {
            return;
        }

        if (connectedIndicator == null)
        {
            return;
        }

        var cp = tryGetConnectionPoint();
        if (cp == null)
        {
            return;
        }

        connectedIndicator.SetState(SystemHolder.instance.world.tryGet(cp->connectedTo) != null);
        SetMaterial();
    }

    public unsafe void SetMaterial()
    {
        if (fluidRenderer == null)
        {
            return;
        }

        var type = tryGetConnectionPoint()->currentItemType;
        var color = (Vector4) FluidPrototypes.instance[type].color;
        // Doubles RGB and forces alpha to 1: (0.3, 0.5, 0.1, 0.4) becomes (0.6, 1.0, 0.2, 1).
        color.x *= 2;
        color.y *= 2;
        color.z *= 2;
        color.w = 1;
        
        // Reading the slot's block first keeps its other overrides.
        fluidRenderer.GetPropertyBlock(contentsBlock, fluidMatIndex);
        contentsBlock.SetFloat("_ScrollSpeed", 0);
        contentsBlock.SetVector("_EmissionColor", color);
        fluidRenderer.SetPropertyBlock(contentsBlock, fluidMatIndex);
    }
}
