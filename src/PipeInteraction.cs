/*
 * Holds the state and queries of the pipe building mode. SetupMode creates a single hologram pipe
 * body, which is reused and invalidated whenever it is not in use. The mode also remembers the
 * connection point a pipe starts from and the highlighted pipe end. ModeUpdate runs doUpdate and
 * then refreshes the hologram mesh every frame. The helpers raycast from the camera for pipe ends
 * and endpoints, sphere-cast along a proposed pipe to check it is clear, and switch the hologram
 * material.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public partial class PipeInteraction : InteractionMode
{
    public float interactionRange = 10f;
    public Camera mainCamera;
    public float maxPipeLength = 20f;

    private ConnectionPointBody highlighted;

    public GameObject pipeHologramPrefab;

    public Material goodPlacement;
    public Material badPlacement;

    public LayerMask layersToCheck;
    public LayerMask pipeEndLayer;
    public LayerMask pipeLayer;
    public LayerMask pipesCannotIntersectWith;
    public PlacementTargetProvider.PlacementTypes pipesPlacedOn = PlacementTargetProvider.PlacementTypes.Pipes;

    private FakePipeBody temporaryPipeBody;

    /// <summary>
    /// Null while no pipe is being built; deactivation resets it.
    /// </summary>
    private ConnectionPointNetworkIdentifier? buildingFromHandle;
    private float pipePlacementHeight;

    public override string GetUIID()
    {
        return "pipe-mode";
    }

    public override string GetEnglishName()
    {
        return "Pipe manipulation mode";
    }

    public override void SetupMode(VisualElement root, string toolInfoElementName)
    {
        base.SetupMode(root, toolInfoElementName);


        SUtil.DebugAssert(pipeHologramPrefab != null);
        // Each mode instance owns one hologram, instantiated once here.
        temporaryPipeBody = Instantiate(pipeHologramPrefab).GetComponent<FakePipeBody>();
        temporaryPipeBody.invalidate();
        buildingFromHandle = null;
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        temporaryPipeBody.invalidate();
        buildingFromHandle = null;
    }

    public override void ModeUpdate()
    {
        doUpdate();
        temporaryPipeBody.refreshMesh();
    }

    /// <summary>
    /// Sweeps a sphere of radius 0.125 along the pipe. Hits on the hologram, its children, the
    /// given start transforms or their children are ignored, and any other hit on
    /// pipesCannotIntersectWith blocks the path. From 0 to 5, the sweep starts at 0.51 and covers
    /// 4.49, ending exactly at 5.
    /// </summary>
    private bool PipePathIsClear(Transform[] froms, Vector3 start, Vector3 end)
    {
        //0.51f is to make the sphere cast not hit the pipes it starts on
        float length = (start - end).magnitude - 0.51f;
        Vector3 direction = (end - start).normalized;
        foreach (var hit in Physics.SphereCastAll(start + direction * 0.51f, 0.125f, direction, length, pipesCannotIntersectWith))
        {
            if (hit.transform.parent == temporaryPipeBody.transform)
                continue;
            if (froms.ToList().Contains(hit.transform))
                continue;
            if (froms.ToList().Contains(hit.transform.parent))
                continue;
            if (hit.transform == temporaryPipeBody.transform)
                continue;
            return false;
        }
        return true;
    }

    private void UpdatePipeMeshMaterial(bool good)
    {
        temporaryPipeBody.pipeMesh.GetComponent<MeshRenderer>().material = good ? goodPlacement : badPlacement;
    }

    /// <summary>
    /// Only one end is highlighted at a time; the previous one is cleared first.
    /// </summary>
    private void StartHighlightingPipeEnd(ConnectionPointBody end)
    {
        if (highlighted != null)
            StopHighlightingPipeEnd();
        highlighted = end;
    }

    private void StopHighlightingPipeEnd()
    {
        highlighted = null;
    }

    private ConnectionPointBody CheckPipeEndUnderCursor()
    {
        // Casts up to 5000 units from the camera centre on pipeEndLayer; a collider without
        // ConnectionInteractionCollider, or one without a point, gives null.
        if (Physics.Raycast(new Ray(mainCamera.transform.position, mainCamera.transform.forward), out RaycastHit hit, 5000f, pipeEndLayer))
        {
            var hitConnectionPoint = hit.collider.GetComponent<ConnectionInteractionCollider>();
            if (hitConnectionPoint == null)
                return null;
            ConnectionPointBody pipeEnd = hitConnectionPoint.GetConnectionPoint();
            if (pipeEnd != null)
            {
                return pipeEnd;
            }
        }
        return null;
    }

    private void UpdateCurrentPipeEndpoint()
    {
        // The hologram end follows any hit within interactionRange; otherwise it floats 3 units in
        // front of the camera.
        if (Physics.Raycast(new Ray(mainCamera.transform.position, mainCamera.transform.forward), out RaycastHit hit, interactionRange))
        {
            temporaryPipeBody.toPos = hit.point;
        }
        else
        {
            temporaryPipeBody.toPos = mainCamera.transform.position + mainCamera.transform.forward * 3f;
        }
    }
}
