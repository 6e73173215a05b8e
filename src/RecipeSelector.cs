/*
 * A button on a machine that selects one recipe index for its owning prop. Interacting queues a
 * select-recipe action, unless the button is locked or the owner has no live prop. UpdateVisuals
 * takes the prop's current recipe, sets the state and shows exactly one of three objects to match
 * it.
 */
using UnityEngine;

public class RecipeSelector : MachinePart, IInteractable
{
    /// <summary>
    /// None of these methods set Locked; UpdateVisuals keeps it and switches only between Unlocked
    /// and Selected.
    /// </summary>
    public enum recipeState { Locked, Unlocked, Selected }
    public recipeState state = recipeState.Unlocked;
    public int recipeToSet;
    public string recipeName = "Default Recipe";
    public GameObject lockedObject;
    public GameObject unlockedObject;
    public GameObject selectedObject;

    public string GetVerb()
    {
        if (state == recipeState.Locked)
        {
            return $"Recipe not researched {recipeName}";
        }
        return $"Swap recipe to {recipeName}";
    }

    unsafe public void Interact(InteractionMode interactionMode)
    {
        if (state == recipeState.Locked)
            return;
        // A null prop means the owner has no prop in the world, so no action is queued.
        var propPtr = owner.GetComponent<PropBehaviour>().tryGetProp();
        if (propPtr == null)
            return;


        SystemHolder.instance.inputActionManager.add(new SelectRecipeData()
        {
            prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
            newRecipeIndex = recipeToSet,
        });
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    unsafe public void UpdateVisuals(int newRecipe)
    {
        if (state == recipeState.Locked)
        {
            lockedObject.SetActive(true);
            unlockedObject.SetActive(false);
            selectedObject.SetActive(false);
            return;
        }
        // With recipeToSet 2, a current recipe of 2 gives Selected and a current recipe of 0 gives
        // Unlocked.
        state = newRecipe == recipeToSet ? recipeState.Selected : recipeState.Unlocked;
        if (state == recipeState.Unlocked)
        {
            lockedObject.SetActive(false);
            unlockedObject.SetActive(true);
            selectedObject.SetActive(false);
            return;
        }
        lockedObject.SetActive(false);
        unlockedObject.SetActive(false);
        selectedObject.SetActive(true);
    }
}
