using UnityEngine;
using Xunit;

// The engine stand-in keeps static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine.</summary>
public abstract class EngineTest
{
    protected EngineTest() => Host.Reset();

    protected static GameManager Game => Manager<GameManager>.SO;
    protected static InventoryManager Inventory => Manager<InventoryManager>.SO;

    /// <summary>Registers an empty scene under each name and loads the first.</summary>
    protected static void LoadEmptyScenes(params string[] names)
    {
        foreach (var name in names) Host.RegisterScene(name, () => { });
        Game.ChangeScene(names[0]);
        Host.Frame();
    }
}
