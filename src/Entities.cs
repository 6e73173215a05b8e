/*
 * Plain structs for the world's props, their nodes and connection points, linked through handles
 * made of the index and generation in each slab header rather than by references. A prop holds up
 * to MAX_NODES node handles and a node up to MAX_POINTS point handles, while each point names its
 * owning node and the point it is connected to. PropData overlays the state each kind of prop
 * keeps in the same bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Entities;

namespace Entities
{
    public enum ConnectionPointType : byte { Input, Output }
}

public struct PointPrototype
{
    public ConnectionPointType type;
    public FluidPrototypeId staticItemType;
}

/// <summary>
/// Fixed-size inline arrays keep these structs unmanaged, with no heap array.
/// </summary>
[InlineArray(Prop.MAX_NODES)] public struct NodeHandles { NodeHandle e; }
[InlineArray(Node.MAX_POINTS)] public struct ConnectionPointHandles { ConnectionPointHandle e; }

public struct ConnectionPoint
{
    public SlabHeader slabHeader;
    public NodeHandle owner;
    public int indexInOwner;
    public ConnectionPointHandle connectedTo;
    public FluidPrototypeId currentItemType;
    public PointPrototype PointPrototype;

    public ConnectionPointHandle getHandleToSelf() => new ConnectionPointHandle { index = slabHeader.index, generation = slabHeader.generation };
}

public struct Node
{
    public const int MAX_POINTS = 4;

    public SlabHeader slabHeader;
    public PropHandle owner;
    public int indexInOwner;
    public int connectionPointCount;
    public ConnectionPointHandles connectionPoints;
    public bool satisfied;

    public ConnectionPointHandle getConnectionPoint(int i) => connectionPoints[i];
    public NodeHandle getHandleToSelf() => new NodeHandle { index = slabHeader.index, generation = slabHeader.generation };
}

/// <summary>
/// All four views start at offset 0, so only the one matching the prop's prototype is meaningful
/// and writing one overwrites the others.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct PropData
{
    public struct ItemMaker { public int recipeIndex; public int storedCount; public int progress; }
    public struct Collectable { public byte givenItem; }
    public struct Junk { public byte givenItem; public byte neededItem; public int meshIndex; }
    public struct Platform { public PropHandle next; public PropHandle previous; public bool grounded; }

    [FieldOffset(0)] public ItemMaker itemMaker;
    [FieldOffset(0)] public Collectable collectable;
    [FieldOffset(0)] public Junk junk;
    [FieldOffset(0)] public Platform platform;
}

public struct Prop
{
    public const int MAX_NODES = 2;

    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    public Vec3f position;
    public Vec3f eulerRotation;
    public int nodeCount;
    public NodeHandles nodes;
    public uint upgradeBits;
    public PropData data;

    public NodeHandle getNode(int i) => nodes[i];
    /// <summary>
    /// Bit i of upgradeBits records slot i; upgradeBits 5 (binary 101) means slots 0 and 2 are
    /// upgraded.
    /// </summary>
    public bool getUpgraded(int i) => (upgradeBits >> i & 1) != 0;
    public void setUpgraded(int i, bool v) => upgradeBits = v ? upgradeBits | 1u << i : upgradeBits & ~(1u << i);
    public PropHandle getHandleToSelf() => new PropHandle { index = slabHeader.index, generation = slabHeader.generation };
}
