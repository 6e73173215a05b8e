/*
 * Visual object for a collectable prop that queues a collect action when the player interacts with
 * it. resetVisualisation copies the item id from the world prop into givenItem, and GetVerb uses
 * that to build the prompt text.
 */
using UnityEngine;

public class CollectableItemBehavior : PropBehaviour, IInteractable {
    public InventoryItemPrototypeId givenItem = InventoryItemPrototypeId.GreenSlate;

    public CollectableItemBehavior() : base(PropPrototypeId.CollectableItem) {
	}

    public string GetVerb() {
        return "Collect " + InventoryItemPrototypes.instance[givenItem].name;
    }

    public void Interact(InteractionMode interactionMode) {
        unsafe {
            // Does nothing once the world no longer holds this prop, so no action is queued for a
            // stale object.
            if (tryGetProp() == null) {
                return;
            }

            var data = new CollectCollectableData() {
                prop = new PropNetworkIdentifier(this)
            };

            SystemHolder.instance.inputActionManager.add(data);
        }
    }

    public override unsafe void resetVisualisation() {
        base.resetVisualisation();
        givenItem = (InventoryItemPrototypeId)tryGetProp()->data.collectable.givenItem;
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        return true;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
