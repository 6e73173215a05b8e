/*
 * Connects a prop's item-maker state to player interaction. The prompt reads the stored count and
 * recipe from the prop behind the owner, and taking the items is queued as an input action rather
 * than changing the world directly.
 */
using UnityEngine;

// The PipeMaker's output: shows how many items it holds and gives them to the player.
public class StackOutputSlot : MachinePart, IInteractable
{
    public int maxSize;
    public int amount;

    public void SetSlotMaxSize(int size) { maxSize = size; }
    public void SetAmount(int count) { amount = count; }

    private unsafe Prop* tryGetProp() => owner.GetComponent<PropBehaviour>().tryGetProp();

    public unsafe string GetVerb()
    {
        var prop = tryGetProp();
        // The recipe index picks the output item; for example, 3 stored with recipe 0 reads "Take
        // 3 Green Slate".
        var output = PropLogic.RecipePrototypes.recipes[prop->data.itemMaker.recipeIndex].output;
        return $"Take {prop->data.itemMaker.storedCount} {InventoryItemPrototypes.instance[output].name}";
    }

    public void Interact(InteractionMode interactionMode)
    {
        SystemHolder.instance.inputActionManager.add(new TakeStoredItemsData()
        {
            prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>())
        });
    }

    public unsafe bool IsInteractable(InteractionMode interactionMode)
    {
        var prop = tryGetProp();
        // A missing prop or an empty store makes the slot not interactable.
        return prop != null && prop->data.itemMaker.storedCount > 0;
    }

    public GameObject GetGameObject() { return gameObject; }
}
