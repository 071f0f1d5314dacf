/*
 * Switches scenes while carrying one argument into the next scene. ChangeScene records the scene
 * being left and stores the argument. On the active-scene change, the new scene's root objects and
 * their children receive a Configure message with that argument, which is how DropZone and Piece
 * get their data. A null argument sends nothing.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

[CreateAssetMenu (menuName = "Managers/GameManager")]
public class GameManager : Manager<GameManager>
{
    public InputsManager Inputs { get; private set; }
    public InventoryManager Inventory { get; private set; }
    public string SceneName => SceneManager.GetActiveScene ().name;

    [Header ("Audio")]
    public AudioMixerGroup SFXMixerGroup;

    private string previousSceneName = null;
    private object sceneArgument;

    private void OnEnable ()
    {
        Inputs = Manager<InputsManager>.SO;
        Inventory = Manager<InventoryManager>.SO;

        SceneManager.activeSceneChanged += OnActiveSceneChanged;
    }

    private void OnActiveSceneChanged (Scene current, Scene next)
    {
        if (sceneArgument == null) return;

        foreach (var go in SceneManager.GetActiveScene ().GetRootGameObjects ())
        {
            go.BroadcastMessage ("Configure", sceneArgument, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void ChangeScene (string sceneName, object argument = null)
    {
        previousSceneName = SceneManager.GetActiveScene ().name;
        sceneArgument = argument;
        SceneManager.LoadScene (sceneName);
    }

    public void ChangeToPreviousScene ()
    {
        ChangeScene (previousSceneName ?? "Smithy", null);
    }

    public void RestartScene ()
    {
        // ChangeScene overwrites the recorded previous scene with the current one, so the older
        // value is put back afterwards.
        var prev = previousSceneName;
        ChangeScene (SceneName, sceneArgument);
        previousSceneName = prev;
    }
}
