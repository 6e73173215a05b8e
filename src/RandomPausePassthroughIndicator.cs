/*
 * Delays turning children on by a random time, 0.5 to 0.75 s by default; off clears the pending
 * time and passes through at once.
 */
using System;
using UnityEngine;

public class RandomPausePassthroughIndicator : BaseIndicator
{
    private float _nextOnEvent = -1;
    public float minInterval = 0.5f;
    public float maxInterval = 0.75f;

    override protected void SetStateOn()
    {
        _nextOnEvent = Time.time + UnityEngine.Random.Range(minInterval, maxInterval);
    }

    override protected void SetStateOff()
    {
        _nextOnEvent = -1;
        base.SetStateOff();
    }

    private void Update()
    {
        // After the delay, this keeps calling SetChildrenState(true) every frame until the state
        // goes off.
        if (_nextOnEvent > -1 && _nextOnEvent < Time.time)
        {
            SetChildrenState(true);
        }
    }
}
