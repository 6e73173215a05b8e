/*
 * Ids and plain prototype records for props, fluids and inventory items, plus one static
 * dictionary per kind that maps an id to its prototype. The dictionaries start empty.
 * SystemInit.init fills them, and the rest of the game reads them by id, as StackOutputSlot does
 * for an item's display name. A PropPrototype ties a prefab to its nodes, whose connection points
 * carry the fluid they need or give, and to its upgrade slots, each naming the item it takes.
 */
using System.Collections.Generic;
using UnityEngine;

public enum PropPrototypeId
{
    SourceFlux, SourceMatter, SourceSpark, SourceMulti,
    Reducer, Congealer, Cauldron, Loom, NanitePress, BioVat,
    PipeMaker, EndGoalSink, IntermediatePipeSphere, PipePassThrough,
    DoorSingle, DoorDouble, DoorGarage, DoorSingleItem,
    CollectableItem, JunkObject, Platform,
    ResearchNodeUnlockPipes, ResearchNodeUnlockPlatforms, ResearchNodeUnlockMachineMoving, ResearchNodeUnlockDisintegratorTool,
    /// <summary>
    /// These aliases share the values of DoorSingle, DoorDouble and DoorGarage, so a lookup by
    /// InputDoorA finds the DoorSingle prototype.
    /// </summary>
    InputDoorA = DoorSingle, InputDoorB = DoorDouble, InputDoorC = DoorGarage,
}

// Base fluids, then the product of each machine.
public enum FluidPrototypeId : byte { None, Flux, Matter, Spark, Essence, Gel, Brew, Fiber, Nanites, Biomass }

/// <summary>
/// MAX_VALUE is a count, not an item: it sizes ItemCounts, and SystemInit names only the ids below
/// it.
/// </summary>
public enum InventoryItemPrototypeId : byte { None, GreenSlate, BlueSlate, RedSlate, YellowSlate, Scrap, MAX_VALUE }

// Source: output points always carry their fluid. MachineOutput: they do while node 0 is satisfied.
// PassThrough: what enters one point leaves by the others.
public enum NodeKind { Plain, Source, MachineOutput, PassThrough }

public class NodePrototype
{
    public NodeKind kind;
    public PointPrototype[] points;
}

public class UpgradeSlotPrototype
{
    public InventoryItemPrototypeId itemType;
}

public class PropPrototype
{
    public PropBehaviour prefab;
    public string name;
    public NodePrototype[] nodes;
    public UpgradeSlotPrototype[] upgradeSlots;
}

public class InventoryItemPrototype
{
    public string name;
}

public class FluidPrototype
{
    public Color color;
}

public static class PropPrototypes
{
    /// <summary>
    /// Filled by SystemInit.init; before that, an indexer lookup throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<PropPrototypeId, PropPrototype> instance = new Dictionary<PropPrototypeId, PropPrototype>();
}

public static class InventoryItemPrototypes
{
    public static Dictionary<InventoryItemPrototypeId, InventoryItemPrototype> instance = new Dictionary<InventoryItemPrototypeId, InventoryItemPrototype>();
}

public static class FluidPrototypes
{
    public static Dictionary<FluidPrototypeId, FluidPrototype> instance = new Dictionary<FluidPrototypeId, FluidPrototype>();
}
