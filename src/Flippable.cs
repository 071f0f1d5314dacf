/*
 * Mirrors the object by negating its local scale on the chosen axes, either when Flip is called or
 * when the flip button is pressed, and plays an optional clip.
 */
using UnityEngine;

public class Flippable : MonoBehaviour
{
    /// <summary>
    /// Only flipOnY has an initializer, so flipOnX and flipOnZ default to false.
    /// </summary>
    public bool flipOnX, flipOnY = true, flipOnZ;
    public bool useKeyboard;
    public AudioClip sound;

    private AudioSource soundSource;

    private void Awake()
    {
        if (sound != null)
        {
            soundSource = gameObject.AddComponent<AudioSource>();
            soundSource.outputAudioMixerGroup = Manager<GameManager>.SO.SFXMixerGroup;
            soundSource.clip = sound;
        }
    }

    private void Update()
    {
        if (useKeyboard && Manager<GameManager>.SO.Inputs.GetGameplayButtonDown("Flip Piece"))
        {
            Flip();
        }
    }

    public void Flip()
    {
        // Multiplying by -1 toggles the sign, so two flips restore the original scale.
        transform.localScale = new Vector3(transform.localScale.x * (flipOnX ? -1 : 1), transform.localScale.y * (flipOnY ? -1 : 1), transform.localScale.z * (flipOnZ ? -1 : 1));
        // The source exists only when Awake found a clip, so the call is null-conditional.
        soundSource?.Play();
    }
}
