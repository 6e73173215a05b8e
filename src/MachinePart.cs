/*
 * Base class for parts of a prop; it keeps the owning prop object passed to Setup.
 */
using UnityEngine;

public class MachinePart : MonoBehaviour
{
    public GameObject owner;

    public virtual void Setup(GameObject prop)
    {
        owner = prop;
    }
}

public interface IOwnParts { public void PartUpdated() { } }
