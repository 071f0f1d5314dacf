/*
 * Holds a gameplay-input flag, set on enable; GetGameplayButtonDown reports a press only while
 * that flag is on, so input can be muted wholesale.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "Managers/InputsManager")]
public class InputsManager : Manager<InputsManager>
{
    public bool Gameplay { get; protected set; }

    private void OnEnable ()
    {
        EnableGameplay ();
    }

    public void EnableGameplay ()
    {
        Gameplay = true;
    }

    public void DisableGameplay ()
    {
        Gameplay = false;
    }

    public bool GetGameplayButtonDown (string buttonName)
    {
        return Gameplay && Input.GetButtonDown (buttonName);
    }
}
