/*
 * Visual object for a SourceMulti prop. Enabling it sets up its two upgrade sockets, and GetHandle
 * returns its world handle. fluidType defaults to Spark.
 */
using UnityEngine;

public class SourceMultiBehaviour : PropBehaviour, IOwnParts {
    public ItemSocket upgrade0;
    public ItemSocket upgrade1;

    public FluidPrototypeId fluidType = FluidPrototypeId.Spark;

    public SourceMultiBehaviour() : base(PropPrototypeId.SourceMulti) { }

    void OnEnable() {
        upgrade0.Setup(this.gameObject);
        upgrade1.Setup(this.gameObject);
    }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
