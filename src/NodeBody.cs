/*
 * Links a scene node object to its Node in the world through the owning prop and an index. setup
 * numbers the child connection point bodies in child order, and tryGetNode looks the Node up
 * through the owner's prop on every call.
 */
using UnityEngine;

// Scene side of one of a prop's nodes; its ConnectionPointBodies are its children, in order.
public class NodeBody : MonoBehaviour
{
    [HideInInspector] public PropBehaviour owner;
    [HideInInspector] public int indexInOwner;
    [HideInInspector] public ConnectionPointBody[] connectionPointBodies;

    public void setup(PropBehaviour owner, int index)
    {
        this.owner = owner;
        indexInOwner = index;
        connectionPointBodies = GetComponentsInChildren<ConnectionPointBody>(true);
        for (int i = 0; i < connectionPointBodies.Length; ++i)
            connectionPointBodies[i].setup(this, i);
    }

    public unsafe Node* tryGetNode()
    {
        var prop = owner.tryGetProp();
        return prop == null ? null : SystemHolder.instance.world.get(prop->getNode(indexInOwner));
    }
}
