/*
 * Lets the player fill or empty one upgrade slot of the prop that owns this part. upgradeIndex
 * selects the slot in the owning prop's prototype. GetVerb and UpdateVisuals read the slot state
 * straight from the world's prop data. Interact changes the slot only by queuing an input action.
 * Highlighting switches an optional highlight object on or off.
 */
using UnityEngine;

public class ItemSocket : MachinePart, IInteractable, IGetHighlighted
{
    public BaseIndicator lockedOnIndicator;
    public BaseIndicator lockedOffIndicator;
    public BaseIndicator filledIndicator;
    public string customInsertText = "";


    public int upgradeIndex;

    public GameObject highlightGO;

    public string GetVerb()
    {
        unsafe
        {
            // The owner must carry a PropBehaviour whose handle resolves in the world; the prop is
            // read through a raw pointer.
            Prop* prop = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle);
            var holds = PropPrototypes.instance[prop->prototypeId].upgradeSlots[upgradeIndex].itemType;
            var name = InventoryItemPrototypes.instance[holds].name;
            // A filled slot offers removal. Otherwise custom text has "{itemName}" replaced, so
            // "Plug in {itemName}" with an item named Filter gives "Plug in Filter".
            if (prop->getUpgraded(upgradeIndex))
            {
                return $"Take {name}";
            }
            if (customInsertText != "")
            {
                return $"{customInsertText.Replace("{itemName}", name)}";
            }
            return $"Insert {name}";
        }
    }

    public void Interact(InteractionMode interactionMode)
    {
        unsafe
        {
            // The requested value is the inverse of the state read now; the input action manager
            // applies the change, not this method.
            bool old = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle)->getUpgraded(upgradeIndex);

            SystemHolder.instance.inputActionManager.add(new SetPropUpgradeSlotData()
            {
                prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
                index = upgradeIndex,
                upgraded = !old
            });
        }
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public void HighlightOn()
    {
        Debug.Log("highlight on");
        if (highlightGO != null)
        {
            highlightGO.SetActive(true);
        }
    }

    public void HighlightOff()
    {
        Debug.Log("highlight off");
        if (highlightGO != null)
        {
            highlightGO.SetActive(false);
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void UpdateVisuals()
    {
        unsafe
        {
            bool filled = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle)->getUpgraded(upgradeIndex);
            // Only the filled indicator follows the slot state; the locked indicators are not
            // touched here.
            filledIndicator.SetState(filled);
        }
    }
}
