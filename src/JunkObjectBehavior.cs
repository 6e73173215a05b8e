/*
 * Visual object for a junk prop that the player can disintegrate, optionally at the cost of an
 * item. resetVisualisation copies the mesh index and item ids from the world prop and swaps the
 * mesh. Disintegrate queues a network action instead of changing the world directly.
 */
using UnityEngine;

// https://gamedev.stackexchange.com/questions/68988/how-do-i-change-the-mesh-on-a-mesh-filter
public class JunkObjectBehavior : PropBehaviour, IDisintegrate {
    public InventoryItemPrototypeId givenItem;
    public InventoryItemPrototypeId neededItem;

    public Mesh[] meshes;
    public int meshIndex;

    public JunkObjectBehavior() : base(PropPrototypeId.JunkObject) { }

    public unsafe void Disintegrate(InteractionMode interactionMode) {
        if (tryGetProp() == null) {
            return;
        }

        var data = new DisintegrateData() {
            prop = new PropNetworkIdentifier(this)
        };

        SystemHolder.instance.inputActionManager.add(data);
    }

    public bool CanBeDisintegrated(InteractionMode interactionMode) {
        // Allowed when no item is required, or when the inventory holds at least one of the needed
        // item.
        return neededItem == InventoryItemPrototypeId.None || SystemHolder.instance.world.data.inventory.getCount(neededItem) > 0;
    }

    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode) {
        return neededItem;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }

    public override unsafe void resetVisualisation() {
        base.resetVisualisation();

        this.meshIndex = tryGetProp()->data.junk.meshIndex;
        this.givenItem = (InventoryItemPrototypeId)tryGetProp()->data.junk.givenItem;
        this.neededItem = (InventoryItemPrototypeId)tryGetProp()->data.junk.neededItem;
        // meshIndex must lie within the meshes array assigned on the prefab.
        this.GetComponent<MeshFilter>().mesh = meshes[this.meshIndex];
    }
}
