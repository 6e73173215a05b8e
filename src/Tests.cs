/*
 * Runs scripted world scenarios outside play. Each check builds its own World, creates props
 * through make and links connection points directly. It then advances with update and asserts the
 * outcome with ReleaseAssert, which throws on failure. testsMain loads the prototypes first and
 * then runs the named checks in the order given, or all of them when no names are given. The first
 * failure or unknown name stops the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static SUtil;
using P = PropPrototypeId;

// The game's own checks of its world rules: `-- run_tests [NAME...]`.
public static unsafe class Tests
{
    /// <summary>
    /// allocate zeroes the slot, so if the id were not written before setupProp, setupProp would
    /// see SourceFlux, the value 0.
    /// </summary>
    public static Prop* make(World w, P id)
    {
        Prop* p = w.get(w.props.allocate());
        p->prototypeId = id;
        PropLogic.setupProp(w, p);
        return p;
    }

    /// <summary>
    /// Looks up connection point i of the prop's node n. Neither lookup is checked for null, so
    /// both must exist.
    /// </summary>
    public static ConnectionPoint* pt(World w, Prop* p, int n, int i = 0) => w.get(w.get(p->getNode(n))->getConnectionPoint(i));
    static bool sat(World w, Prop* p) => w.get(p->getNode(0))->satisfied;
    /// <summary>
    /// Links both ends to each other in one tuple assignment, each end taking the other's own
    /// handle.
    /// </summary>
    static void connect(ConnectionPoint* a, ConnectionPoint* b) => (a->connectedTo, b->connectedTo) = (b->getHandleToSelf(), a->getHandleToSelf());

    /// <summary>
    /// The source feeds the pass-through's second point, and the door is linked to the
    /// pass-through's first point only in the second step, so both the unfed and the fed door are
    /// checked. The world is returned for reuse by saveLoad.
    /// </summary>
    static World sourceToDoor()
    {
        var w = new World();
        Prop* s = make(w, P.SourceSpark), pass = make(w, P.PipePassThrough), d = make(w, P.DoorSingle);
        connect(pt(w, s, 0), pt(w, pass, 0, 1));
        w.update();
        ReleaseAssert(!sat(w, d), "unfed door open");
        connect(pt(w, pass, 0), pt(w, d, 0));
        w.update();
        ReleaseAssert(sat(w, d), "fed door closed");
        return w;
    }

    static readonly Dictionary<string, Action> checks = new Dictionary<string, Action> {
        ["sourceToDoor"] = () => sourceToDoor(),
        ["pipeMakerProduces"] = () => {
            var w = new World();
            Prop* p = make(w, P.PipeMaker);
            connect(pt(w, make(w, P.SourceFlux), 0), pt(w, p, 0));
            // Recipe 0 makes an item every 60 ticks and stores at most 5, so the loop runs 60 × 7
            // = 420 updates, two items past the cap, and expects the count to stop at 5.
            var r = PropLogic.RecipePrototypes.recipes[0];
            for (int i = 0; i < r.ticksPerItem * (r.maxStored + 2); ++i)
                w.update();
            ReleaseAssertEqual(p->data.itemMaker.storedCount, r.maxStored);
        },
        ["research"] = () => {
            var w = new World();
            Prop* p = make(w, P.ResearchNodeUnlockPipes);
            // Filling and then emptying slot 0 checks that the pipes flag stays set after the item
            // is removed, and that platforms stays off.
            p->setUpgraded(0, true);
            w.update();
            p->setUpgraded(0, false);
            w.update();
            ReleaseAssert(w.data.researchData.pipes && !w.data.researchData.platforms, "research flag");
        },
        ["collect"] = () => {
            var w = new World();
            Prop* p = make(w, P.CollectableItem);
            p->data.collectable.givenItem = (byte) InventoryItemPrototypeId.BlueSlate;
            var m = new InputActionManager();
            m.add(new CollectCollectableData { prop = new PropNetworkIdentifier(p) });
            // Goes through the same apply used for queued input, then expects one Blue Slate in
            // the inventory and the prop's handle to be dead.
            InputActionManager.apply(w, m.inputActions);
            ReleaseAssert(w.data.inventory.getCount(InventoryItemPrototypeId.BlueSlate) == 1 && w.tryGet(p->getHandleToSelf()) == null, "not collected");
        },
        ["saveLoad"] = () => {
            // Destroys prop 0 and adds a Platform after saving, then loads. The reload must give
            // back identical bytes, and the door, the third prop allocated and so at slot 2, must
            // be fed again.
            World w = sourceToDoor();
            byte[] saved = w.save();
            PropLogic.destroyProp(w, w.props.slabs.get(0)->getHandleToSelf());
            make(w, P.Platform);
            w.load(saved);
            ReleaseAssert(w.save().SequenceEqual(saved) && sat(w, w.props.slabs.get(2)), "not restored");
        },
    };

    public static void testsMain(string[] names)
    {
        SystemInit.init();
        foreach (string name in names.Length > 0 ? names : checks.Keys.ToArray())
        {
            // An unknown name throws before any later name runs; the names before it have already
            // passed.
            if (!checks.TryGetValue(name, out Action check))
                throw new Exception("unknown test: " + name);
            check();
            Debug.Log("PASS " + name);
        }
    }
}
