/*
 * Creates the example world before the engine starts: the prefabs, then the SystemHolder, the
 * player with its camera, the UI object with its interaction modes, a floor, a level generator
 * with one chunk prefab, and fifteen props cloned from the prefabs. Objects made as children of
 * EngineHost.PrefabRoot serve as templates, and the rest are scene objects. Make, Mesh and Box
 * come from ExamplePrefabs through the static import, and Prop clones entries of
 * ExamplePrefabs.props.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using static ExamplePrefabs;

// Builds the scene the project's scene asset would hold, in the order Awake needs.
public static class ExampleScene
{
    public static void Build()
    {
        // A fixed step of 1/60 s, matching the 60 frames per second the real-time host paces to.
        Time.fixedDeltaTime = 1f / 60;
        // Prefabs come first because Prop below reads ExamplePrefabs.props.
        ExamplePrefabs.Build();

        new GameObject("SystemHolder").AddComponent<SystemHolder>();

        var player = new GameObject("Player").AddComponent<FirstPersonController>();
        player.transform.position = new Vector3(0, 1, 0);
        // The camera sits 0.6 above the player's origin, so it starts at world height 1.6;
        // cameraTransform is what the controller pitches and what the host's aim measures from.
        var camera = Make("Camera", player.transform, new Vector3(0, 0.6f, 0)).AddComponent<Camera>();
        player.cameraTransform = camera.transform;

        var ui = new GameObject("UI");
        ui.AddComponent<ScreenUIHolder>();
        var doc = ui.AddComponent<UIDocument>();
        // The layout is loaded from UI/Screen.uxml in the application's base directory.
        doc.visualTreeAsset = VisualTreeAsset.FromFile(System.IO.Path.Join(AppContext.BaseDirectory, "UI", "Screen.uxml"));
        ui.AddComponent<InventoryUI>();
        ui.AddComponent<PlayerHudController>();
        var selector = ui.AddComponent<InteractionModeSelector>();
        selector.uiRoot = doc;
        // Makes each interaction mode a child of the UI object that casts from the camera and has
        // an empty toolbar sprite.
        T mode<T>(string name) where T : InteractionMode
        {
            var m = Make(name, ui.transform).AddComponent<T>();
            m.interactorTransform = camera.transform;
            m.toolbarSprite = new Sprite();
            return m;
        }
        var pipe = mode<PipeInteraction>("PipeMode");
        pipe.mainCamera = camera;
        // The hologram is a template under PrefabRoot rather than a scene object; pipe mode gets
        // it as pipeHologramPrefab.
        var holo = Make("PipeHologram", EngineHost.PrefabRoot.transform).AddComponent<FakePipeBody>();
        Mesh(holo.pipeMesh = Make("Mesh", holo.transform));
        pipe.pipeHologramPrefab = holo.gameObject;
        pipe.goodPlacement = new Material();
        pipe.badPlacement = new Material();
        // Placement rays consider Default and Floor, pipe ends are found on PipeEnd, the layer
        // ExamplePrefabs puts each End on, and Pipe plus Default form the pipesCannotIntersectWith
        // mask.
        pipe.layersToCheck = LayerMask.GetMask("Default", "Floor");
        pipe.pipeEndLayer = LayerMask.GetMask("PipeEnd");
        pipe.pipesCannotIntersectWith = LayerMask.GetMask("Pipe", "Default");
        // The list holds finger mode first, then pipe, platform, move and disintegrator, in the
        // order the selector receives them.
        selector.allModes = new List<InteractionMode> { mode<FingerInteraction>("FingerMode"), pipe,
            mode<PlatformInteraction>("PlatformMode"), mode<MoveObjectInteraction>("MoveMode"), mode<DisintegratorTool>("DisintegratorMode") };

        var floor = new GameObject("Floor");
        floor.layer = LayerMask.NameToLayer("Floor");
        // A 1000 by 0.2 by 1000 box whose top is at y 0, on the Floor layer, offering pipe
        // placement.
        Box(floor, new Vector3(0, -0.1f, 0), new Vector3(1000, 0.2f, 1000));
        floor.AddComponent<PlacementTargetProvider>().placementTypes = PlacementTargetProvider.PlacementTypes.Pipes;

        var chunk = Make("Chunk", EngineHost.PrefabRoot.transform);
        var spawns = Make("MachineLocations", chunk.transform);
        // Three spawn markers at x -20, 0 and 20, all at z 25.
        for (int i = 0; i < 3; ++i)
            Make("Spawn" + i, spawns.transform, new Vector3(-20 + 20 * i, 0, 25));
        foreach (var side in new[] { "North", "South", "East", "West" })
        {
            // Open and closed markers for each of the four sides, such as Door.Open.North_0 and
            // Door.Closed.North_0.
            Make("Door.Open." + side + "_0", chunk.transform);
            Make("Door.Closed." + side + "_0", chunk.transform);
        }
        var door = Make("LevelDoor", EngineHost.PrefabRoot.transform);
        Mesh(door);
        var level = new GameObject("LevelGenerator").AddComponent<LevelGenerator>();
        level.chunkPrefabs = new List<GameObject> { chunk };
        level.doorPrefab = door;

        // one prop of each kind the tools need, on a square ring around the player, facing it (4 slots a side, clockwise from the
        // front-left; inputs are on a prop's -x side, outputs on its +x side, so outputs face the next slot)
        Prop(0, PropPrototypeId.ResearchNodeUnlockPipes, "ResearchPipes");
        Prop(1, PropPrototypeId.ResearchNodeUnlockPlatforms, "ResearchPlatforms");
        Prop(2, PropPrototypeId.ResearchNodeUnlockMachineMoving, "ResearchMachineMoving");
        Prop(3, PropPrototypeId.ResearchNodeUnlockDisintegratorTool, "ResearchDisintegrator");
        Prop(4, PropPrototypeId.SourceFlux, "SourceFluxForPipeMaker");
        Prop(5, PropPrototypeId.PipeMaker, "PipeMaker");
        Prop(6, PropPrototypeId.DoorSingleItem, "DoorSingleItem");
        Prop(7, PropPrototypeId.PipePassThrough, "PipePassThrough");
        // Slots 8 and 11 are collectables; slots 9 and 10 are junk, with 9 setting no needed item
        // and 10 giving RedSlate for a Scrap and using mesh 1.
        Prop(8, PropPrototypeId.CollectableItem, "GreenSlate").GetComponent<CollectableItemBehavior>().givenItem = InventoryItemPrototypeId.GreenSlate;
        Prop(9, PropPrototypeId.JunkObject, "JunkFree").GetComponent<JunkObjectBehavior>().givenItem = InventoryItemPrototypeId.Scrap;
        var junk = Prop(10, PropPrototypeId.JunkObject, "JunkNeedsScrap").GetComponent<JunkObjectBehavior>();
        junk.givenItem = InventoryItemPrototypeId.RedSlate;
        junk.neededItem = InventoryItemPrototypeId.Scrap;
        junk.meshIndex = 1;
        Prop(11, PropPrototypeId.CollectableItem, "BlueSlate").GetComponent<CollectableItemBehavior>().givenItem = InventoryItemPrototypeId.BlueSlate;
        Prop(12, PropPrototypeId.SourceFlux, "SourceFlux");
        Prop(13, PropPrototypeId.Reducer, "Reducer");
        Prop(14, PropPrototypeId.DoorSingle, "DoorSingle");
    }

    // slots 0-3 at z = 4, x = -3, -1, 1, 3; each next side turned 90 degrees clockwise (seen from above)
    static GameObject Prop(int slot, PropPrototypeId id, string name)
    {
        // slot / 4 picks the side and slot % 4 the place along it; slot 5 is side 1, place 1:
        // rotation 90 degrees, local (-1, 0, 4) turned to (4, 0, 1).
        var q = Quaternion.Euler(0, slot / 4 * 90, 0);
        var go = UnityEngine.Object.Instantiate(props[id].gameObject, q * new Vector3(-3 + 2 * (slot % 4), 0, 4), q);
        go.name = name;
        return go;
    }
}
