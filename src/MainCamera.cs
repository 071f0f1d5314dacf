/*
 * Shakes the camera around a saved base position with an intensity that drops linearly each frame.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    private Vector3 basePosition;

    private float shakeIntensity;
    private float shakeDecay;

    private void Update()
    {
        if (shakeIntensity > 0)
        {
            Vector2 shake = Random.insideUnitCircle;
            transform.position = basePosition + new Vector3(shake.x, shake.y, 0) * shakeIntensity;
            // Decay is applied per frame, so an intensity of 0.2 with a decay of 0.01 lasts 20
            // frames.
            shakeIntensity -= shakeDecay;
            // Snapping back to the base position clears the last random offset.
            if (shakeIntensity <= 0)
                transform.position = basePosition;
        }
    }

    private void Shake()
    {
        Shake(0.2f);
    }

    private void Shake(float intensity)
    {
        Shake(intensity, 0.01f);
    }

    private void Shake(float intensity, float decay)
    {
        // The base is captured when the shake starts, and the camera returns to it once the
        // intensity runs out.
        basePosition = transform.position;

        shakeIntensity = intensity;
        shakeDecay = decay;
    }
}
