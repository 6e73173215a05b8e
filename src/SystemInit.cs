/*
 * Sets fluid colours and item names by enum value and installs the four item recipes. It also adds
 * one PropPrototype for each prop id, assembling its nodes with the small pt, In, Out and node
 * helpers. prop turns its name into the PropPrototypeId key and loads the prefab from Resources at
 * "Props/" plus that name, so each name must match both an enum member and a prefab path. Entries
 * are assigned by indexer, so a repeated call replaces them.
 */
using System;
using Entities;
using UnityEngine;
using F = FluidPrototypeId;
using I = InventoryItemPrototypeId;

// Fills the prototype tables. Safe to call again (prefabs are looked up anew).
public static class SystemInit
{
    static PointPrototype pt(ConnectionPointType t, F f) => new PointPrototype { type = t, staticItemType = f };
    static PointPrototype In(F f = F.None) => pt(ConnectionPointType.Input, f);
    static PointPrototype Out(F f) => pt(ConnectionPointType.Output, f);
    static NodePrototype node(NodeKind kind, params PointPrototype[] points) => new NodePrototype { kind = kind, points = points };

    /// <summary>
    /// Enum.Parse throws ArgumentException for a name that is not a PropPrototypeId member, while
    /// Resources.Load gives null, not an error, when no prefab exists at the path. A call with no
    /// node arguments gets an empty nodes array, as the props from DoorSingleItem on do.
    /// </summary>
    static void prop(string name, I[] slots, params NodePrototype[] nodes)
    {
        PropPrototypes.instance[Enum.Parse<PropPrototypeId>(name)] = new PropPrototype {
            name = name,
            prefab = Resources.Load<PropBehaviour>("Props/" + name),
            nodes = nodes,
            upgradeSlots = Array.ConvertAll(slots, s => new UpgradeSlotPrototype { itemType = s }),
        };
    }

    /// <summary>
    /// Machines get their input as node 0 and their MachineOutput as node 1, the order that
    /// NodeKind's rule about node 0 depends on.
    /// </summary>
    static void machine(string name, F input, F product) =>
        prop(name, new I[0], node(NodeKind.Plain, In(input)), node(NodeKind.MachineOutput, Out(product)));

    public static void init()
    {
        // Indexed by FluidPrototypeId value, so the order must follow the enum: colors[0] is None,
        // colors[1] is Flux, and so on up to colors[9] for Biomass.
        Color[] colors = {
            new Color(0.2f, 0.2f, 0.2f, 1), new Color(0.1f, 0.4f, 0.5f, 1), new Color(0.4f, 0.25f, 0.1f, 1), new Color(0.5f, 0.45f, 0.1f, 1),
            new Color(0.45f, 0.1f, 0.45f, 1), new Color(0.1f, 0.45f, 0.15f, 1), new Color(0.5f, 0.15f, 0.1f, 1), new Color(0.4f, 0.4f, 0.4f, 1),
            new Color(0.15f, 0.15f, 0.5f, 1), new Color(0.3f, 0.5f, 0.2f, 1),
        };
        for (int i = 0; i < colors.Length; ++i)
            FluidPrototypes.instance[(F) i] = new FluidPrototype { color = colors[i] };

        // Index i names item id i; MAX_VALUE, at 6, gets no entry.
        string[] itemNames = { "Nothing", "Green Slate", "Blue Slate", "Red Slate", "Yellow Slate", "Scrap" };
        for (int i = 0; i < itemNames.Length; ++i)
            InventoryItemPrototypes.instance[(I) i] = new InventoryItemPrototype { name = itemNames[i] };

        // A recipe's position in this array is the recipeIndex that props refer to; Tests reads
        // recipe 0 for the PipeMaker check.
        PropLogic.RecipePrototypes.recipes = new[] {
            new PropLogic.RecipePrototype { input = F.Flux, output = I.GreenSlate, maxStored = 5, ticksPerItem = 60 },
            new PropLogic.RecipePrototype { input = F.Matter, output = I.BlueSlate, maxStored = 5, ticksPerItem = 60 },
            new PropLogic.RecipePrototype { input = F.Spark, output = I.RedSlate, maxStored = 5, ticksPerItem = 60 },
            new PropLogic.RecipePrototype { input = F.Flux, output = I.YellowSlate, maxStored = 5, ticksPerItem = 60 },
        };

        // ConvertAll builds new slot objects for each prop, so sharing these arrays between props
        // leaves the prototypes independent.
        I[] none = new I[0], scrap2 = { I.Scrap, I.Scrap };
        prop("SourceFlux", none, node(NodeKind.Source, Out(F.Flux)));
        prop("SourceMatter", none, node(NodeKind.Source, Out(F.Matter)));
        prop("SourceSpark", none, node(NodeKind.Source, Out(F.Spark)));
        prop("SourceMulti", scrap2, node(NodeKind.Source, Out(F.Spark)));
        machine("Reducer", F.Flux, F.Essence);
        machine("Congealer", F.Matter, F.Gel);
        machine("Cauldron", F.Spark, F.Brew);
        machine("Loom", F.Matter, F.Fiber);
        machine("NanitePress", F.Spark, F.Nanites);
        machine("BioVat", F.Flux, F.Biomass);
        prop("PipeMaker", scrap2, node(NodeKind.Plain, In(F.Flux)));
        prop("EndGoalSink", none, node(NodeKind.Plain, In(F.Nanites), In(F.Biomass)));
        // PassThrough nodes take In() points with fluid None: four for the sphere and two for the
        // pipe.
        prop("IntermediatePipeSphere", none, node(NodeKind.PassThrough, In(), In(), In(), In()));
        prop("PipePassThrough", none, node(NodeKind.PassThrough, In(), In()));
        // The doors' needed fluid is set per instance (SystemSync).
        prop("DoorSingle", none, node(NodeKind.Plain, In(F.Spark)));
        prop("DoorDouble", none, node(NodeKind.Plain, In(F.Spark), In(F.Spark)));
        prop("DoorGarage", none, node(NodeKind.Plain, In(F.Spark), In(F.Spark)));
        prop("DoorSingleItem", new[] { I.Scrap });
        prop("CollectableItem", none);
        prop("JunkObject", none);
        prop("Platform", none);
        // Each research node takes one slate type in slot 0, the slot that the research test
        // fills.
        prop("ResearchNodeUnlockPipes", new[] { I.GreenSlate });
        prop("ResearchNodeUnlockPlatforms", new[] { I.BlueSlate });
        prop("ResearchNodeUnlockMachineMoving", new[] { I.RedSlate });
        prop("ResearchNodeUnlockDisintegratorTool", new[] { I.YellowSlate });
    }
}
