/*
 * Builds one placeholder prefab for each non-abstract PropBehaviour subclass found by reflection
 * in that class's assembly, plus pipe, other-player and platform-hologram prefabs, all parented
 * under EngineHost.PrefabRoot and registered with EngineHost.RegisterResource. For each prop type
 * it reads the PropPrototypes entry and creates one child per node, one connection-point child per
 * point with a clickable End box, and one ItemSocket per upgrade slot. Fill then wires the fields
 * that only some behaviour kinds have. SystemInit.init is called before any prototype lookup.
 * Make, Mesh and Box are shared helpers that ExampleScene also uses through a static import, and
 * the props dictionary is what ExampleScene.Prop clones from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Entities;
using UnityEngine;

// Builds the prefabs the project's assets would hold (placeholder art) under EngineHost.PrefabRoot and registers them.
public static class ExamplePrefabs
{
    /// <summary>
    /// Assigned by Mesh to each renderer it adds.
    /// </summary>
    public static readonly Material material = new Material();
    /// <summary>
    /// Filled by Build, keyed by the prototype id each behaviour reports; a later type with the
    /// same id replaces the earlier entry.
    /// </summary>
    public static Dictionary<PropPrototypeId, PropBehaviour> props = new Dictionary<PropPrototypeId, PropBehaviour>();

    /// <summary>
    /// SetParent with worldPositionStays false makes localPosition relative to the parent. A null
    /// layer leaves the object on its default layer.
    /// </summary>
    public static GameObject Make(string name, Transform parent, Vector3 localPosition = default, string layer = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        if (layer != null)
            go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    /// <summary>
    /// Returns the renderer so callers can store it, for example as a point's fluidRenderer or an
    /// indicator's target.
    /// </summary>
    public static MeshRenderer Mesh(GameObject go)
    {
        var r = go.AddComponent<MeshRenderer>();
        r.material = material;
        return r;
    }

    /// <summary>
    /// Center and size are in the object's local space.
    /// </summary>
    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        var b = go.AddComponent<BoxCollider>();
        b.center = center;
        b.size = size;
        return b;
    }

    // a box in front of the prop (-z side, towards the player) so a ray reaches it before the prop's own box
    // (the i-th of n in a row, 0.2 apart, centred)
    static GameObject Front(string name, Transform parent, int i, int n, float y)
    {
        // The x offset centres the row; for n = 3 the offsets are -0.2, 0 and 0.2, for n = 2 they
        // are -0.1 and 0.1, and for n = 1 it is 0.
        var go = Make(name, parent, new Vector3(0.2f * (i - (n - 1) / 2f), y, -0.6f));
        Mesh(go);
        Box(go, Vector3.zero, new Vector3(0.15f, 0.15f, 0.2f));
        return go;
    }

    public static void Build()
    {
        SystemInit.init();
        Transform root = EngineHost.PrefabRoot.transform;
        // The object is first named after the type, then renamed to the prototype's name once the
        // added component reports its PropPrototypeId.
        foreach (Type type in typeof(PropBehaviour).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(PropBehaviour)) && !t.IsAbstract))
        {
            var go = Make(type.Name, root);
            var b = (PropBehaviour) go.AddComponent(type);
            var proto = PropPrototypes.instance[b.PropPrototypeId];
            go.name = proto.name;
            Mesh(go);
            // The prop's own box is a unit cube whose bottom sits at the object's origin, since
            // its center is at y 0.5.
            Box(go, new Vector3(0, 0.5f, 0), Vector3.one);
            // side[0] counts inputs and side[1] outputs placed so far; it spans all nodes of the
            // prop, so points keep stacking upward across nodes instead of restarting per node.
            int[] side = new int[2];
            for (int n = 0; n < proto.nodes.Length; ++n)
            {
                var node = Make("Node" + n, go.transform);
                node.AddComponent<NodeBody>();
                for (int p = 0; p < proto.nodes[n].points.Length; ++p)
                {
                    var pp = proto.nodes[n].points[p];
                    int s = pp.type == ConnectionPointType.Input ? 0 : 1;
                    // Inputs go to x = -0.7 and outputs to 0.7, each further point of the same
                    // kind 0.25 higher: the first input at y 0.25, the second at 0.5. The name
                    // joins the point type with its index within its node, such as Input0.
                    var point = Make(pp.type + "" + p, node.transform, new Vector3(s == 0 ? -0.7f : 0.7f, 0.25f + 0.25f * side[s]++, 0));
                    var body = point.AddComponent<ConnectionPointBody>();
                    body.connectionPointType = pp.type;
                    body.itemType = pp.staticItemType;
                    body.fluidRenderer = Mesh(point);
                    // End sits on the PipeEnd layer, the layer ExampleScene's pipe mode uses as
                    // its pipeEndLayer mask; ConnectionInteractionCollider links a hit on this box
                    // back to the point's body.
                    var end = Make("End", point.transform, default, "PipeEnd");
                    Box(end, Vector3.zero, Vector3.one * 0.2f);
                    end.AddComponent<ConnectionInteractionCollider>().body = body;
                    // The indicator drives the End's renderer and the body keeps it as
                    // connectedIndicator.
                    var indicator = point.AddComponent<MeshEnableIndicator>();
                    indicator.target = Mesh(end);
                    body.connectedIndicator = indicator;
                }
            }
            // Socket i carries upgradeIndex i and sits in a row in front of the prop at height
            // 0.8.
            var sockets = new ItemSocket[proto.upgradeSlots.Length];
            for (int i = 0; i < sockets.Length; ++i)
            {
                var s = Front("Socket" + i, go.transform, i, sockets.Length, 0.8f).AddComponent<ItemSocket>();
                s.owner = go;
                s.upgradeIndex = i;
                // The filled indicator owns an Item mesh child, and the highlight child starts
                // inactive.
                s.filledIndicator = Make("Filled", s.transform).AddComponent<ChildGameobjectEnablerIndicator>();
                Mesh(Make("Item", s.filledIndicator.transform));
                s.highlightGO = Make("Highlight", s.transform);
                s.highlightGO.SetActive(false);
                sockets[i] = s;
            }
            // Fill runs after the sockets exist because some behaviours take sockets[0] and
            // sockets[1] from this array.
            Fill(b, sockets);
            props[b.PropPrototypeId] = b;
            EngineHost.RegisterResource("Props/" + proto.name, b);
        }

        // A 0.25 by 0.25 box one unit long along z, on the Pipe layer.
        var pipe = Make("Pipe", root, default, "Pipe");
        Mesh(pipe);
        Box(pipe, Vector3.zero, new Vector3(0.25f, 0.25f, 1));
        EngineHost.RegisterResource("Pipe", pipe);

        var other = Make("OtherPlayer", root);
        Mesh(other);
        EngineHost.RegisterResource("OtherPlayer", other);

        // The hologram gets two separate new materials, one for goodMaterial and one for
        // errorMaterial.
        var holo = Make("PlatformHologram", root).AddComponent<PlatformHologram>();
        Mesh(holo.landing = Make("Landing", holo.transform));
        Mesh(holo.strip = Make("Strip", holo.transform));
        holo.goodMaterial = new Material();
        holo.errorMaterial = new Material();
        EngineHost.RegisterResource("PlatformHologram", holo);
    }

    // the fields each behaviour reads
    static void Fill(PropBehaviour b, ItemSocket[] sockets)
    {
        Transform t = b.transform;
        // This check runs before the switch and apart from it, so any DoorBehaviour gets the door
        // leaf and can still match one case below.
        if (b is DoorBehaviour door)
        {
            var anim = Make("DoorAnim", t).AddComponent<ChildGameobjectEnablerIndicator>();
            anim.inverted = true;
            Mesh(Make("DoorLeaf", anim.transform, new Vector3(0, 0.5f, 0)));
            door.doorAnimIndicator = anim;
        }
        switch (b)
        {
            case InputDoorBehaviour d:
                // The needed type is the static item type of the first Output point across the
                // Reducer prototype's nodes; First throws if the Reducer has no Output point.
                d.neededType = PropPrototypes.instance[PropPrototypeId.Reducer].nodes.SelectMany(n => n.points).First(p => p.type == ConnectionPointType.Output).staticItemType;
                break;
            case DoorSingleItemBehaviour d:
                // This case needs at least one upgrade slot on the prototype, and the two-socket
                // cases below need two.
                d.openSocket = sockets[0];
                break;
            case SourceMultiBehaviour d:
                d.upgrade0 = sockets[0];
                d.upgrade1 = sockets[1];
                break;
            case PipeMakerBehaviour d:
                // The output slot is centred in front of the prop at height 0.5, between the
                // recipe buttons at 0.2 and the sockets at 0.8.
                d.slot = Front("Slot", t, 0, 1, 0.5f).AddComponent<StackOutputSlot>();
                d.slot.owner = b.gameObject;
                d.capacityUpgrade0 = sockets[0];
                d.capacityUpgrade1 = sockets[1];
                // One button per recipe in recipe order; recipeToSet i indexes
                // RecipePrototypes.recipes, the label is the name of that recipe's output item,
                // and all three state objects start inactive.
                d.recipeButtons = new RecipeSelector[PropLogic.RecipePrototypes.recipes.Length];
                for (int i = 0; i < d.recipeButtons.Length; ++i)
                {
                    var r = d.recipeButtons[i] = Front("Recipe" + i, t, i, d.recipeButtons.Length, 0.2f).AddComponent<RecipeSelector>();
                    r.owner = b.gameObject;
                    r.recipeToSet = i;
                    r.recipeName = InventoryItemPrototypes.instance[PropLogic.RecipePrototypes.recipes[i].output].name;
                    r.lockedObject = Make("Locked", r.transform);
                    r.unlockedObject = Make("Unlocked", r.transform);
                    r.selectedObject = Make("Selected", r.transform);
                    r.lockedObject.SetActive(false);
                    r.unlockedObject.SetActive(false);
                    r.selectedObject.SetActive(false);
                }
                break;
            case IntermediatePipeSphereBehaviour d:
                var sphere = Make("Sphere", t);
                Mesh(sphere);
                // sphereMesh is a non-public instance field, so it is set through reflection.
                typeof(IntermediatePipeSphereBehaviour).GetField("sphereMesh", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(d, sphere);
                // a small ball with its points around it
                var box = b.GetComponent<BoxCollider>();
                box.center = Vector3.zero;
                box.size = Vector3.one * 0.4f;
                // The true argument includes inactive points. This overrides the ±0.7 placement
                // from Build: point i is put 0.35 along +x turned 90 degrees per index about y, so
                // four points land at +x, -z, -x and +z.
                var points = b.GetComponentsInChildren<ConnectionPointBody>(true);
                for (int i = 0; i < points.Length; ++i)
                    points[i].transform.localPosition = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0.35f, 0, 0);
                break;
            case JunkObjectBehavior d:
                // Two meshes, so the meshIndex of 0 or 1 that ExampleScene sets has an entry; a
                // MeshFilter is added alongside.
                d.meshes = new[] { new Mesh(), new Mesh() };
                b.gameObject.AddComponent<MeshFilter>();
                break;
            case PlatformBehaviour d:
                Mesh(d.strip = Make("Strip", t));
                // Landing is on the Furniture layer with a flat 1 by 0.2 by 1 box, while the strip
                // has no collider.
                Mesh(d.landing = Make("Landing", t, default, "Furniture"));
                Box(d.landing, Vector3.zero, new Vector3(1, 0.2f, 1));
                break;
        }
    }
}
