/*
 * Door base whose Update matches DoorBehaviour's, keeping the door animation open while any node
 * of the prop is satisfied. neededType is an inspector fluid id that defaults to Spark.
 */
using UnityEngine.UIElements;

public abstract class InputDoorBehaviour : DoorBehaviour {
    public FluidPrototypeId neededType = FluidPrototypeId.Spark;

    protected override unsafe void Update() {
        var p = SystemHolder.instance.world.tryGet(this.propHandle, PropPrototypeId);
        if (p == null) {
            return;
        }

        // A single satisfied node is enough. With zero nodes the loop is skipped and the door
        // shows closed.
        for (int i = 0; i < p->nodeCount; ++i) {
            var nodeHandle = p->getNode(i);

            if (SystemHolder.instance.world.get(nodeHandle)->satisfied) {
                doorAnimIndicator.SetState(true);
                return;
            }
        }

        doorAnimIndicator.SetState(false);
    }

    protected InputDoorBehaviour(PropPrototypeId propPrototypeId) : base(propPrototypeId) { }
}
