/*
 * Simulation rules for props. setupProp and destroyProp allocate and free a prop's nodes and
 * connection points from its prototype, and tick runs one simulation step. tick clears all fluids
 * and satisfaction, then spreads fluids from sources, machine outputs and pass-through nodes
 * across connections until nothing changes. After that it advances item makers and folds upgraded
 * research props into the world's research flags. Recipes sit in a static array indexed by each
 * maker's recipeIndex.
 */
using Entities;

public static unsafe class PropLogic
{
    public struct RecipePrototype
    {
        public FluidPrototypeId input;
        public InventoryItemPrototypeId output;
        public int maxStored;
        public int ticksPerItem;
    }

    public static class RecipePrototypes
    {
        public static RecipePrototype[] recipes;
    }

    // Allocates the prop's nodes and connection points from its prototype.
    public static void setupProp(World world, Prop* prop)
    {
        // prototypeId must already be set, since node and point counts come from the prototype;
        // each node and point records its owner and index.
        var proto = PropPrototypes.instance[prop->prototypeId];
        prop->nodeCount = proto.nodes.Length;
        for (int n = 0; n < proto.nodes.Length; ++n)
        {
            NodeHandle nh = world.nodes.allocate();
            prop->nodes[n] = nh;
            Node* node = world.get(nh);
            node->owner = prop->getHandleToSelf();
            node->indexInOwner = n;
            node->connectionPointCount = proto.nodes[n].points.Length;
            for (int i = 0; i < node->connectionPointCount; ++i)
            {
                ConnectionPointHandle ch = world.connectionPoints.allocate();
                node->connectionPoints[i] = ch;
                ConnectionPoint* cp = world.get(ch);
                cp->owner = nh;
                cp->indexInOwner = i;
                cp->PointPrototype = proto.nodes[n].points[i];
            }
        }
    }

    // Cuts the prop's connections and frees its points, nodes and the prop itself.
    public static void destroyProp(World world, PropHandle handle)
    {
        Prop* prop = world.get(handle);
        for (int n = 0; n < prop->nodeCount; ++n)
        {
            Node* node = world.get(prop->getNode(n));
            for (int i = 0; i < node->connectionPointCount; ++i)
            {
                ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
                // The partner's link is cleared first, so the surviving point keeps no handle to a
                // freed one.
                ConnectionPoint* other = world.tryGet(cp->connectedTo);
                if (other != null)
                    other->connectedTo = default;
                world.connectionPoints.free(node->getConnectionPoint(i));
            }
            world.nodes.free(prop->getNode(n));
        }
        world.props.free(handle);
    }

    static bool fill(ConnectionPoint* cp, FluidPrototypeId fluid)
    {
        // Only an empty point takes a fluid, and None never counts as a change, so a point keeps
        // the first fluid that reaches it within a tick.
        if (fluid == FluidPrototypeId.None || cp->currentItemType != FluidPrototypeId.None)
            return false;
        cp->currentItemType = fluid;
        return true;
    }

    // One tick of the rules (world.update).
    public static void tick(World world)
    {
        var points = world.connectionPoints.slabs;
        var nodes = world.nodes.slabs;
        var props = world.props.slabs;
        // Every slot is reset, allocated or not; the propagation loop below skips unallocated
        // nodes.
        for (int i = 0; i < points.size; ++i)
            points.get(i)->currentItemType = FluidPrototypeId.None;
        for (int i = 0; i < nodes.size; ++i)
            nodes.get(i)->satisfied = false;

        // Fluids only spread into empty points and nodes only become satisfied, so this ends.
        bool changed = true;
        while (changed)
        {
            changed = false;
            for (int n = 0; n < nodes.size; ++n)
            {
                Node* node = nodes.get(n);
                if (!node->slabHeader.allocated)
                    continue;
                Prop* prop = world.get(node->owner);
                NodeKind kind = PropPrototypes.instance[prop->prototypeId].nodes[node->indexInOwner].kind;
                // A machine output emits only while node 0 of the same prop is satisfied. That can
                // become true later in a pass, which is one reason the loop repeats until it
                // settles.
                bool emit = kind == NodeKind.Source || kind == NodeKind.MachineOutput && world.get(prop->getNode(0))->satisfied;
                var passed = FluidPrototypeId.None;
                // A pass-through node takes the first non-empty fluid among its points, by index,
                // and offers it to all of its points.
                for (int i = 0; i < node->connectionPointCount && kind == NodeKind.PassThrough && passed == FluidPrototypeId.None; ++i)
                    passed = world.get(node->getConnectionPoint(i))->currentItemType;

                int inputs = 0, fed = 0;
                for (int i = 0; i < node->connectionPointCount; ++i)
                {
                    ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
                    ref PointPrototype proto = ref cp->PointPrototype;
                    changed |= fill(cp, emit && proto.type == ConnectionPointType.Output ? proto.staticItemType : passed);
                    ConnectionPoint* other = world.tryGet(cp->connectedTo);
                    // Fluid crosses a connection only into a point whose prototype is an input.
                    if (other != null && other->PointPrototype.type == ConnectionPointType.Input)
                        changed |= fill(other, cp->currentItemType);

                    if (proto.type == ConnectionPointType.Input)
                    {
                        // proto is a ref into the point, so this writes the recipe's input into
                        // the point's own prototype copy on every tick.
                        if (prop->prototypeId == PropPrototypeId.PipeMaker) // its input follows the selected recipe
                            proto.staticItemType = RecipePrototypes.recipes[prop->data.itemMaker.recipeIndex].input;
                        inputs++;
                        fed += proto.staticItemType != FluidPrototypeId.None && cp->currentItemType == proto.staticItemType ? 1 : 0;
                    }
                }
                // A node with no input points is never satisfied. Example: two inputs with only
                // one holding its required fluid give fed 1 of 2, so false.
                bool satisfied = inputs > 0 && fed == inputs;
                changed |= satisfied != node->satisfied;
                node->satisfied = satisfied;
            }
        }

        ref ResearchData research = ref world.data.researchData;
        for (int i = 0; i < props.size; ++i)
        {
            Prop* p = props.get(i);
            if (!p->slabHeader.allocated)
                continue;
            switch (p->prototypeId)
            {
                case PropPrototypeId.PipeMaker:
                {
                    ref var maker = ref p->data.itemMaker;
                    var recipe = RecipePrototypes.recipes[maker.recipeIndex];
                    // The checks short-circuit, so progress counts only while the input node is
                    // satisfied and storage is below maxStored. Example: with ticksPerItem 3, the
                    // third such tick stores an item and resets progress to 0.
                    if (world.get(p->getNode(0))->satisfied && maker.storedCount < recipe.maxStored && ++maker.progress >= recipe.ticksPerItem)
                    {
                        maker.progress = 0;
                        maker.storedCount++;
                    }
                    break;
                }
                // These flags are only ORed in, so nothing here clears a flag once it is set.
                case PropPrototypeId.ResearchNodeUnlockPipes: research.pipes |= p->getUpgraded(0); break;
                case PropPrototypeId.ResearchNodeUnlockPlatforms: research.platforms |= p->getUpgraded(0); break;
                case PropPrototypeId.ResearchNodeUnlockMachineMoving: research.machineMoving |= p->getUpgraded(0); break;
                case PropPrototypeId.ResearchNodeUnlockDisintegratorTool: research.disintegrationTool |= p->getUpgraded(0); break;
            }
        }
    }
}
