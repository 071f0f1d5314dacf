using System;
using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;

// green check button. Positioned in middle of part gradespot when gradespot is filled.
// Calls manager function to commit grade put towards that part
// signals game manager to switch back to gameplay
public class ValidateButton : MonoBehaviour
{
    [SerializeField] BoolGameEvent successFailureEvent; // event that tells grade success or failure
    [SerializeField] AGradable gradable; // gradable on GradeSpot where player placed materials

    WeaponPartResult currentResult; // used for validate button click

    // Remove and add - to handle edge case
    private void Awake()
    {
        // Removing first keeps this handler registered only once on the shared event asset, even
        // if it was already attached.
        successFailureEvent.RemoveListener(OnSuccessOrFailureEvent);
        successFailureEvent.AddListener(OnSuccessOrFailureEvent);
    }

    // sent from grade spot, when validate button has been created and positioned
    public void Configure(object argument)
    {
        // Always starts hidden, so only a later success event shows it. Outside Smithing and
        // Sharpening the previous result is kept.
        Hide();
        if (!new string[] { "Smithing", "Sharpening" }.Contains(Manager<GameManager>.SO.SceneName))
            return;

        currentResult = (WeaponPartResult)argument; // store weapon part result for button click
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    // player can only click if results were successful -> so now we need to
    // let manager know that grading was successful, that parts were updated
    public void OnClick()
    {
        // Without a template no grade is saved, but the scene still returns.
        if (currentResult.Template != null)
        {
            Manager<InventoryManager>.SO.GradePart(currentResult, gradable.Grade);
        }
        Manager<GameManager>.SO.ChangeToPreviousScene();
    }

    private void OnDestroy()
    {
        // The event asset outlives this button, so unsubscribe.
        successFailureEvent.RemoveListener(OnSuccessOrFailureEvent);
    }

    private void OnSuccessOrFailureEvent(bool success)
    {
        if(success)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }
}
