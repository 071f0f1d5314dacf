/*
 * Owns two looping AudioSources, one for atmosphere and one for music, and spawns sound effects
 * through AutokillAudioSource. Both sources are built once, on the first active-scene change after
 * OnEnable, on an object kept across scene loads. Until then PlayAtmosphere and PlayMusic do
 * nothing. Each play call restarts its source only when the clip differs, so a scene that passes
 * the same clip keeps the loop running without interruption.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

[CreateAssetMenu (menuName = "Managers/AudioManager")]
public class AudioManager : Manager<AudioManager>
{
    [SerializeField] private AudioMixerGroup SFXMixerGroup;
    [SerializeField] private AudioMixerGroup AtmosphereMixerGroup;
    [SerializeField] private AudioMixerGroup MusicMixerGroup;

    private GameObject manager;
    private AudioSource atmosphere;
    private AudioSource music;

    public void PlayAtmosphere (AudioClip clip)
    {
        if (atmosphere != null && atmosphere.clip != clip)
        {
            atmosphere.clip = clip;

            // A null clip stops the channel instead of playing silence.
            if (atmosphere.clip != null) atmosphere.Play ();
            else atmosphere.Stop ();
        }
    }

    public void PlayMusic (AudioClip clip)
    {
        if (music != null && music.clip != clip)
        {
            music.clip = clip;

            if (music.clip != null) music.Play ();
            else music.Stop ();
        }
    }

    public void PlaySFX (AudioClip clip, bool keepAlive = false)
    {
        var sfxObject = AutokillAudioSource.Instantiate (clip, SFXMixerGroup, keepAlive);
        sfxObject.name = "[AudioManager] " + clip.name;

        // Kept-alive effects are parented under the persistent object, so they outlive scene loads
        // along with it.
        if (keepAlive && manager != null) sfxObject.transform.SetParent (manager.transform);
    }

    private void OnEnable ()
    {
        SceneManager.activeSceneChanged += OnActiveSceneChanged;
    }

    private void OnActiveSceneChanged (Scene current, Scene next)
    {
        if (manager != null) return;

        manager = new GameObject ();
        DontDestroyOnLoad (manager);

        manager.name = "AudioManager";

        atmosphere = manager.AddComponent<AudioSource>();
        atmosphere.outputAudioMixerGroup = AtmosphereMixerGroup;
        atmosphere.loop = true;

        music = manager.AddComponent<AudioSource>();
        music.outputAudioMixerGroup = MusicMixerGroup;
        music.loop = true;
    }
}
