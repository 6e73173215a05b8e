/*
 * Shows the sphere mesh only while every connection point on the prop's first node is connected,
 * and rechecks this on a staggered subset of ticks.
 */
using UnityEngine;

public class IntermediatePipeSphereBehaviour : PropBehaviour {
	[SerializeField] private GameObject sphereMesh;

	public IntermediatePipeSphereBehaviour() : base(PropPrototypeId.IntermediatePipeSphere) { }

	public unsafe void Update() {
		const ulong mod = 6; // got to be careful if we mod it by too large an amount for a 30-tick/second game
		// Runs only when the instance id and the tick agree modulo 6, so objects are spread across
		// ticks. For example, id 14 runs on ticks 2, 8 and 14.
		if ((ulong)gameObject.GetInstanceID() % mod != SystemHolder.instance.world.data.currentTick % mod) {
			return;
		}
		var p = this.tryGetProp();
		if (p == null) return;

		var node = SystemHolder.instance.world.get(p->getNode(0));
		if (node == null) return;

		bool hasFluid = true;
		// A node with no connection points leaves hasFluid true.
		for (int i = 0; i < node->connectionPointCount; i++) {
			var connectionPointHandle = node->getConnectionPoint(i);
			var connectionPoint = SystemHolder.instance.world.get(connectionPointHandle);

			var conn = SystemHolder.instance.world.tryGet(connectionPoint->connectedTo);
			if (conn == null) {
				hasFluid = false;
				break;
			}
		}

		sphereMesh.SetActive(hasFluid);
	}
}
