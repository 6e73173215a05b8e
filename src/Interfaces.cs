/*
 * Contracts that scene objects implement so tools can act on them: a verb and an action for
 * interaction, highlight switching, a prop handle for moving, and a check, a cost and an action
 * for disintegration; most also expose their GameObject.
 */
using UnityEngine;

public interface IInteractable
{
    string GetVerb();
    void Interact(InteractionMode interactionMode);
    bool IsInteractable(InteractionMode interactionMode);
    GameObject GetGameObject();
}

public interface IGetHighlighted
{
    void HighlightOn();
    void HighlightOff();
    GameObject GetGameObject();
}

public interface IAmMovable
{
    PropHandle GetHandle();
}

public interface IDisintegrate
{
    void Disintegrate(InteractionMode interactionMode);
    bool CanBeDisintegrated(InteractionMode interactionMode);
    InventoryItemPrototypeId GetCost(InteractionMode interactionMode);
    GameObject GetGameObject();
}
