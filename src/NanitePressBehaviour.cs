/*
 * Visual object for a NanitePress prop, exposing its world handle through GetHandle.
 */
using UnityEngine;

public class NanitePressBehaviour : PropBehaviour, IAmMovable {
	public NanitePressBehaviour() : base(PropPrototypeId.NanitePress) { }

	public PropHandle GetHandle() {
		return propHandle;
	}
}
