using System;
using UnityEngine;

// Marks a surface that things may be placed on.
public class PlacementTargetProvider : MonoBehaviour
{
    [Flags]
    public enum PlacementTypes { None = 0, Pipes = 1 }

    public PlacementTypes placementTypes = PlacementTypes.Pipes;

    public virtual Vector3 GetPlacementPosition(Vector3 hitPoint) => hitPoint;
}
