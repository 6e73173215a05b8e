/*
 * Blittable world-wide state that World.save copies byte for byte: item counts with a seen mask,
 * research flags, a fixed block of player slots and the tick counter. Inline arrays give
 * fixed-length fields without managed arrays.
 */
using System.Runtime.CompilerServices;

/// <summary>
/// One int for each id below MAX_VALUE (6); an id of MAX_VALUE or higher is out of range.
/// </summary>
[InlineArray((int) InventoryItemPrototypeId.MAX_VALUE)] public struct ItemCounts { int e; }
[InlineArray(PlayerSlots.COUNT)] public struct PlayerArray { PlayerData e; }

public struct Inventory
{
    public ItemCounts counts;
    public uint seenBits;

    public int getCount(InventoryItemPrototypeId id) => counts[(int) id];
    /// <summary>
    /// Bit n is set once item id n has been added.
    /// </summary>
    public bool getSeen(InventoryItemPrototypeId id) => (seenBits >> (int) id & 1) != 0;

    public void add(InventoryItemPrototypeId id, int count)
    {
        counts[(int) id] += count;
        // Marks the item as seen even when count is zero.
        seenBits |= 1u << (int) id;
    }

    public bool tryTake(InventoryItemPrototypeId id, int count)
    {
        // On a shortfall nothing changes: with 2 Red Slates, tryTake(RedSlate, 3) returns false
        // and 2 remain.
        if (counts[(int) id] < count)
            return false;
        counts[(int) id] -= count;
        return true;
    }
}

public struct ResearchData
{
    public bool platforms, pipes, machineMoving, disintegrationTool;
}

public struct PlayerData
{
    public NetUid id;
    public Vec3f position;
    public Vec3f rotation;
}

public struct PlayerSlots
{
    /// <summary>
    /// A fixed 32 slots; an empty slot holds the default NetUid.
    /// </summary>
    public const int COUNT = 32;
    public PlayerArray slots;

    public PlayerData get(int i) => slots[i];
    public void set(int i, PlayerData d) => slots[i] = d;
}

public struct WorldData
{
    public ulong currentTick;
    public Inventory inventory;
    public ResearchData researchData;
    public PlayerSlots players;
}
