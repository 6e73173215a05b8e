/*
 * Holds the game state as generational stores of props, nodes and connection points, plus one
 * blittable WorldData struct. Items live in 256-item chunks of zeroed native memory that are not
 * moved, so pointers from get and tryGet stay on their slot. A handle carries a generation that
 * tryGet checks, so a handle to a freed or reused slot resolves to null. save writes WorldData's
 * bytes and then each store's size, free list and raw slots. load reads them back in the same
 * order into the existing stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

// Handles: an index and the generation it was allocated with. Generation 0 is never live.
public record struct PropHandle { public int index; public uint generation; }
public record struct NodeHandle { public int index; public uint generation; }
public record struct ConnectionPointHandle { public int index; public uint generation; }

/// <summary>
/// Sits at the start of every stored item, which lets Store treat an item pointer as its header.
/// </summary>
public struct SlabHeader
{
    public bool allocated;
    public int index;
    public uint generation;
}

// Items in fixed-size chunks of unmanaged memory, so a pointer to an item stays valid.
public unsafe class Slabs<T> where T : unmanaged
{
    const int CHUNK = 256;
    readonly List<IntPtr> chunks = new List<IntPtr>();
    public int size;

    /// <summary>
    /// Example: i = 300 is chunk 1, slot 44. There is no range check, so i must be below the
    /// reserved capacity.
    /// </summary>
    public T* get(int i) => (T*) chunks[i / CHUNK] + i % CHUNK;

    /// <summary>
    /// Adds chunks until capacity covers n items; existing chunks stay where they are, and size is
    /// left unchanged.
    /// </summary>
    public void reserve(int n)
    {
        while (chunks.Count * CHUNK < n)
            chunks.Add((IntPtr) NativeMemory.AllocZeroed((nuint) (CHUNK * sizeof(T))));
    }
}

// Each T starts with a SlabHeader; each H is laid out as SlabHeader's (index, generation).
public unsafe class Store<T, H> where T : unmanaged where H : unmanaged
{
    /// <summary>
    /// Mirrors a handle's two fields, so an H can be built and read without knowing its type.
    /// </summary>
    struct Raw { public int index; public uint generation; }

    public Slabs<T> slabs = new Slabs<T>();
    readonly List<int> freeList = new List<int>();

    SlabHeader* header(int i) => (SlabHeader*) slabs.get(i);

    public H allocate()
    {
        int i;
        if (freeList.Count > 0)
        {
            // The most recently freed index is reused first.
            i = freeList[^1];
            freeList.RemoveAt(freeList.Count - 1);
        }
        else
        {
            slabs.reserve(slabs.size + 1);
            i = slabs.size++;
        }
        SlabHeader* h = header(i);
        // The generation is read before the item is zeroed, because zeroing wipes the header. A
        // never-used slot turns generation 0 into 1, and a freed slot keeps the generation that
        // free advanced, so old handles to it stay dead.
        uint generation = Math.Max(h->generation, 1);
        *slabs.get(i) = default;
        *h = new SlabHeader { allocated = true, index = i, generation = generation };
        var raw = new Raw { index = i, generation = generation };
        return *(H*) &raw;
    }

    public void free(H handle)
    {
        var h = (SlabHeader*) tryGet(handle);
        // DebugAssert throws here, before the null header would be touched.
        SUtil.DebugAssert(h != null, "free of a dead handle");
        h->allocated = false;
        // Math.Max keeps generation 0 unused after wraparound: 4294967295 + 1 wraps to 0 and
        // becomes 1.
        h->generation = Math.Max(h->generation + 1, 1);
        freeList.Add(h->index);
    }

    public T* tryGet(H handle)
    {
        Raw r = *(Raw*) &handle;
        // An index that is negative or at or beyond size gives null instead of reading past the
        // slabs.
        if (r.index < 0 || r.index >= slabs.size)
            return null;
        SlabHeader* h = header(r.index);
        // The header and the item share an address, so the header pointer is returned as the item.
        return h->allocated && h->generation == r.generation ? (T*) h : null;
    }

    public void save(BinaryWriter w)
    {
        // Layout: size, free-list count and entries, then size raw items, including freed ones
        // with their headers.
        w.Write(slabs.size);
        w.Write(freeList.Count);
        foreach (int i in freeList)
            w.Write(i);
        for (int i = 0; i < slabs.size; ++i)
            w.Write(new ReadOnlySpan<byte>(slabs.get(i), sizeof(T)));
    }

    /// <summary>
    /// Must be read from the position where save wrote this store, in the same field order.
    /// </summary>
    public void load(BinaryReader r)
    {
        int size = r.ReadInt32();
        freeList.Clear();
        for (int n = r.ReadInt32(); n > 0; --n)
            freeList.Add(r.ReadInt32());
        // Items beyond the saved size are freed (their generation moves on).
        for (int i = size; i < slabs.size; ++i)
        {
            if (header(i)->allocated)
            {
                header(i)->allocated = false;
                // When allocate later grows into these slots it starts from this raised
                // generation, so handles from before the load stay dead.
                header(i)->generation++;
            }
        }
        slabs.reserve(size);
        slabs.size = size;
        for (int i = 0; i < size; ++i)
            r.Read(new Span<byte>(slabs.get(i), sizeof(T)));
    }
}

public unsafe class World
{
    public Store<Prop, PropHandle> props = new Store<Prop, PropHandle>();
    public Store<Node, NodeHandle> nodes = new Store<Node, NodeHandle>();
    public Store<ConnectionPoint, ConnectionPointHandle> connectionPoints = new Store<ConnectionPoint, ConnectionPointHandle>();
    public WorldData data;

    /// <summary>
    /// Same lookup as tryGet, so a stale handle gives null here too.
    /// </summary>
    public Prop* get(PropHandle h) => props.tryGet(h);
    public Prop* tryGet(PropHandle h) => props.tryGet(h);

    /// <summary>
    /// Also gives null when the handle is live but the prop is of another prototype.
    /// </summary>
    public Prop* tryGet(PropHandle h, PropPrototypeId id)
    {
        Prop* p = props.tryGet(h);
        return p != null && p->prototypeId == id ? p : null;
    }

    public Node* get(NodeHandle h) => nodes.tryGet(h);
    public Node* tryGet(NodeHandle h) => nodes.tryGet(h);
    public ConnectionPoint* get(ConnectionPointHandle h) => connectionPoints.tryGet(h);
    public ConnectionPoint* tryGet(ConnectionPointHandle h) => connectionPoints.tryGet(h);

    public byte[] save()
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        // WorldData is saved as its raw bytes, so all of its fields must stay unmanaged and its
        // layout unchanged for old saves to load.
        fixed (WorldData* d = &data)
            w.Write(new ReadOnlySpan<byte>(d, sizeof(WorldData)));
        props.save(w);
        nodes.save(w);
        connectionPoints.save(w);
        return stream.ToArray();
    }

    /// <summary>
    /// Expects exactly the layout save produces; the stores load in place, so pointers into slots
    /// that remain keep pointing at the same memory.
    /// </summary>
    public void load(byte[] bytes)
    {
        var r = new BinaryReader(new MemoryStream(bytes));
        fixed (WorldData* d = &data)
            r.Read(new Span<byte>(d, sizeof(WorldData)));
        props.load(r);
        nodes.load(r);
        connectionPoints.load(r);
    }

    public void update()
    {
        // The tick rises before PropLogic.tick, so the first update runs at tick 1.
        data.currentTick++;
        PropLogic.tick(this);
    }
}
