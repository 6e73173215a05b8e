using UnityEngine;

// The pipe hologram shown while a pipe is being laid.
public class FakePipeBody : MonoBehaviour
{
    public GameObject pipeMesh;
    public Vector3 fromPos = Utils.INVALID_VECTOR3;
    public Vector3 toPos = Utils.INVALID_VECTOR3;

    public void invalidate()
    {
        fromPos = toPos = Utils.INVALID_VECTOR3;
        pipeMesh.SetActive(false);
    }

    public void refreshMesh()
    {
        bool valid = fromPos != Utils.INVALID_VECTOR3 && toPos != Utils.INVALID_VECTOR3;
        pipeMesh.SetActive(valid);
        if (!valid)
            return;
        stretch(pipeMesh.transform, fromPos, toPos);
    }

    // a pipe piece from one point to another
    public static void stretch(Transform t, Vector3 from, Vector3 to)
    {
        t.position = (from + to) * 0.5f;
        t.LookAt(to);
        Vector3 scale = t.localScale;
        scale.z = Vector3.Distance(from, to);
        t.localScale = scale;
    }
}
