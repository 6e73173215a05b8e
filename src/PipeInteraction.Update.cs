/*
 * Per-frame logic of the pipe tool in two states, keyed on buildingFromHandle. With no start, it
 * highlights the connection point under the cursor and lets a click start a pipe there or remove
 * an existing connection. With a start, it looks for an endpoint: a free point both sides accept,
 * or a spot on a surface that takes pipes. It then checks length and clearance, shows the preview
 * pipe, and on click queues a connect or intermediate-sphere action before leaving building.
 */
using UnityEngine;

public partial class PipeInteraction
{
    private void doUpdate()
    {
        var point = CheckPipeEndUnderCursor();
        if (point != null)
            StartHighlightingPipeEnd(point);
        else
            StopHighlightingPipeEnd();

        var actions = SystemHolder.instance.inputActionManager;
        if (buildingFromHandle == null)
        {
            temporaryPipeBody.invalidate();
            // A connected point can only be disconnected, not used as a start, so the left and
            // right prompts never show at once.
            bool connected = point != null && point.IsAlreadyConnected();
            ChangeLeftClickPrompt(point != null && !connected ? "LMB: start pipe" : "");
            ChangeRightClickPrompt(connected ? "RMB: remove pipe" : "");
            if (point != null && !connected && Input.GetMouseButtonDown(0))
                buildingFromHandle = new ConnectionPointNetworkIdentifier(point);
            else if (connected && Input.GetMouseButtonDown(1))
                actions.add(new DisconnectPointData { point = new ConnectionPointNetworkIdentifier(point) });
            return;
        }

        var start = SystemHolder.instance.syncer.propSyncer.tryGet(buildingFromHandle.Value.handle);
        // If the start point has no body any more, building is cancelled just as with right click.
        if (start == null || Input.GetMouseButtonDown(1))
        {
            CancelBuilding();
            return;
        }

        Vector3 from = start.transform.position;
        Vector3 to = from;
        temporaryPipeBody.fromPos = from;

        // End on a free point, else on a surface that takes pipes (an intermediate sphere).
        var end = point != null && start.CanConnectTo(point) && point.CanConnectTo(start) ? point : null;
        bool target = end != null;
        if (target)
        {
            to = end.transform.position;
        }
        else if (Physics.Raycast(new Ray(mainCamera.transform.position, mainCamera.transform.forward), out RaycastHit hit, interactionRange, layersToCheck))
        {
            var provider = hit.collider.GetComponent<PlacementTargetProvider>();
            if (provider == null && hit.collider.transform.parent != null)
                provider = hit.collider.transform.parent.GetComponent<PlacementTargetProvider>();
            if (provider != null && (provider.placementTypes & pipesPlacedOn) != 0)
            {
                // A zero height is replaced with 0.5, so the pipe end always sits off the surface
                // along its normal.
                if (pipePlacementHeight == 0)
                    pipePlacementHeight = 0.5f;
                to = provider.GetPlacementPosition(hit.point) + hit.normal * pipePlacementHeight;
                target = true;
            }
        }

        bool tooLong = (to - from).magnitude > maxPipeLength;
        bool good = false;
        if (target)
        {
            temporaryPipeBody.toPos = to;
            // The end's transform is passed to the clearance check along with the start's only
            // when connecting to a point.
            var froms = end != null ? new[] { start.transform, end.transform } : new[] { start.transform };
            good = !tooLong && PipePathIsClear(froms, from, to);
            ChangeLeftClickPrompt(good ? (end != null ? "LMB: connect pipe" : "LMB: place pipe") : tooLong ? "Pipe too long" : "Pipe blocked");
        }
        else
        {
            // With no target, UpdateCurrentPipeEndpoint places the preview end instead, and good
            // stays false so nothing can be placed.
            UpdateCurrentPipeEndpoint();
            ChangeLeftClickPrompt("");
        }
        UpdatePipeMeshMaterial(good);
        ChangeRightClickPrompt("RMB: cancel");

        if (good && Input.GetMouseButtonDown(0))
        {
            if (end != null)
                actions.add(new ConnectPointsData { a = buildingFromHandle.Value, b = new ConnectionPointNetworkIdentifier(end) });
            else
                actions.add(new PlaceIntermediatePipeSphereData { from = buildingFromHandle.Value, position = to });
            CancelBuilding();
        }
    }

    private void CancelBuilding()
    {
        buildingFromHandle = null;
        temporaryPipeBody.invalidate();
    }
}
