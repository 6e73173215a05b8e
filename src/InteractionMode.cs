/*
 * Base for a tool the player holds. SetupMode finds the tool info element and builds a detached
 * panel of three labels; ActivateMode and DeactivateMode attach and detach that panel, and
 * subclasses set the label texts while ModeUpdate runs. SetupMode must run before the other
 * members, since they use the element and labels it creates.
 */
using UnityEngine;
using UnityEngine.UIElements;

// A tool the player holds; its labels sit in the tool info element while it is active.
public abstract class InteractionMode : MonoBehaviour
{
    public string uiID;
    public Sprite toolbarSprite;
    public Transform interactorTransform;

    private VisualElement toolInfoElement;
    private VisualElement ui;
    private Label modeText, leftClickPrompt, rightClickPrompt;

    public abstract string GetUIID();
    public abstract string GetEnglishName();
    public abstract void ModeUpdate();

    public virtual void SetupMode(VisualElement root, string toolInfoElementName)
    {
        // Whatever was assigned to uiID beforehand is replaced by GetUIID here.
        uiID = GetUIID();
        toolInfoElement = root.Q<VisualElement>(toolInfoElementName);
        ui = new VisualElement { name = uiID };
        ui.Add(modeText = new Label { name = "mode-text", text = GetEnglishName() });
        ui.Add(leftClickPrompt = new Label { name = "left-click-prompt", text = "" });
        ui.Add(rightClickPrompt = new Label { name = "right-click-prompt", text = "" });
    }

    public virtual void ActivateMode()
    {
        toolInfoElement.Add(ui);
    }

    public virtual void DeactivateMode()
    {
        toolInfoElement.Remove(ui);
    }

    protected void ChangeModeText(string s) { modeText.text = s; }
    protected void ChangeLeftClickPrompt(string s) { leftClickPrompt.text = s; }
    protected void ChangeRightClickPrompt(string s) { rightClickPrompt.text = s; }
}
