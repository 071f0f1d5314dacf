using UnityEngine;
using UnityEngine.Audio;
using ScriptableObjectArchitecture;

/// <summary>
/// Controls the sounds of the wheel. Based on the wheel's speed and mode.
/// </summary>
/// <remarks>
/// Uses two DualAudioSources.
/// One (grindStoneSFX) plays just the grinding sounds when the wheel is moving without a sword.
/// Another (sharpenSFX) plays the grinding sound combines with the sparks/polishing sound.
/// </remarks>
public class WheelSound : MonoBehaviour
{
    // Script config
    public AudioMixerGroup outputAudioMixerGroup;
    [Header("Audio settings")]
    public float CrossfadeTime = 2;

    // Script variables
    private int speedIndex = -1;
    private bool isSharpening = false;

    // Script properties
    private AudioClip[] clips => wheelMode.Value == (int)Wheel.WheelMode.Polish ? polishingClips : sharpeningClips;

    [Header("Clips")]
    public AudioClip[] emptyClips;
    public AudioClip[] sharpeningClips;
    public AudioClip[] polishingClips;

    [Header("Events and references")]
    [SerializeField] private FloatReference wheelSpeed; // Reference to current wheel speed
    [SerializeField] private IntReference wheelMode; // Reference to current wheel mode (wheel.cs)
    // Events
    [SerializeField] private BoolGameEvent sharpeningEvent; // When the wheel is or is not sharpening

    // Audio sources
    private DualAudioSource grindStoneSFX;
    private DualAudioSource sharpenSFX;

    private void Awake()
    {
        // Set output group
        outputAudioMixerGroup = outputAudioMixerGroup != null ? outputAudioMixerGroup : Manager<GameManager>.SO.SFXMixerGroup;

        // Add the audio source compoents.
        grindStoneSFX = gameObject.AddComponent<DualAudioSource>();
        grindStoneSFX.outputAudioMixerGroup = outputAudioMixerGroup;
        grindStoneSFX.loop = true;

        sharpenSFX = gameObject.AddComponent<DualAudioSource>();
        sharpenSFX.outputAudioMixerGroup = outputAudioMixerGroup;
        sharpenSFX.loop = true;

        sharpeningEvent.AddListener(OnSharpeningEvent);
    }

    private void Update()
    {
        // Update speed index.
        int oldSpeedIndex = speedIndex;
        // Each step of 250 speed picks the next clip: 0 to 249 gives index 0, 500 gives index 2.
        // Past the last clip the last one stays. Zero speed gives -1, meaning silence.
        speedIndex = wheelSpeed.Value > 0 ? Mathf.Min((int)(wheelSpeed.Value / 250), Mathf.Min(emptyClips.Length, clips.Length) - 1) : -1;

        // If it changed, call UpdateSound().
        if (speedIndex != oldSpeedIndex)
        {
            // Crossfades only when the speed band changes, not every frame.
            UpdateSound();
        }
    }

    /// <summary>
    /// Updates the wheel's sound, based on the wheel's speed, mode, and whether it is sharpening or not.
    /// </summary>
    public void UpdateSound()
    {
        if (speedIndex < 0)
        {
            grindStoneSFX.DoFade(0, CrossfadeTime);
            sharpenSFX.DoFade(0, CrossfadeTime);
        }
        else
        {
            grindStoneSFX.Crossfade(emptyClips[speedIndex], CrossfadeTime);
            sharpenSFX.Crossfade(clips[speedIndex], CrossfadeTime);

            if (!isSharpening)
            {
                // Keeps the sharpening track playing in sync but silent, so contact can bring it
                // in without restarting.
                sharpenSFX.VolumeToZero();
            }
        }
    }

    private void OnSharpeningEvent(bool newValue)
    {
        isSharpening = newValue;
        // Re-applies the current band at once, so touching the blade is audible without waiting
        // for a speed change.
        UpdateSound();
    }

    private void OnDestroy()
    {
        sharpeningEvent.RemoveListener(OnSharpeningEvent);
    }
}
