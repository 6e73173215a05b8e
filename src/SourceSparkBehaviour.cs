/// <summary>
/// Visual object for a SourceSpark prop, adding nothing to PropBehaviour.
/// </summary>
public class SourceSparkBehaviour : PropBehaviour {
    public SourceSparkBehaviour() : base(PropPrototypeId.SourceSpark) { }
}
