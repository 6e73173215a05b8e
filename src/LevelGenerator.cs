/*
 * Builds the level when the scene starts. It lays out a 5 by 5 grid of randomly chosen and rotated
 * chunk prefabs, and opens or closes each chunk's doors from the connections LevelGeneratorSystem
 * computes. It places a SourceFlux prop at a fixed position, then puts each listed prop on a
 * shuffled machine spawn point gathered from all chunks. The random generator has a fixed seed, so
 * the same prefab list gives the same layout on every run. Physics.SyncTransforms at the end moves
 * the new colliders into place before any physics query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{

    /// <summary>
    /// One spawn point, copied in world space from a child of a chunk's MachineLocations object.
    /// </summary>
    private struct PositionAndRotation
    {
        public Vec3f position;
        public Vec3f eulerRotation;
    }
    public List<GameObject> chunkPrefabs;
    public GameObject doorPrefab;
    private class Sector
    {
        public GameObject sector;
        public List<PositionAndRotation> machineSpawnPoints = new List<PositionAndRotation>();
    }

    /// <summary>
    /// Chunk width in world units; grid cell x = 2, y = 1 sits at (1 * 90, 0, 2 * 90) = (90, 0,
    /// 180).
    /// </summary>
    const float chunkSize = 90;

    void Start()
    {
        PlaceSectors();
    }

    public unsafe void PlaceSectors()
    {
        Debug.Log("LevelGenerator::Start");

        LevelGeneratorSystem system = new LevelGeneratorSystem();
        // The 5 by 5 size must match the Array2D below; both loops use width, so the grid is
        // treated as square.
        system.generate(5,5);

        Array2D<Sector> chunkDatas = new Array2D<Sector>(5,5);
        System.Random rng = new System.Random(1234);
        for (int y = 0; y < system.width; ++y)
        {
            for (int x = 0; x < system.width; ++x)
            {
                // Orientation 0 to 3 gives a Y rotation of 0, 90, 180 or 270 degrees. Random draws
                // happen in a fixed order (rotation, then prefab for each cell, then the shuffle),
                // so reordering them changes the whole layout.
                int orientation = rng.Next(0, 4);
                var rotation = Quaternion.Euler(0, orientation * 90, 0);
                var chunk = Instantiate(chunkPrefabs[rng.Next(chunkPrefabs.Count)], new Vector3(y, 0, x) * chunkSize, rotation, transform);
                chunk.gameObject.name = "chunk_" + x.ToString() + "_" + y.ToString();

                Sector sector = new Sector() { sector = chunk };
                // Every chunk prefab needs a MachineLocations child. Positions are read after
                // instantiation, so they already include the chunk's offset and rotation.
                var machineLocations = chunk.transform.Find("MachineLocations");
                for (int i = 0; i < machineLocations.childCount; ++i)
                {
                    sector.machineSpawnPoints.Add(new PositionAndRotation() { position = machineLocations.GetChild(i).position, eulerRotation = machineLocations.GetChild(i).eulerAngles });
                }
                chunkDatas.set(x, y, sector );

                // Maps each local door side to the grid direction it faces after rotation. With
                // orientation 1, North uses (Direction)1, East (Direction)2, South (Direction)3
                // and West (Direction)0.
                var realNorth = (Direction)(orientation % 4);
                var realSouth = (Direction)((2 + orientation) % 4);
                var realEast = (Direction)((1 + orientation) % 4);
                var realWest = (Direction)((3 + orientation) % 4);

                setDoorOpen(chunk, "North", system.getOpen(x, y, realNorth), realNorth);
                setDoorOpen(chunk, "South", system.getOpen(x, y, realSouth), realSouth);
                setDoorOpen(chunk, "East", system.getOpen(x, y, realEast), realEast);
                setDoorOpen(chunk, "West", system.getOpen(x, y, realWest), realWest);
            }
        }

        // Each listed prop uses one shuffled spawn point, so there must be at least as many spawn
        // points as list entries.
        List<PropPrototypeId> allProps = new List<PropPrototypeId>();
        allProps.Add(PropPrototypeId.Reducer);

        World world = SystemHolder.instance.world;
        // A prop slot is allocated and its fields are filled through the pointer before setupProp
        // runs.
        var placedSourceFluxPropHandle = world.props.allocate();
        var placedSourceFluxProp = world.get(placedSourceFluxPropHandle);
        placedSourceFluxProp->prototypeId = PropPrototypeId.SourceFlux;
        placedSourceFluxProp->position = new Vec3f(160.11237f, 0.07999515f, 154.47733f);
        placedSourceFluxProp->eulerRotation = Quaternion.identity.eulerAngles;
        PropLogic.setupProp(world, placedSourceFluxProp);

        List<PositionAndRotation> allMachinePositions = new List<PositionAndRotation>();
        foreach(var data in chunkDatas.data)
        {
            allMachinePositions.AddRange(data.machineSpawnPoints);
        }
        SUtil.shuffle(allMachinePositions, rng);
        for (int i = 0; i < allProps.Count; ++i)
        {
            var prop = world.get(world.props.allocate());
            prop->prototypeId = allProps[i];
            prop->position = allMachinePositions[i].position;
            prop->eulerRotation = allMachinePositions[i].eulerRotation;
            PropLogic.setupProp(world, prop);
        }
        
        Physics.SyncTransforms();
    }

    /// <summary>
    /// Depth-first search by exact name; it returns the first match in child order, or null if
    /// nothing matches.
    /// </summary>
    static GameObject FindRecursive(GameObject obj, string name)
    {
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            GameObject child = obj.transform.GetChild(i).gameObject;
            if (child.name == name) return child;

            GameObject found = FindRecursive(child, name);
            if (found != null) return found;
        }

        return null;
    }
    /// <summary>
    /// Shows either the open or the closed door object for one side. Open sides whose grid
    /// direction is Right or Down also get a doorPrefab at that edge.
    /// </summary>
    private void setDoorOpen(GameObject chunk, string side, bool open, Direction realSide)
    {
        // The chunk must contain objects named "Door.Open.<side>_0" and "Door.Closed.<side>_0".
        var door = FindRecursive(chunk, "Door.Open." + side + "_0");
        door.SetActive(open);

        var doorClosed = FindRecursive(chunk, "Door.Closed." + side + "_0");
        doorClosed.SetActive(!open);

        if (open)
        {
            if (realSide == Direction.Right || realSide == Direction.Down)
            {
                Vector3 start = new Vector3();
                // Offsets are half a chunk (45 units) from the centre in local space, for example
                // (45, 0, 0) for South; TransformPoint applies the chunk's rotation and position.
                if (side == "North")
                    start = new Vector3(-1, 0, 0) * chunkSize / 2;
                if (side == "South")
                    start = new Vector3(1, 0, 0) * chunkSize / 2;
                if (side == "East")
                    start = new Vector3(0, 0, 1) * chunkSize / 2;
                if (side == "West")
                    start = new Vector3(0, 0, -1) * chunkSize / 2;
                Instantiate(doorPrefab, chunk.transform.TransformPoint(start), chunk.transform.rotation, transform);
            }
        }
    }
}
