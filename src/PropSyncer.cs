using System;
using System.Collections.Generic;
using UnityEngine;

// World and gameobjects collab to get work done.
// World does all the logic for setting the states, but then the game objects need to implement all the visuals.
// The logic explains what the visualisation needs to be, because there's a bijection between the world's states and the visualisations
// The prop syncer is responsible for making sure that is true.
public class PropSyncer {
	
	// For each live object (key), combine the world prop state, and the prefab, to spawn a live object (value) that exists in the game world visually.
	public Dictionary<LiveKey, PropBehaviour> liveObjects = new Dictionary<LiveKey, PropBehaviour>();


    Dictionary<PropPrototypeId, GameObjectPool<PropBehaviour>> objectPools = new Dictionary<PropPrototypeId, GameObjectPool<PropBehaviour>>();
	
	readonly World world;
    public PropSyncer(World world) {
        this.world = world;
    }

    public unsafe PropBehaviour tryGet(PropHandle propHandle) {
        var prop = world.tryGet(propHandle);
        if(prop == null) {
            return null;
        }
        
        PropBehaviour ob;
        liveObjects.TryGetValue(getLiveKey(prop), out ob);
        return ob;
    }

    public unsafe NodeBody tryGet(NodeHandle nodeHandle) {
        var node = world.tryGet(nodeHandle);
        if(node == null) {
            return null;
        }

        var behaviour = tryGet(node->owner);
        if (behaviour == null) {
            return null;
        }

        return behaviour.nodeBodies[node->indexInOwner];
    }

	public unsafe ConnectionPointBody tryGet(ConnectionPointHandle connectionPointHandle) {
		var conn = world.tryGet(connectionPointHandle);
		if (conn == null) {
			return null;
		}

		var behaviour = tryGet(conn->owner);
		if (behaviour == null) {
			return null;
		}

		return behaviour.connectionPointBodies[conn->indexInOwner];
	}
	
	
	//Info that identifies a live object
	public struct LiveKey : IEquatable<LiveKey> {
		public PropPrototypeId id;

        public Vec3f position;
        public Vec3f eulerRotation;

        public bool Equals(LiveKey other) {
			return id == other.id && position.Equals(other.position) && eulerRotation.Equals(other.eulerRotation);
		}

		public override int GetHashCode() {
			return HashCode.Combine(id, position, eulerRotation);
		}
	}

    private unsafe LiveKey getLiveKey(Prop* prop) {
        return new LiveKey {
            id = prop->prototypeId,

            position = prop->position,
            eulerRotation = prop->eulerRotation,
        };
    }

	//Testing whether we should still keep a particular live object in this visual copy
	private unsafe bool isStillAlive(PropBehaviour liveObject) {
		var prop = world.tryGet(liveObject.propHandle);
		if (prop == null) {
			return false;
		}
		
		if (prop->prototypeId != liveObject.PropPrototypeId) {
			return false;
		}
		if (prop->position != liveObject.transform.position) {
			return false;
		}
		if (prop->eulerRotation != liveObject.transform.eulerAngles) {
			return false;
		}

		// otherwise get rid of it
		if ((prop->position - SystemHolder.instance.playerObject.transform.position).sqrMagnitude > SystemSync.FADEOUT_DISTANCE * SystemSync.FADEOUT_DISTANCE) {
			return false;
		}

		return true;
	}
	//Make the (key, value) state of gameobjects consistent with the world state
	//We could this on demand but there's probably no appreciable performance benefit, so we just recalculate it every frame
	public unsafe void sync() {
		// Get rid of dead live objects
		List<LiveKey> deadLiveObject = null;
		foreach (var kv in liveObjects) {
			if (!isStillAlive(kv.Value)) {
				PropBehaviour ob = kv.Value;
				
				objectPools[ob.PropPrototypeId].destroy(ob);
				
				if (deadLiveObject == null) {
					deadLiveObject = new List<LiveKey>();
				}
				deadLiveObject.Add(kv.Key);
			}
		}
		if (deadLiveObject != null) {
			foreach (var k in deadLiveObject) {
                liveObjects.Remove(k);
            }
		}

		// Create more live objects until every prop on screen that should be, is.
		for (int i = 0; i < world.props.slabs.size; i++) {
			var prop = world.props.slabs.get(i);
			if (!prop->slabHeader.allocated) {
				continue;
			}
			
			var dist = (prop->position - SystemHolder.instance.playerObject.transform.position).sqrMagnitude;
			if (dist > SystemSync.FADEIN_DISTANCE * SystemSync.FADEIN_DISTANCE) {
				continue;
			}

			var key = getLiveKey(prop);

			PropBehaviour liveObject = null;
			if (liveObjects.TryGetValue(key, out liveObject)) {
				// alive, bail ...
				continue;
			}
			
			
			GameObjectPool<PropBehaviour> objectPool;
			objectPools.TryGetValue(prop->prototypeId, out objectPool);
			if (objectPool == null) {
				objectPool = new GameObjectPool<PropBehaviour>();
				objectPools.Add(prop->prototypeId, objectPool);
			}

			var prefab = PropPrototypes.instance[prop->prototypeId].prefab;
			liveObject = objectPool.instantiate(prefab, null);
			
			liveObjects[key] = liveObject;
			liveObject.transform.SetParent(SystemHolder.instance.liveListObject.transform); // yeet into existence

			// required to face the correct direction
			liveObject.transform.position = prop->position;
			liveObject.transform.eulerAngles = prop->eulerRotation;

			// need these for everything to work
			liveObject.propHandle = prop->getHandleToSelf();
			
			liveObject.resetVisualisation(); // immediate visualisation so the player doesn't get confused waiting for the next physics update which is delayed one frame after construction
		}
	}
}
