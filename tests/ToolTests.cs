/*
 * Tests the building tools in two ways. The scene tests unlock one research flag, pick the tool
 * with toolbar key 2, then aim and click, judging UI prompts, dump line counts, inventory and
 * behaviour state. The World tests build a bare World, apply single actions and compare whole save
 * bytes or read prop fields through pointers, which is why the class is unsafe.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using P = PropPrototypeId;
using F = FluidPrototypeId;
using I = InventoryItemPrototypeId;

public unsafe class ToolTests
{
    // starts the scene, sets a research flag and picks the tool it adds (toolbar key 2)
    static void Tool(System.Action<World> unlock)
    {
        Game.Start();
        Game.Type("frames 1");
        unlock(Game.world);
        Game.Type("frames 1; key Alpha2; frames 1");
    }

    // aims at a point and gives the UI; then presses mouse button b
    static string Aim(string p, int b = -1) => Game.Type($"aim {p}; frames 1; ui" + (b < 0 ? "" : $"; click {b}; frames 2"));
    /// <summary>
    /// A pattern ending in " (" matches only a name followed directly by its position, so child
    /// paths below that object are not counted.
    /// </summary>
    static int N(string w) => Game.Type("scene").Split('\n').Count(l => l.Contains(w));
    static int Inv(I i) => Game.world.data.inventory.getCount(i);

    [Fact]
    public void Pipes()
    {
        Tool(w => w.data.researchData.pipes = true);
        Assert.Contains("LMB: start pipe", Aim("-4 0.25 -2.3", 0));
        Assert.Contains("LMB: connect pipe", Aim("-4 0.25 -1.7", 0));
        Assert.Equal(1, N("Pipe(Clone)"));
        Aim("-4 0.25 -0.3", 0);
        Assert.Contains("LMB: place pipe", Aim("-2 0 0", 0));
        Assert.Equal(1, N("Sphere(Clone) ("));
        Assert.Equal(2, N("Pipe(Clone)"));
        Assert.Contains("RMB: remove pipe", Aim("-4 0.25 -2.3", 1));
        Assert.Equal(1, N("Pipe(Clone)"));
        // from the other source, walk 21 along +x and end on the floor, a clear path 24 long
        Aim("4 0.25 2.3", 0);
        Game.Type("aim 10 1.6 0; frames 1; axis Vertical 1; frames 250; axis Vertical 0");
        Assert.Contains("Pipe too long", Aim("28 0 -2", 0));
        Assert.Equal(1, N("Pipe(Clone)"));
        Assert.Equal(1, N("Sphere(Clone) ("));
    }

    // a point's connection indicator and fluid colour; Is: what they show for fluid f
    static (bool, Color) Pt(string name)
    {
        // The owning prop's object name and the point's name are joined, as in "DoorSingle(Clone)"
        // plus "Input0".
        var b = Object.FindObjectsOfType<ConnectionPointBody>().First(b => b.owner.owner.name + b.name == name);
        var k = new MaterialPropertyBlock();
        b.fluidRenderer.GetPropertyBlock(k, 0);
        return (((MeshEnableIndicator) b.connectedIndicator).target.enabled, k.GetVector("_EmissionColor"));
    }
    /// <summary>
    /// The indicator is expected on for any fluid above 0, with an emission of twice the fluid
    /// colour. For example, (0.2, 0.5, 0.1) is expected as (0.4, 1.0, 0.2) with alpha 1.
    /// </summary>
    static (bool, Color) Is(F f)
    {
        var c = FluidPrototypes.instance[f].color;
        return (f > 0, new Color(c.r * 2, c.g * 2, c.b * 2));
    }

    [Fact]
    public void Fluids()
    {
        Tool(w => w.data.researchData.pipes = true);
        const string door = "scene DoorSingle(Clone)/DoorAnim", d = "DoorSingle(Clone)Input0";
        Assert.Contains("DoorLeaf", Game.Type("frames 6; " + door));
        Assert.Equal(Is(F.None), Pt(d));
        // SourceFlux -> Reducer -> DoorSingle; the other SourceFlux -> PipeMaker
        foreach (var p in new[] { "-4 0.25 -2.3", "-4 0.25 -1.7", "-4 0.25 -0.3", "-4 0.25 0.3", "4 0.25 2.3", "4 0.25 1.7" })
            Aim(p, 0);
        // After 150 frames the leaf is gone, the door input holds Essence and the Reducer input
        // holds Flux, so the Reducer turned Flux into Essence on the way.
        Game.Type("frames 150");
        Assert.DoesNotContain("DoorLeaf", Game.Type(door));
        Assert.Equal(Is(F.Essence), Pt(d));
        Assert.Equal(Is(F.Flux), Pt("Reducer(Clone)Input0"));
        Assert.Equal(2, Object.FindObjectOfType<StackOutputSlot>().amount);
    }

    [Fact]
    public void Platforms()
    {
        Tool(w => w.data.researchData.platforms = true);
        const string pl = "Platform(Clone) (";
        Assert.Contains("LMB: start platform", Aim("0 0 -2", 0));
        Assert.Contains("LMB: place platform", Aim("0 0 2", 0));
        Assert.Equal(2, N(pl));
        Aim("2 0 -2", 0);
        // An end at (0, 0, 14) from (2, 0, -2) is refused as too long. RMB then cancels, and the
        // count stays at two.
        Assert.Contains("Segment too long", Aim("0 0 14", 0));
        Assert.Contains("RMB: cancel platform", Aim("0 0 14", 1));
        Assert.Contains("LMB: start platform", Aim("0 0 14"));
        Assert.Equal(2, N(pl));
        Assert.Contains("LMB: extend platform", Aim("0 0.1 2", 0));
        // range 30 -> 5: a floating segment 5 ahead
        Game.Type("axis Mouse ScrollWheel -1; frames 25; axis Mouse ScrollWheel 0");
        Aim("0 2 3", 0);
        Assert.Contains("Platform(Clone) (0.00, 2.26, 4.96)", Game.Type("scene Platform"));
        Aim("0 2.26 4.96", 0);
        Assert.Contains("Next segment must be grounded", Aim("0 4 3", 0));
        Assert.Equal(3, N(pl));
        Assert.Contains("LMB: connect platform", Aim("0 0.1 -2", 0));
        Assert.DoesNotContain("extend", Aim("0 2.26 4.96"));
        Assert.Contains("RMB: delete platform", Aim("0 0.1 2", 1));
        Assert.Equal(2, N(pl));
        Assert.Contains("LMB: extend platform", Aim("0 0.1 -2"));
    }

    [Fact]
    public void MoveMachine()
    {
        Tool(w => w.data.researchData.machineMoving = true);
        Assert.Contains("LMB: pick up Reducer", Aim("-4 0.5 -1", 0));
        Assert.Contains("LMB: place", Aim("-2 0 -2", 0));
        Assert.Contains("Reducer(Clone) (-2.00, 0.00, -2.00)", Game.Type("scene Reducer"));
        // carried and aimed at itself, it goes onto the floor behind it
        Aim("-2 0.5 -2", 0);
        Assert.Contains("LMB: place", Aim("-2 0.5 -2", 0));
        // The regex leaves the hundredths free, so (-2.37, 0.00, -2.41) passes, while y must stay
        // 0.
        Assert.Matches(@"Reducer\(Clone\) \(-2\.\d\d, 0\.00, -2\.\d\d\)", Game.Type("scene Reducer"));
    }

    [Fact]
    public void Disintegrate()
    {
        Tool(w => w.data.researchData.disintegrationTool = true);
        // The junk at x -1 costs Scrap the player lacks, so this click does nothing. The one at x
        // 1 yields one Scrap, which then pays for the first, giving a Red Slate.
        string ui = Aim("-1 0.5 -4", 0);
        Assert.Contains("Cost: Scrap", ui);
        Assert.Contains("Needs Scrap", ui);
        Assert.Equal(2, N("JunkObject(Clone) ("));
        Assert.Contains("LMB: disintegrate", Aim("1 0.5 -4", 0));
        Assert.Equal(1, Inv(I.Scrap));
        Aim("-1 0.5 -4", 0);
        Assert.Equal((0, 1), (Inv(I.Scrap), Inv(I.RedSlate)));
        Assert.Equal(0, N("JunkObject(Clone) ("));
    }

    static World W()
    {
        SystemInit.init();
        return new World();
    }
    /// <summary>
    /// Queues one action in a fresh manager and applies it to the world at once, with no frame run.
    /// </summary>
    static void Do<T>(World w, T d) where T : unmanaged
    {
        var m = new InputActionManager();
        m.add(d);
        InputActionManager.apply(w, m.inputActions);
    }
    static void Link(World w, ConnectionPoint* a, ConnectionPoint* b) => Do(w, new ConnectPointsData { a = new(a), b = new(b) });
    static void Plat(World w, PlatformPointNetworkIdentifier a, PlatformPointNetworkIdentifier b) => Do(w, new PlacePlatformData { start = a, end = b });
    static PlatformPointNetworkIdentifier At(float x) => new(new Vector3(x, 0, 0), true);

    [Fact]
    public void RefusedActionsChangeNothing()
    {
        var w = W();
        // The four props take slots 0 to 3, so the platform points made next are read from slots 4
        // and 5.
        Prop* r = Tests.make(w, P.ResearchNodeUnlockPipes), j = Tests.make(w, P.JunkObject), s = Tests.make(w, P.SourceFlux), m = Tests.make(w, P.Reducer);
        j->data.junk.neededItem = (byte) I.Scrap;
        Link(w, Tests.pt(w, s, 0), Tests.pt(w, m, 0));
        Plat(w, At(0), At(1));
        Prop* a = w.props.slabs.get(4), b = w.props.slabs.get(5);
        // Every action below must be refused. Comparing whole save bytes catches even a partial
        // change.
        byte[] saved = w.save();
        // Upgrading needs a Green Slate, which the inventory does not hold yet, and the junk needs
        // Scrap, which it lacks too.
        Do(w, new SetPropUpgradeSlotData { prop = new(r), upgraded = true });
        Do(w, new SetPropUpgradeSlotData { prop = new(r) });
        Do(w, new DisintegrateData { prop = new(j) });
        Link(w, Tests.pt(w, m, 1), Tests.pt(w, s, 0));
        Link(w, Tests.pt(w, m, 1), Tests.pt(w, m, 1));
        Do(w, new PlaceIntermediatePipeSphereData { from = new(Tests.pt(w, s, 0)) });
        Plat(w, new(a), At(2));
        Plat(w, At(2), new(b));
        Assert.Equal(saved, w.save());

        // Once a Green Slate is held, the upgrade uses it up, and removing the upgrade gives it
        // back.
        w.data.inventory.add(I.GreenSlate, 1);
        Do(w, new SetPropUpgradeSlotData { prop = new(r), upgraded = true });
        Assert.True(r->getUpgraded(0) && w.data.inventory.getCount(I.GreenSlate) == 0);
        Do(w, new SetPropUpgradeSlotData { prop = new(r) });
        Assert.True(!r->getUpgraded(0) && w.data.inventory.getCount(I.GreenSlate) == 1);
    }

    [Fact]
    public void RemovalsUnlinkAndFree()
    {
        var w = W();
        Plat(w, At(0), At(1));
        // Extending from b adds c in slot 2, making the chain a, b, c.
        Prop* a = w.props.slabs.get(0), b = w.props.slabs.get(1);
        Plat(w, new(b), At(2));
        Prop* c = w.props.slabs.get(2), s = Tests.make(w, P.SourceFlux), m = Tests.make(w, P.Reducer);
        Link(w, Tests.pt(w, s, 0), Tests.pt(w, m, 0));
        PropHandle ph = m->getHandleToSelf();
        NodeHandle nh = m->getNode(0);
        ConnectionPointHandle ch = Tests.pt(w, m, 0)->getHandleToSelf();
        Do(w, new DeletePropData { prop = new(b) });
        Do(w, new DeletePropData { prop = new(m) });
        // Deleting b must clear both neighbours' links, and deleting the Reducer must clear the
        // source's connectedTo.
        Assert.Equal((default, default, default), (a->data.platform.next, c->data.platform.previous, Tests.pt(w, s, 0)->connectedTo));
        byte[] saved = w.save();
        Plat(w, new(a), new(a));
        Assert.Equal(saved, w.save());
        Plat(w, new(a), new(c));
        Assert.Equal(c->getHandleToSelf(), a->data.platform.next);

        // a placed prop takes the freed slots; the old handles stay dead
        Do(w, new PlacePropData { propPrototypeId = P.Reducer, position = new Vec3f(1, 2, 3) });
        Prop* n = w.props.slabs.get(ph.index);
        Assert.True(n->slabHeader.allocated && n->prototypeId == P.Reducer && n->position.Equals(new Vec3f(1, 2, 3)));
        // The new Reducer reuses the old slot, so tryGet must tell the stale prop, node and point
        // handles from the new occupant.
        Assert.True(w.tryGet(ph) == null && w.tryGet(nh) == null && w.tryGet(ch) == null);
        // Deleting through the stale handle must leave n in place, since linking to n still works
        // afterwards.
        Do(w, new DeletePropData { prop = new() { handle = ph } });
        Link(w, Tests.pt(w, s, 0), Tests.pt(w, n, 0));
        Assert.Equal(Tests.pt(w, n, 0)->getHandleToSelf(), Tests.pt(w, s, 0)->connectedTo);
    }

    [Fact]
    public void FluidRules()
    {
        var w = W();
        Prop* f = Tests.make(w, P.SourceFlux), x = Tests.make(w, P.SourceMatter), r = Tests.make(w, P.Reducer), pm = Tests.make(w, P.PipeMaker);
        // Matter feeds point 0 and flux feeds point 1. After 90 updates node 0 is unsatisfied,
        // point 1 holds no fluid and the unlinked PipeMaker has stored nothing.
        Link(w, Tests.pt(w, x, 0), Tests.pt(w, r, 0));
        Link(w, Tests.pt(w, f, 0), Tests.pt(w, r, 1));
        for (int i = 0; i < 90; ++i)
            w.update();
        Assert.False(w.get(r->getNode(0))->satisfied);
        Assert.Equal(F.None, Tests.pt(w, r, 1)->currentItemType);
        Assert.Equal(0, pm->data.itemMaker.storedCount);

        // flux enters a sphere by its last point and leaves by the others, to a Reducer
        Prop* f2 = Tests.make(w, P.SourceFlux), sp = Tests.make(w, P.IntermediatePipeSphere), r2 = Tests.make(w, P.Reducer);
        // A single update is enough for Essence to show at r2's point 1 and Flux at the sphere's
        // unlinked points 0 and 2.
        Link(w, Tests.pt(w, f2, 0), Tests.pt(w, sp, 0, 3));
        Link(w, Tests.pt(w, sp, 0, 1), Tests.pt(w, r2, 0));
        w.update();
        Assert.Equal(F.Essence, Tests.pt(w, r2, 1)->currentItemType);
        Assert.Equal(F.Flux, Tests.pt(w, sp, 0, 0)->currentItemType);
        Assert.Equal(F.Flux, Tests.pt(w, sp, 0, 2)->currentItemType);
    }
}
