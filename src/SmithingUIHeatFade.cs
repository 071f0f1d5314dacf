/*
 * Plays a clip while fading the image to black and back, each half lasting half the clip's length.
 * Gameplay input is disabled until the fade ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SmithingUIHeatFade : MonoBehaviour
{
    public UnityEvent duringFade;
    public UnityEvent afterFade;

    private AudioSource audioSource;
    private Image fade;

    private Color black = new Color(0, 0, 0, 1);
    private Color transparent = new Color(0, 0, 0, 0);

    public void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        fade = GetComponent<Image>();

        fade.color = transparent;
    }

    public void FadeToAudioClip(AudioClip clip)
    {
        audioSource.clip = clip;

        Manager<InputsManager>.SO.DisableGameplay();

        // Resetting to transparent makes the first tween always start from clear.
        fade.color = transparent;
        // duringFade fires at full black, which is the midpoint of the clip.
        fade.DOColor(black, audioSource.clip.length / 2).OnComplete(() => duringFade.Invoke());
        // Both tweens start together, so the delay orders them. For a 2-second clip, clearing
        // begins at 1 second, and afterFade runs and input returns at 2 seconds.
        fade.DOColor(transparent, audioSource.clip.length / 2).SetDelay(audioSource.clip.length / 2).OnComplete(() => { afterFade.Invoke(); Manager<InputsManager>.SO.EnableGameplay(); });

        audioSource.Play();
    }
}
