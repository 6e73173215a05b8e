/*
 * Placement helpers: find a surface point and normal under a ray, turn a normal into Euler angles
 * for placing an object on that surface, and clone a prefab with its scripts switched off.
 */
using UnityEngine;

public static class Utils
{
    public static readonly Vector3 INVALID_VECTOR3 = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

    public struct PlacementInfo
    {
        public bool valid;
        public Vector3 position;
        public Vector3 normal;
    }

    public static PlacementInfo GetAttachSurfaceAtCursor(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
    {
        if (!Physics.Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance, layerMask))
            return new PlacementInfo();
        return new PlacementInfo { valid = true, position = hit.point, normal = hit.normal };
    }

    // Euler angles of a rotation that turns the object's up onto the normal.
    public static Vector3 alignObjectToSurface(Vector3 normal)
    {
        // The helper axis is switched away from x-heavy normals so that the cross product isn't
        // near zero. Example: for the normal (0,1,0), right × up gives forward (0,0,1), and
        // LookRotation yields angles (0,0,0).
        Vector3 forward = Vector3.Cross(Mathf.Abs(normal.x) > 0.9f ? Vector3.up : Vector3.right, normal);
        return Quaternion.LookRotation(forward, normal).eulerAngles;
    }

    public static GameObject instantiateWithAllMonoBehavioursDisabled(GameObject prefab, Transform parent)
    {
        GameObject clone = Object.Instantiate(prefab, parent);
        // The true argument includes inactive children, so their behaviours are disabled too.
        foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
            behaviour.enabled = false;
        return clone;
    }
}
