/*
 * Runs in LateUpdate so the rotation follows camera moves made during Update.
 */
using UnityEngine;

/// <summary>
/// Forces the object to face the same way as the camera.
/// Useful for UI.
/// </summary>
public class Billboard : MonoBehaviour
{
    private Camera _mainCamera;
    private void Awake()
    {
        // Cached once in Awake; if no main camera exists then, the object never turns.
        _mainCamera = Camera.main;
    }

    private void LateUpdate()
    {
        if (_mainCamera != null)
        {
            transform.forward = _mainCamera.transform.forward;
        }
    }
}
