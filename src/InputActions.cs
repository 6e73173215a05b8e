/*
 * Queues player input actions as fixed-size tagged unions and applies them to a World. add stores
 * a data struct in a new action whose type tag comes from the struct's position in the types
 * table; apply runs queued actions in order and empties the list, while Client takes actions off
 * the same list to send them instead. Each action resolves its network identifiers to pointers,
 * returns without change when a target is missing or a condition fails, and otherwise edits props,
 * points and the world's inventory. Helpers place props, unlink platforms and connect points in
 * both directions.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// One payload per action kind, each stored at byte offset 4 of InputAction.
/// </summary>
public struct CollectCollectableData { public PropNetworkIdentifier prop; }
public struct SetPropUpgradeSlotData { public PropNetworkIdentifier prop; public int index; public bool upgraded; }
public struct DisintegrateData { public PropNetworkIdentifier prop; }
public struct PlacePropData { public PropPrototypeId propPrototypeId; public Vec3f position; public Vec3f eulerRotation; }
public struct DeletePropData { public PropNetworkIdentifier prop; }
public struct SelectRecipeData { public PropNetworkIdentifier prop; public int newRecipeIndex; }
public struct MovePropData { public PropNetworkIdentifier prop; public Vec3f position; public Vec3f eulerRotation; }
public struct ConnectPointsData { public ConnectionPointNetworkIdentifier a, b; }
public struct DisconnectPointData { public ConnectionPointNetworkIdentifier point; }
public struct PlaceIntermediatePipeSphereData { public ConnectionPointNetworkIdentifier from; public Vec3f position; }
public struct PlacePlatformData { public PlatformPointNetworkIdentifier start, end; }
public struct TakeStoredItemsData { public PropNetworkIdentifier prop; }

/// <summary>
/// None is 0, so a zeroed action has no type; the other members follow the order of the types table
/// in InputActionManager, which add relies on.
/// </summary>
public enum InputActionType
{
    None, CollectCollectable, SetPropUpgradeSlot, Disintegrate, PlaceProp, DeleteProp, SelectRecipe,
    MoveProp, ConnectPoints, DisconnectPoint, PlaceIntermediatePipeSphere, PlacePlatform, TakeStoredItems
}

// Tagged union; travels as raw bytes in network packets.
[StructLayout(LayoutKind.Explicit, Size = ClientToServerPacket.ACTION_SIZE)]
public struct InputAction
{
    /// <summary>
    /// The type tag takes the first four bytes and every payload overlaps from offset 4, so only
    /// the payload matching type is meaningful.
    /// </summary>
    [FieldOffset(0)] public InputActionType type;
    [FieldOffset(4)] public CollectCollectableData collectCollectable;
    [FieldOffset(4)] public SetPropUpgradeSlotData setPropUpgradeSlot;
    [FieldOffset(4)] public DisintegrateData disintegrate;
    [FieldOffset(4)] public PlacePropData placeProp;
    [FieldOffset(4)] public DeletePropData deleteProp;
    [FieldOffset(4)] public SelectRecipeData selectRecipe;
    [FieldOffset(4)] public MovePropData moveProp;
    [FieldOffset(4)] public ConnectPointsData connectPoints;
    [FieldOffset(4)] public DisconnectPointData disconnectPoint;
    [FieldOffset(4)] public PlaceIntermediatePipeSphereData placeIntermediatePipeSphere;
    [FieldOffset(4)] public PlacePlatformData placePlatform;
    [FieldOffset(4)] public TakeStoredItemsData takeStoredItems;
}

public unsafe class InputActionManager
{
    /// <summary>
    /// Actions wait here until apply runs them or Client sends them.
    /// </summary>
    public List<InputAction> inputActions = new List<InputAction>();

    // Size is a minimum: a larger member would grow the struct past what packets hold.
    static InputActionManager() { SUtil.ReleaseAssertEqual(sizeof(InputAction), ClientToServerPacket.ACTION_SIZE); }

    /// <summary>
    /// Index i here corresponds to InputActionType value i + 1.
    /// </summary>
    static readonly System.Type[] types = {
        typeof(CollectCollectableData), typeof(SetPropUpgradeSlotData), typeof(DisintegrateData), typeof(PlacePropData),
        typeof(DeletePropData), typeof(SelectRecipeData), typeof(MovePropData), typeof(ConnectPointsData),
        typeof(DisconnectPointData), typeof(PlaceIntermediatePipeSphereData), typeof(PlacePlatformData), typeof(TakeStoredItemsData)
    };

    // T must be one of the data types above, in the order of InputActionType.
    public void add<T>(T d) where T : unmanaged
    {
        // PlacePropData is at index 3, giving type 4, PlaceProp. A type not in the table gives
        // IndexOf -1 and so None, which the assert rejects.
        var a = new InputAction { type = (InputActionType)(System.Array.IndexOf(types, typeof(T)) + 1) };
        SUtil.ReleaseAssert(a.type != InputActionType.None, typeof(T).Name);
        *(T*)((byte*)&a + 4) = d;
        inputActions.Add(a);
    }

    public static void apply(World world, List<InputAction> actions)
    {
        // Actions run in the order queued, so each sees the effects of the ones before it.
        foreach (var a in actions)
            apply(world, a);
        actions.Clear();
    }

    // An action does nothing when its target is gone or a rule refuses it.
    static void apply(World world, InputAction a)
    {
        // inv refers into the world, so adds and takes change the world's inventory directly.
        ref Inventory inv = ref world.data.inventory;
        switch (a.type)
        {
            case InputActionType.CollectCollectable:
            {
                // Collecting gives one of the item named in the prop's collectable data, then
                // destroys the prop.
                Prop* p = a.collectCollectable.prop.tryGet(world);
                if (p == null) return;
                inv.add((InventoryItemPrototypeId)p->data.collectable.givenItem, 1);
                PropLogic.destroyProp(world, p->getHandleToSelf());
                break;
            }
            case InputActionType.SetPropUpgradeSlot:
            {
                var d = a.setPropUpgradeSlot;
                Prop* p = d.prop.tryGet(world);
                // Nothing changes when the slot already has the requested state. Removing an
                // upgrade returns its item; adding one needs that item, and if the inventory lacks
                // it the action stops before the bit is set.
                if (p == null || p->getUpgraded(d.index) == d.upgraded) return;
                var item = PropPrototypes.instance[p->prototypeId].upgradeSlots[d.index].itemType;
                if (!d.upgraded)
                    inv.add(item, 1);
                else if (!inv.tryTake(item, 1))
                    return;
                p->setUpgraded(d.index, d.upgraded);
                break;
            }
            case InputActionType.Disintegrate:
            {
                Prop* p = a.disintegrate.prop.tryGet(world);
                if (p == null) return;
                var needed = (InventoryItemPrototypeId)p->data.junk.neededItem;
                // A needed item of None costs nothing; otherwise one is taken first and the action
                // stops if it is missing.
                if (needed != InventoryItemPrototypeId.None && !inv.tryTake(needed, 1)) return;
                inv.add((InventoryItemPrototypeId)p->data.junk.givenItem, 1);
                PropLogic.destroyProp(world, p->getHandleToSelf());
                break;
            }
            case InputActionType.PlaceProp:
                placeProp(world, a.placeProp.propPrototypeId, a.placeProp.position, a.placeProp.eulerRotation);
                break;
            case InputActionType.DeleteProp:
            {
                Prop* p = a.deleteProp.prop.tryGet(world);
                if (p == null) return;
                var h = p->getHandleToSelf();
                // Neighbouring platforms drop this one's handle from their next and previous
                // before it is destroyed.
                if (p->prototypeId == PropPrototypeId.Platform)
                {
                    unlink(world, p->data.platform.next, h);
                    unlink(world, p->data.platform.previous, h);
                }
                PropLogic.destroyProp(world, h);
                break;
            }
            case InputActionType.SelectRecipe:
            {
                // Only a PipeMaker prop is accepted; a new recipe resets progress and sets the
                // stored count to zero without giving those items to the inventory.
                Prop* p = world.tryGet(a.selectRecipe.prop.handle, PropPrototypeId.PipeMaker);
                if (p == null) return;
                p->data.itemMaker.recipeIndex = a.selectRecipe.newRecipeIndex;
                p->data.itemMaker.progress = 0;
                p->data.itemMaker.storedCount = 0;
                break;
            }
            case InputActionType.MoveProp:
            {
                Prop* p = a.moveProp.prop.tryGet(world);
                if (p == null) return;
                p->position = a.moveProp.position;
                p->eulerRotation = a.moveProp.eulerRotation;
                break;
            }
            case InputActionType.ConnectPoints:
            {
                ConnectionPoint* x = a.connectPoints.a.tryGet(world), y = a.connectPoints.b.tryGet(world);
                // Both points must exist, differ and be free; otherwise nothing changes.
                if (x != null && y != null && x != y && isFree(world, x) && isFree(world, y))
                    connect(x, y);
                break;
            }
            case InputActionType.DisconnectPoint:
            {
                ConnectionPoint* x = a.disconnectPoint.point.tryGet(world);
                if (x == null) return;
                // The partner, if it still exists, is cleared too, so both ends drop the link.
                ConnectionPoint* y = world.tryGet(x->connectedTo);
                if (y != null) y->connectedTo = default;
                x->connectedTo = default;
                break;
            }
            case InputActionType.PlaceIntermediatePipeSphere:
            {
                var d = a.placeIntermediatePipeSphere;
                ConnectionPoint* from = d.from.tryGet(world);
                if (from == null || !isFree(world, from)) return;
                // The sphere is placed with no rotation.
                Prop* s = placeProp(world, PropPrototypeId.IntermediatePipeSphere, d.position, default);
                // All points of a new sphere are free: take the first.
                connect(from, world.get(world.get(s->getNode(0))->getConnectionPoint(0)));
                break;
            }
            case InputActionType.PlacePlatform:
            {
                var d = a.placePlatform;
                // Each end is either an existing platform or a position for a new one. An existing
                // start must have no next and an existing end no previous, and a platform cannot
                // link to itself. With start platform A whose next is free and an end position, a
                // new platform B is made and A.next = B, B.previous = A.
                if (d.start.isInvalid() || d.end.isInvalid()) return;
                Prop* s = null, e = null;
                if (d.start.isPlatform && ((s = d.start.u.platform.tryGet(world)) == null || world.tryGet(s->data.platform.next) != null)) return;
                if (d.end.isPlatform && ((e = d.end.u.platform.tryGet(world)) == null || world.tryGet(e->data.platform.previous) != null)) return;
                if (s != null && s == e) return;
                if (s == null) s = placePlatform(world, d.start);
                if (e == null) e = placePlatform(world, d.end);
                s->data.platform.next = e->getHandleToSelf();
                e->data.platform.previous = s->getHandleToSelf();
                break;
            }
            case InputActionType.TakeStoredItems:
            {
                Prop* p = world.tryGet(a.takeStoredItems.prop.handle, PropPrototypeId.PipeMaker);
                // Gives every stored item of the current recipe's output at once, then empties the
                // store.
                if (p == null || p->data.itemMaker.storedCount == 0) return;
                inv.add(PropLogic.RecipePrototypes.recipes[p->data.itemMaker.recipeIndex].output, p->data.itemMaker.storedCount);
                p->data.itemMaker.storedCount = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Allocates a prop in the world's props slab and sets its prototype and pose before handing it
    /// to PropLogic.setupProp.
    /// </summary>
    static Prop* placeProp(World world, PropPrototypeId id, Vec3f position, Vec3f eulerRotation)
    {
        Prop* p = world.get(world.props.allocate());
        p->prototypeId = id;
        p->position = position;
        p->eulerRotation = eulerRotation;
        PropLogic.setupProp(world, p);
        return p;
    }

    /// <summary>
    /// A platform at the identifier's position with no rotation, taking its grounded flag.
    /// </summary>
    static Prop* placePlatform(World world, PlatformPointNetworkIdentifier at)
    {
        Prop* p = placeProp(world, PropPrototypeId.Platform, at.u.position, default);
        p->data.platform.grounded = at.grounded;
        return p;
    }

    /// <summary>
    /// Clears whichever of the neighbour's links refer to self; a missing neighbour is ignored.
    /// </summary>
    static void unlink(World world, PropHandle neighbour, PropHandle self)
    {
        Prop* n = world.tryGet(neighbour);
        if (n == null) return;
        if (n->data.platform.next == self) n->data.platform.next = default;
        if (n->data.platform.previous == self) n->data.platform.previous = default;
    }

    /// <summary>
    /// A point is free when its connectedTo does not resolve to a live point.
    /// </summary>
    static bool isFree(World world, ConnectionPoint* p) => world.tryGet(p->connectedTo) == null;

    /// <summary>
    /// Links both points to each other; callers check beforehand that both are free.
    /// </summary>
    static void connect(ConnectionPoint* x, ConnectionPoint* y)
    {
        x->connectedTo = y->getHandleToSelf();
        y->connectedTo = x->getHandleToSelf();
    }
}
