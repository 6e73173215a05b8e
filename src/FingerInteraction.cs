/*
 * Each update casts a ray from the interactor along its forward, keeps the hit collider's
 * IInteractable only if it accepts interaction now, highlights that collider's IGetHighlighted,
 * shows the verb as the left-click prompt, and interacts on a left-click press.
 */
using UnityEngine;

// The bare hand: interacts with whatever IInteractable is under the cursor.
public class FingerInteraction : InteractionMode
{
    public float interactionRange = 5f;

    private IGetHighlighted highlighted;

    public override string GetUIID()
    {
        return "finger-mode";
    }

    public override string GetEnglishName()
    {
        return "Interaction mode";
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        SetHighlighted(null);
    }

    /// <summary>
    /// The highlight changes only when the target differs, with the old one turned off before the
    /// new one on; null clears it, which DeactivateMode uses so nothing stays highlighted after
    /// leaving the mode.
    /// </summary>
    private void SetHighlighted(IGetHighlighted target)
    {
        if (target == highlighted)
            return;
        highlighted?.HighlightOff();
        highlighted = target;
        highlighted?.HighlightOn();
    }

    public override void ModeUpdate()
    {
        IInteractable target = null;
        IGetHighlighted highlight = null;
        if (Physics.Raycast(new Ray(interactorTransform.position, interactorTransform.forward), out RaycastHit hit, interactionRange))
        {
            // Only components on the hit collider's own object count, not those on its parents.
            target = hit.collider.GetComponent<IInteractable>();
            if (target != null && !target.IsInteractable(this))
                target = null;
            if (target != null)
                highlight = hit.collider.GetComponent<IGetHighlighted>();
        }
        SetHighlighted(highlight);
        ChangeLeftClickPrompt(target == null ? "" : "LMB: " + target.GetVerb());
        ChangeRightClickPrompt("");

        if (target != null && Input.GetMouseButtonDown(0))
            target.Interact(this);
    }
}
