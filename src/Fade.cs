using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Object taking the whole screen to create a black fade between scenes
/// </summary>
public class Fade : MonoBehaviour
{
    private Image image;
    
    public event System.Action MidFade;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        image = GetComponent<Image>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by the scene manager to start fading process
    /// </summary>
    public void DoFade(Color opaqueColor, float duration)
    {
        var transparentColor = new Color(opaqueColor.r, opaqueColor.g, opaqueColor.b, 0);
        // Half the duration fades in and half fades out: a duration of 2 gives 1 second each way.
        duration *= .5f;
        
        gameObject.SetActive(true);
        Manager<InputsManager>.SO.DisableGameplay();
        image.color = transparentColor;
        // MidFade fires at full opacity and has no null check, so a subscriber must be registered
        // before calling.
        image.DOFade(opaqueColor.a, duration).OnComplete(
            () => MidFade.Invoke());
        // The fade-out waits for the fade-in by delay, then restores input and destroys the
        // object, so DoFade is single-use.
        image.DOFade(transparentColor.a, duration).SetDelay(duration).OnComplete(() =>
        {
            Manager<InputsManager>.SO.EnableGameplay();
            Destroy(gameObject);
        });
    }
}
