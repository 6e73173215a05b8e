/*
 * Visual object for a pipe pass-through prop, exposing its world handle.
 */
using UnityEngine;

public class PipePassThroughBehaviour : PropBehaviour {
    public PipePassThroughBehaviour() : base(PropPrototypeId.PipePassThrough) { }
    public PropHandle GetHandle() {
        return propHandle;
    }
}
