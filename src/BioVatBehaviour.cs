/*
 * Visual object for a BioVat prop, exposing its world handle through GetHandle.
 */
using UnityEngine;

public class BioVatBehaviour : PropBehaviour, IAmMovable {
    public BioVatBehaviour() : base(PropPrototypeId.BioVat) { }

	public PropHandle GetHandle() {
		return propHandle;
	}
}
