using UnityEngine;

// This is the script associated to the Prop's game object.
public abstract class PropBehaviour : MonoBehaviour {
    [HideInInspector] public PropHandle propHandle;
    [HideInInspector] public readonly PropPrototypeId PropPrototypeId;
    [HideInInspector] public NodeBody[] nodeBodies = null;
    [HideInInspector] public ItemSocket[] itemSockets = null;

    public unsafe Prop* tryGetProp() {
        return SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
    }

    public void Awake() {
        nodeBodies = GetComponentsInChildren<NodeBody>();
        itemSockets = GetComponentsInChildren<ItemSocket>();

        for (int i = 0; i < nodeBodies.Length; ++i) {
            nodeBodies[i].setup(this, i);
        }
    }

    protected PropBehaviour(PropPrototypeId propPrototypeId) {
        this.PropPrototypeId = propPrototypeId;
    }

    public BoxCollider getMainCollider() {
        return GetComponent<BoxCollider>();
    }

    // Can be used by derived classes to do immediate visualisation to enhance the player's feeling (without having to wait a frame for us to query the world state)
    public virtual void resetVisualisation() { }

    public void FixedUpdate() {
        updateVisualisation();
    }

    // can be overriden if you need to visualise something but also know that our logic exists and has something
    // I use this plumbing almost everywhere because it enables me to make preview stuff, or to make dismantling work
    public virtual void updateVisualisation() {
        foreach (var itemSocket in itemSockets) {
            itemSocket.UpdateVisuals();
        }
    }
}
