/*
 * Relays each interaction call to the IInteractable on the target object, so this object's
 * collider can stand in for that target.
 */
using UnityEngine;

public class IInteractablePassthrough : MonoBehaviour, IInteractable
{
    public GameObject target;

    void Awake()
    {
    }

    public string GetVerb()
    {
        // The interactable is looked up again on every call, so each answer comes from whatever
        // component the target holds at that moment.
        return target.GetComponent<IInteractable>().GetVerb();
    }

    public void Interact(InteractionMode interactionMode)
    { 
        target.GetComponent<IInteractable>().Interact(interactionMode);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    { 
        return target.GetComponent<IInteractable>().IsInteractable(interactionMode);
    }
    public GameObject GetGameObject()
    {
        return target.GetComponent<IInteractable>().GetGameObject();
    }
}
