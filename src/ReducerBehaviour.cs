/*
 * Visual object for a Reducer prop, exposing its world handle through GetHandle.
 */
using UnityEngine;

public class ReducerBehaviour : PropBehaviour, IAmMovable {
    public ReducerBehaviour() : base(PropPrototypeId.Reducer) { }

	public PropHandle GetHandle() {
		return propHandle;
	}
}
