/*
 * Forwards movable-handle requests to the target prop's behaviour and returns that prop's handle.
 */
using UnityEngine;

public class IAmMoveablePassthrough : MonoBehaviour, IAmMovable
{
    public PropBehaviour passTarget;

    public PropHandle GetHandle()
    {
        return passTarget.propHandle;
    }
}
