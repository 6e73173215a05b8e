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
        pipeMesh.transform.position = (fromPos + toPos) * 0.5f;
        pipeMesh.transform.LookAt(toPos);
        Vector3 scale = pipeMesh.transform.localScale;
        scale.z = Vector3.Distance(fromPos, toPos);
        pipeMesh.transform.localScale = scale;
    }
}
