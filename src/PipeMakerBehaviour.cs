/*
 * Visual object for a pipe maker. Enabling it sets up its output slot, upgrade sockets and recipe
 * buttons. After that, on a staggered tick, it mirrors the world's selected recipe and stored
 * count onto them. Recipe-dependent visuals are rebuilt only when the recipe index changes,
 * tracked through lastRecipeSeen.
 */
using UnityEngine;

public class PipeMakerBehaviour : PropBehaviour, IAmMovable, IOwnParts {
    public StackOutputSlot slot;

    public ItemSocket capacityUpgrade0;
    public ItemSocket capacityUpgrade1;

    public RecipeSelector[] recipeButtons;

    // Pre-Placed Information
    [SerializeField]
    [HeaderAttribute("Pre-Placed")]
    public int initialAmount;
    [SerializeField]
    public int initialRecipeIndex;

    public PipeMakerBehaviour() : base(PropPrototypeId.PipeMaker) { }

    /// <summary>
    /// -1 matches no valid array index, so the first update always applies the current recipe.
    /// </summary>
    private int lastRecipeSeen = -1;

    void OnEnable() {
        slot.Setup(this.gameObject);

        capacityUpgrade0.Setup(this.gameObject);
        capacityUpgrade1.Setup(this.gameObject);

        foreach (var recipeSelector in recipeButtons) {
            recipeSelector.Setup(this.gameObject);
        }
    }

    unsafe void Update() {
        // Runs only on ticks equal to the instance id modulo 12. For example, id 25 runs on ticks
        // 1, 13 and 25.
        const ulong mod = 12; // got to be careful if we mod it by too large an amount for a 30-tick/second game
        if ((ulong)gameObject.GetInstanceID() % mod != SystemHolder.instance.world.data.currentTick % mod) {
            return;
        }
        
        var p = SystemHolder.instance.world.tryGet(this.propHandle, PropPrototypeId.PipeMaker);
        if (p == null) {
            return;
        }

        if (lastRecipeSeen != p->data.itemMaker.recipeIndex) {
            var recipe = PropLogic.RecipePrototypes.recipes[p->data.itemMaker.recipeIndex];
            // The slot capacity follows the selected recipe's maxStored.
            slot.SetSlotMaxSize(recipe.maxStored);

            foreach (var recipeSelector in recipeButtons) {
                recipeSelector.UpdateVisuals(p->data.itemMaker.recipeIndex);
            }

            lastRecipeSeen = p->data.itemMaker.recipeIndex;
        }

        // The stored count is pushed on every run, unlike the recipe visuals above.
        slot.SetAmount(p->data.itemMaker.storedCount);
    }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
