/// <summary>
/// Visual object for this research prop, adding nothing to PropBehaviour.
/// </summary>
public class ResearchNodeUnlockPlatformsBehaviour : PropBehaviour {
	public ResearchNodeUnlockPlatformsBehaviour() : base(PropPrototypeId.ResearchNodeUnlockPlatforms) { }
}
