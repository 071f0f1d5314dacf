/*
 * Parent of the DropZone slots. Each frame it reports whether every slot is filled, and on
 * validation it turns the collected parts into a weapon and returns to the previous scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ScriptableObjectArchitecture;

public class DropZones : MonoBehaviour {
    [Header ("Links to components")]
    public Transform DragLayer;

    [Header ("Events")]
    [SerializeField] private BoolGameEvent successEvent;

    private Weapon weapon;
    bool canValidate = false;

    private void Configure (object argument)
    {
        weapon = (Weapon) argument;
    }

    private void Update ()
    {
        var _canValidate = GetComponentsInChildren<DropZone>().All (dropzone => dropzone.IsFilled);

        // The event fires only when the value changes, not every frame.
        if (canValidate != _canValidate)
        {
            canValidate = _canValidate;
            successEvent.Raise (canValidate);
        }
    }

    public void OnClickValidate ()
    {
        var dropzones = GetComponentsInChildren<DropZone>().Where (dropzone => dropzone.PartResult.HasValue);
        var parts = dropzones.Select (dropzone => dropzone.PartResult.Value).ToArray ();

        // Only zones holding a result contribute, so any empty slot leaves the count short and
        // validation does nothing.
        if (parts.Length != weapon.Parts.Length) return;

        Manager<InventoryManager>.SO.CreateWeapon (weapon, parts);
        Manager<GameManager>.SO.ChangeToPreviousScene ();
    }

    public void OnEnableDisableButton (Button button)
    {
        button.interactable = canValidate;
    }
}
