/*
 * Swaps every child mesh renderer between a good and an error material with one call.
 */
using UnityEngine;

/// <summary>
/// Generally used for those VERY SIMPLE hologram objects placed in the world.
/// </summary>
public class PlatformHologram : MonoBehaviour
{
    public GameObject landing;
    public GameObject strip;

    public Material goodMaterial;
    public Material errorMaterial;

    private MeshRenderer[] renderers;

    public void Awake()
    {
        // Includes inactive children, so renderers hidden at Awake still switch; the list is fixed
        // from then on.
        renderers = GetComponentsInChildren<MeshRenderer>(true);
    }

    public void setError(bool error)
    {
        foreach(var renderer in renderers)
        {
            renderer.material = error ? errorMaterial : goodMaterial;
        }
    }
}
