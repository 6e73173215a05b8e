/*
 * Each frame, looks up the end-goal sink prop in the world and tallies its satisfied nodes into a
 * local counter.
 */
using UnityEngine.UIElements;

public class EndGoalSinkBehaviour : PropBehaviour {
    public EndGoalSinkBehaviour() : base(PropPrototypeId.EndGoalSink) { }

    unsafe void Update() {
        int satisfiedNodes = 0;

        var p = SystemHolder.instance.world.tryGet(this.propHandle);
        // Returns early when the world no longer holds this prop.
        if (p == null) {
            return;
        }

        for (int i = 0; i < p->nodeCount; ++i) {
            var nodeHandle = p->getNode(i);

            if (SystemHolder.instance.world.get(nodeHandle)->satisfied) {
                satisfiedNodes++;
            }
        }
    }
}
