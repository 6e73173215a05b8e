/*
 * Visual object for a Congealer prop, exposing its world handle through GetHandle.
 */
using UnityEngine;

public class CongealerBehaviour : PropBehaviour, IAmMovable {
	public CongealerBehaviour() : base(PropPrototypeId.Congealer) { }

	public PropHandle GetHandle() {
		return propHandle;
	}
}
