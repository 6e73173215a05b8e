/*
 * Visual object for a Cauldron prop, exposing its world handle through GetHandle.
 */
using UnityEngine;

public class CauldronBehaviour : PropBehaviour, IAmMovable {
    public CauldronBehaviour() : base(PropPrototypeId.Cauldron) { }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
