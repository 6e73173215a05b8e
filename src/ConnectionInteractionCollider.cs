/*
 * Links a collider object back to the ConnectionPointBody it stands for, as assigned in the
 * inspector.
 */
using UnityEngine;

public class ConnectionInteractionCollider : MonoBehaviour
{
    public ConnectionPointBody body;

    private void Awake()
    {
    }

    public ConnectionPointBody GetConnectionPoint()
    {
        return body;
    }
}
