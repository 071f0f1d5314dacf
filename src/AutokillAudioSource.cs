/*
 * Spawns a temporary game object that plays one audio clip and destroys itself once playback ends.
 * The static Instantiate creates the object and adds this component, which brings in the required
 * AudioSource. It then sets the clip and mixer group through the null-guarded properties and calls
 * Play. Update destroys the object on the first frame it finds the source stopped after having
 * seen it play.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class AutokillAudioSource : MonoBehaviour
{
    private AudioSource source;
    /// <summary>
    /// Set only after a playing frame is seen, so the object is not destroyed before playback
    /// starts.
    /// </summary>
    private bool wasPlaying = false;

    public AudioClip Clip { get => source?.clip; set { if (source != null) source.clip = value; } }
    public AudioMixerGroup OutputAudioMixerGroup { get => source?.outputAudioMixerGroup; set { if (source != null) source.outputAudioMixerGroup = value; } }

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (source.isPlaying)
        {
            wasPlaying = true;
        }
        else if (wasPlaying)
        {
            Destroy(gameObject);
        }
    }

    public void Play()
    {
        if (Clip != null)
        {
            source.Play();
        }
    }

    public static AutokillAudioSource Instantiate(AudioClip clip, AudioMixerGroup mixerGroup = null, bool keepAlive = true)
    {
        GameObject go = new GameObject();

        if (keepAlive)
        {
            // With keepAlive the sound survives a scene load.
            DontDestroyOnLoad(go);
        }

        var source = go.AddComponent<AutokillAudioSource>();

        source.Clip = clip;
        source.OutputAudioMixerGroup = mixerGroup;
        source.Play();

        return source;
    }
}
