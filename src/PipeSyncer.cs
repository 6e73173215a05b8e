/*
 * Keeps one stretched Pipe object for each connected pair of connection points whose bodies exist
 * in the scene. sync walks every slab slot and keys each pair by its two handles ordered by index,
 * so both ends map to one entry. A pipe is re-stretched only when an end position has changed, and
 * pipes whose pair was not seen in this pass are destroyed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// One pipe object for each pair of connected points whose bodies are shown.
public class PipeSyncer
{
    readonly World world;
    readonly Dictionary<(ConnectionPointHandle, ConnectionPointHandle), (GameObject pipe, Vector3 from, Vector3 to)> pipes =
        new Dictionary<(ConnectionPointHandle, ConnectionPointHandle), (GameObject, Vector3, Vector3)>();

    public PipeSyncer(World world)
    {
        this.world = world;
    }

    public unsafe void sync()
    {
        var propSyncer = SystemHolder.instance.syncer.propSyncer;
        var seen = new HashSet<(ConnectionPointHandle, ConnectionPointHandle)>();
        for (int i = 0; i < world.connectionPoints.slabs.size; i++)
        {
            var cp = world.connectionPoints.slabs.get(i);
            if (!cp->slabHeader.allocated || world.tryGet(cp->connectedTo) == null)
                continue;
            var self = cp->getHandleToSelf();
            // Example: points 3 and 7 both yield key (3, 7), so the second visit is skipped by
            // seen.Add.
            var key = self.index < cp->connectedTo.index ? (self, cp->connectedTo) : (cp->connectedTo, self);
            ConnectionPointBody a = propSyncer.tryGet(key.Item1), b = propSyncer.tryGet(key.Item2);
            if (a == null || b == null || !seen.Add(key))
                continue;

            Vector3 from = a.transform.position, to = b.transform.position;
            // An unchanged pipe is kept as it is, without calling PipeBodyFinalized again.
            if (pipes.TryGetValue(key, out var old) && old.from == from && old.to == to)
                continue;
            // new, or an end has moved: (re)stretch it
            GameObject pipe = old.pipe ? old.pipe : Object.Instantiate(Resources.Load<GameObject>("Pipe"), SystemHolder.instance.liveListObject.transform);
            FakePipeBody.stretch(pipe.transform, from, to);
            pipes[key] = (pipe, from, to);
            a.PipeBodyFinalized(b);
            b.PipeBodyFinalized(a);
        }

        foreach (var key in pipes.Keys.Where(k => !seen.Contains(k)).ToList())
        {
            Object.Destroy(pipes[key].pipe);
            pipes.Remove(key);
        }
    }
}
