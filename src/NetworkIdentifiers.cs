/*
 * Value types that name world objects by handle, so they can travel inside input actions and be
 * resolved later with tryGet against a World. PlatformPointNetworkIdentifier names either a
 * platform prop or a fixed position, and the two share storage through an explicit-layout union.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public unsafe struct PropNetworkIdentifier
{
    public PropHandle handle;

    public PropNetworkIdentifier(PropBehaviour b) { handle = b.propHandle; }
    public PropNetworkIdentifier(Prop* p) { handle = p->getHandleToSelf(); }
    public Prop* tryGet(World world) => world.tryGet(handle);
}

public unsafe struct ConnectionPointNetworkIdentifier
{
    public ConnectionPointHandle handle;

    public ConnectionPointNetworkIdentifier(ConnectionPointBody body) : this(body.tryGetConnectionPoint()) { }
    public ConnectionPointNetworkIdentifier(ConnectionPoint* p) { handle = p->getHandleToSelf(); }
    public ConnectionPoint* tryGet(World world) => world.tryGet(handle);
}

// Either an existing platform prop or a free position; default is invalid.
public unsafe struct PlatformPointNetworkIdentifier
{
    [StructLayout(LayoutKind.Explicit)]
    public struct U
    {
        /// <summary>
        /// platform and position start at the same offset, so only the member that isPlatform
        /// selects holds meaning.
        /// </summary>
        [FieldOffset(0)] public PropNetworkIdentifier platform;
        [FieldOffset(0)] public Vector3 position;
    }

    public static readonly PlatformPointNetworkIdentifier INVALID = default;

    /// <summary>
    /// Only the constructors set this, so default(PlatformPointNetworkIdentifier), INVALID
    /// included, reports isInvalid.
    /// </summary>
    private bool valid;
    public bool isPlatform;
    public bool grounded;
    public U u;

    public PlatformPointNetworkIdentifier(Prop* platform)
    {
        valid = isPlatform = true;
        grounded = platform->data.platform.grounded;
        u.platform = new PropNetworkIdentifier(platform);
    }

    public PlatformPointNetworkIdentifier(Vector3 position, bool grounded)
    {
        valid = true;
        this.grounded = grounded;
        u.position = position;
    }

    public bool isInvalid() => !valid;

    public Vector3 getPosition(World world)
    {
        if (!valid)
            return Utils.INVALID_VECTOR3;
        if (!isPlatform)
            return u.position;
        Prop* p = u.platform.tryGet(world);
        // A platform that no longer resolves gives the same invalid vector as an invalid
        // identifier.
        return p != null ? (Vector3)p->position : Utils.INVALID_VECTOR3;
    }
}
