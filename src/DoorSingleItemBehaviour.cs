/// <summary>
/// Single door driven by an item socket: each frame it refreshes the socket visuals and shows the
/// door open while the prop reports upgrade 0 as set, instead of checking nodes.
/// </summary>
public class DoorSingleItemBehaviour : DoorBehaviour, IOwnParts {
    public ItemSocket openSocket;

    public DoorSingleItemBehaviour() : base(PropPrototypeId.DoorSingleItem) { }

    private void OnEnable() {
        openSocket.Setup(this.gameObject);
    }

    protected override unsafe void Update() {
        var p = SystemHolder.instance.world.tryGet(this.propHandle, PropPrototypeId);
        if (p == null) {
            return;
        }

        openSocket.UpdateVisuals();
        doorAnimIndicator.SetState(p->getUpgraded(0));
    }
}
