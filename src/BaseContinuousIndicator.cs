/*
 * Stores a 0..1 value and ignores values out of range; subclasses call base and then render from
 * state, so rejected input reapplies the old value.
 */
using UnityEngine;

public class BaseContinuousIndicator : MonoBehaviour
{
    private float _maxState = 1;

    public float state;

    public virtual void SetState(float newState)
    {
        if (newState > _maxState)
        {
            return;
        }

        if (newState < 0)
        {
            return;
        }

        if (newState == state)
        {
            return;
        }

        state = newState;
    }

}
