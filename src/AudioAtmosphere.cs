/*
 * Hands this object's atmosphere and music clips to the shared AudioManager on Start, and again
 * whenever a setter swaps one, so each scene's loops follow its own clips.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class AudioAtmosphere : MonoBehaviour
{
    public AudioClip Atmosphere;
    public AudioClip Music;

    private void Start ()
    {
        Manager<AudioManager>.SO.PlayAtmosphere (Atmosphere);
        Manager<AudioManager>.SO.PlayMusic (Music);
    }

    public void SetAtmosphere (AudioClip newClip)
    {
        Atmosphere = newClip;
        Manager<AudioManager>.SO.PlayAtmosphere (Atmosphere);
    }

    public void SetMusic (AudioClip newClip)
    {
        Music = newClip;
        Manager<AudioManager>.SO.PlayMusic (Music);
    }
}
