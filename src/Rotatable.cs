/*
 * Rotates the object around z while the mouse button is held, turning vertical cursor movement
 * into rotation clamped between serialized limits. Mouse-down fixes the direction and the start
 * point. Update applies each frame's delta, and mouse-up stops rotating.
 */
using UnityEngine;

public class Rotatable : MonoBehaviour
{
    [SerializeField]
    private float minRotation, maxRotation;
    [SerializeField]
    private float rotationSpeed;
    [SerializeField]
    private bool inverseOnRight;

    private bool rotating = false;

    private float direction;
    private Vector3 lastMousePosition;

    private void ClampRotation()
    {
        Vector3 euler = transform.eulerAngles;
        // eulerAngles reports z in the range 0 to 360. Shifting by -360 above 180 turns 350 into
        // -10, so negative limits such as -30 to 30 clamp correctly.
        if (euler.z > 180.0f)
        {
            euler.z -= 360.0f;
        }
        euler.z = Mathf.Clamp(euler.z, minRotation, maxRotation);
        transform.eulerAngles = euler;
    }

    private void Update()
    {
        if (rotating)
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (Manager<GameManager>.SO.Inputs.Gameplay)
            {
                // Only vertical cursor movement, in world units, drives the rotation.
                float relative = (mousePosition - lastMousePosition).y;
                float deltaRotate = relative * (direction * rotationSpeed);
                // The delta is treated as radians, so a world delta of 0.1 at speed 1 turns about
                // 5.73 degrees.
                transform.rotation *= Quaternion.Euler(0.0f, 0.0f, deltaRotate * Mathf.Rad2Deg);
                ClampRotation();
            }
                
            // The last position is updated even while input is disabled, so re-enabling input does
            // not apply one stored jump.
            lastMousePosition = mousePosition;
        }
    }

    private void OnMouseDown()
    {
        lastMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // With inverseOnRight set, grabbing to the right of the local origin gives +1. Every other
        // case gives -1.
        direction = (inverseOnRight && transform.InverseTransformPoint(lastMousePosition).x > 0.0f) ? 1.0f : -1.0f;

        rotating = true;
    }

    private void OnMouseUp()
    {
        rotating = false;
    }
}
