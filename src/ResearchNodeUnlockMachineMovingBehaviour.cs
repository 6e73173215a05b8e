/// <summary>
/// Visual object for this research prop, adding nothing to PropBehaviour.
/// </summary>
public class ResearchNodeUnlockMachineMovingBehaviour : PropBehaviour {
	public ResearchNodeUnlockMachineMovingBehaviour() : base(PropPrototypeId.ResearchNodeUnlockMachineMoving) { }
}
