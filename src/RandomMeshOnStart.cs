/*
 * Assigns a random mesh from meshOptions to this object's MeshFilter once at Start, then destroys
 * this component.
 */
using System;
using UnityEngine;

public class RandomMeshOnStart : MonoBehaviour
{
    public Mesh[] meshOptions;

    void Start()
    {
        Generate();
    }

    public void Generate()
    {
        GetComponent<MeshFilter>().mesh = meshOptions[UnityEngine.Random.Range(0, meshOptions.Length)];

        Destroy(this);
    }
}
