using UnityEngine;

public class ResearchNodeUnlockPipesBehaviour : PropBehaviour {
	public ResearchNodeUnlockPipesBehaviour() : base(PropPrototypeId.ResearchNodeUnlockPipes) { }

	void Update() {
		const ulong mod = 12; // disable update every few frames, must be at least 1
		if ((ulong)gameObject.GetInstanceID() % mod != SystemHolder.instance.world.data.currentTick % mod) {
			return;
		}
		
		updateVisualisation();
	}
}
