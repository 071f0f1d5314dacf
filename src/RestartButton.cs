/*
 * Restart control that asks for confirmation through ModalConfirm before reloading the scene. It
 * hides itself when successFailureEvent reports success and shows itself on failure. Awake points
 * the shared parameters' onConfirm at Restart.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class RestartButton : MonoBehaviour
{
  [Header("Confirmation")]
  public ModalConfirm confirmationModal;
  public ModalConfirmParameters confirmationParameters;

  [Header("Events")] [SerializeField] private BoolGameEvent successFailureEvent;

  [Header("Audio")] [SerializeField] private AudioClip audioClip;
  private void Awake()
  {
    // Removing before adding keeps this handler from being registered twice on the shared event
    // asset.
    successFailureEvent.RemoveListener(SuccessEvent);
    successFailureEvent.AddListener(SuccessEvent);
    confirmationParameters.onConfirm = Restart;
  }
  
  /// <summary>
  /// Restart current level
  /// </summary>
  public void Restart()
  {
    if(audioClip != null)
      AutokillAudioSource.Instantiate(audioClip, GameManager.SO.SFXMixerGroup);
    GameManager.SO.RestartScene();
  }

  /// <summary>
  /// Ask confirmation then restart current level
  /// </summary>
  public void OnClick()
  {
    confirmationModal.Show(confirmationParameters);
  }

  void OnDestroy()
  {
    successFailureEvent.RemoveListener(SuccessEvent);
  }
  
  void SuccessEvent(bool success)
  {
    if(success)
      gameObject.SetActive(false);
    else
      gameObject.SetActive(true);
  }
}
