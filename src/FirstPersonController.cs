/*
 * Yaw lives on the player object and pitch on the camera child, so movement along the player's
 * right and forward stays horizontal.
 */
using UnityEngine;

// Walks along the player's own right/forward and looks with the mouse (Mouse X/Y are degrees).
public class FirstPersonController : MonoBehaviour
{
    public Transform cameraTransform;
    public float speed = 5f;

    void Update()
    {
        transform.position += (transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical")) * speed * Time.deltaTime;
        transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y + Input.GetAxis("Mouse X"), 0f);

        float pitch = cameraTransform.localEulerAngles.x;
        // localEulerAngles reports 0 to 360, so values above 180 become negative before clamping
        // to -89..89; 350 becomes -10.
        if (pitch > 180f)
            pitch -= 360f;
        cameraTransform.localEulerAngles = new Vector3(Mathf.Clamp(pitch - Input.GetAxis("Mouse Y"), -89f, 89f), 0f, 0f);
    }

    /// <summary>
    /// Only the yaw of the given rotation is used.
    /// </summary>
    public void teleport(Vector3 position, Vector3 eulerRotation)
    {
        transform.position = position;
        transform.eulerAngles = new Vector3(0f, eulerRotation.y, 0f);
    }
}
