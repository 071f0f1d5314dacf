/*
 * Pauses the game and blocks gameplay input while it shows a confirmation prompt whose texts and
 * confirm action come from ModalConfirmParameters. Hide reverses both changes. If the object
 * starts inactive, the SetActive(true) in Show runs Awake first, so the cached button texts exist
 * before they are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalConfirm : MonoBehaviour
{
    public Text text;
    public Button confirmButton;
    public Button cancelButton;

    private Text confirmButtonText;
    private Text cancelButtonText;

    void Awake()
    {
        confirmButtonText = confirmButton.GetComponentInChildren<Text>();
        cancelButtonText = cancelButton.GetComponentInChildren<Text>();
    }
    public void Hide()
    {
        gameObject.SetActive(false);
        GameManager.SO.Inputs.EnableGameplay();
        Time.timeScale = 1;
    }

    public void Show(ModalConfirmParameters parameters)
    {
        gameObject.SetActive(true);
        GameManager.SO.Inputs.DisableGameplay();
        Time.timeScale = 0;
        text.text = parameters.text;
        confirmButtonText.text = parameters.confirmText;
        cancelButtonText.text = parameters.cancelText;
        // Clearing old listeners means only the current parameters' action runs. Hide runs before
        // onConfirm, so time and input are restored first.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() =>
        {
            Hide();
            parameters.onConfirm();
        });
    }
}
