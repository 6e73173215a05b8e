/*
 * Moves a collider transform partway from this connection point toward the connected point once
 * the pipe body is finalized.
 */
using System;
using System.Linq;
using UnityEngine;

public class ShiftingConnectionPointBody : ConnectionPointBody
{
    public float distanceToShift = 0.25f / 2f;

    public Transform colliderTransform;

    public override void PipeBodyFinalized(ConnectionPointBody other)
    {
        colliderTransform.position = transform.position;

        // The shift is capped at a quarter of the gap, so points 0.4 apart move min(0.125, 0.1) =
        // 0.1.
        Vector3 offset = ((other.transform.position - transform.position).normalized *
                          Math.Min(distanceToShift, (Vector3.Distance(transform.position, other.transform.position) / 4.0f)));
        colliderTransform.transform.position = transform.position + offset;
    }
}
