/*
 * Checks the scene flow using a Probe in each scene that records the argument passed to Configure.
 * ChangeScene delivers the argument, RestartScene delivers it again, and ChangeToPreviousScene
 * goes back without one.
 */
using UnityEngine;
using Xunit;

public class SceneFlowTests : EngineTest
{
    class Probe : MonoBehaviour
    {
        public static object Received;
        void Configure(object argument) => Received = argument;
    }

    public SceneFlowTests()
    {
        Probe.Received = null;
        foreach (var name in new[] { "Smithy", "Smithing" })
            Host.RegisterScene(name, () => new GameObject(name).AddComponent<Probe>());
    }

    [Fact]
    public void ChangeSceneHandsTheArgumentAndRestartKeepsTheWayBack()
    {
        Game.ChangeScene("Smithy");
        Host.Frame();
        Game.ChangeScene("Smithing", 42);
        Host.Frame();
        Assert.Equal("Smithing", Game.SceneName);
        Assert.Equal(42, Probe.Received);
        Assert.NotNull(GameObject.Find("Smithing"));
        // After the frame, only the new scene's object exists.
        Assert.Null(GameObject.Find("Smithy"));

        Probe.Received = null;
        Game.RestartScene();
        Host.Frame();
        Assert.Equal(42, Probe.Received);

        Probe.Received = null;
        Game.ChangeToPreviousScene();
        Host.Frame();
        Assert.Equal("Smithy", Game.SceneName);
        Assert.Null(Probe.Received);
    }

    [Fact]
    public void ChangeToPreviousSceneFallsBackToSmithy()
    {
        // No scene has been loaded yet, so there is no previous one and Smithy is used.
        Game.ChangeToPreviousScene();
        Host.Frame();
        Assert.Equal("Smithy", Game.SceneName);
    }
}
