/*
 * Visual object for a Loom prop, exposing its world handle through GetHandle.
 */
using UnityEngine;

public class LoomBehaviour : PropBehaviour, IAmMovable {
    public LoomBehaviour() : base(PropPrototypeId.Loom) { }

	public PropHandle GetHandle() {
		return propHandle;
	}
}
