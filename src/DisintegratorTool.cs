/*
 * Each update casts a ray from the interactor along its forward up to interactionRange, takes an
 * IDisintegrate from the hit collider or a parent, shows its cost in the mode text, and
 * disintegrates it on a left-click press when the target allows.
 */
using UnityEngine;

// Turns junk under the cursor into items, for the cost its IDisintegrate names.
public class DisintegratorTool : InteractionMode
{
    public float interactionRange = 5f;

    public override string GetUIID()
    {
        return "disintegrator-mode";
    }

    public override string GetEnglishName()
    {
        return "Disintegrator";
    }

    public override void ModeUpdate()
    {
        IDisintegrate target = null;
        if (Physics.Raycast(new Ray(interactorTransform.position, interactorTransform.forward), out RaycastHit hit, interactionRange))
            target = hit.collider.GetComponentInParent<IDisintegrate>();
        ChangeRightClickPrompt("");
        if (target == null)
        {
            ChangeModeText(GetEnglishName());
            ChangeLeftClickPrompt("");
            return;
        }

        var cost = target.GetCost(this);
        // A cost of None shows as nothing and otherwise as the item prototype's name, used both in
        // the mode text and in the Needs prompt.
        string costName = cost == InventoryItemPrototypeId.None ? "nothing" : InventoryItemPrototypes.instance[cost].name;
        ChangeModeText($"{GetEnglishName()} - Cost: {costName}");
        if (!target.CanBeDisintegrated(this))
        {
            ChangeLeftClickPrompt("Needs " + costName);
            return;
        }
        ChangeLeftClickPrompt("LMB: disintegrate");
        if (Input.GetMouseButtonDown(0))
            target.Disintegrate(this);
    }
}
