/*
 * Ignores the hit point and always places at placementPoint's current position.
 */
using UnityEngine;

public class FixedPointPlacementTargetProvider : PlacementTargetProvider
{
    public Transform placementPoint;

    public override Vector3 GetPlacementPosition(Vector3 hitPoint)
    {
        return placementPoint.position;
    }
}
