/*
 * Metal asset whose resistance curve, sampled by temperature, also sets the metal's working range
 * from its first to its last key time. Temperatures are placed within that range and split into
 * thirds.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "Game Design/Metal")]
public class Metal : ScriptableObject
{
    public enum TemperatureCategory {
        Cold, Medium, Warm
    }

    public float CoolingFactor;
    public AnimationCurve ResistanceCurve;

    public float MinTemperature => ResistanceCurve.keys[0].time;
    public float MaxTemperature => ResistanceCurve.keys[ResistanceCurve.length - 1].time;

    public float TemperatureAmplitude => MaxTemperature - MinTemperature;

    public TemperatureCategory GetTemperatureCategory (float temperature)
    {
        var lerp = InverseLerp (temperature);

        // Example: with a range of 0 to 900, a temperature of 200 gives about 0.22, which is Cold;
        // exactly one third counts as Medium.
        if (lerp < 1f / 3f) return TemperatureCategory.Cold;
        if (lerp > 2f / 3f) return TemperatureCategory.Warm;

        return TemperatureCategory.Medium;
    }

    public float InverseLerp (float n)
    {
        return Mathf.InverseLerp (MinTemperature, MaxTemperature, n);
    }

    public float Resistance (float currentTemperature)
    {
        return ResistanceCurve.Evaluate (currentTemperature);
    }
}
