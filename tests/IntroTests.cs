/*
 * Starts each test in an Intro scene with an IntroManager and checks its shortcuts. Each shortcut
 * should load the right scene and hand it the right object, which a Probe in the target scene
 * records through its Configure message.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class IntroTests : EngineTest
{
    class Probe : MonoBehaviour
    {
        /// <summary>
        /// Static so the record survives the probe's scene being unloaded; the constructor clears
        /// it because static state outlives a test.
        /// </summary>
        public static readonly List<object> Received = new List<object>();
        void Configure(object argument) => Received.Add(argument);
    }

    readonly IntroManager intro;

    public IntroTests()
    {
        Probe.Received.Clear();
        Host.RegisterScene("Intro", () => new GameObject("Intro").AddComponent<IntroManager>());
        foreach (var name in new[] { "Smithing", "Sharpening", "Assembling" })
            Host.RegisterScene(name, () => new GameObject(name).AddComponent<Probe>());
        Game.ChangeScene("Intro");
        Host.Frame();
        intro = Resources.FindObjectsOfTypeAll<IntroManager>()[0];
    }

    object Go(System.Action shortcut, string scene)
    {
        shortcut();
        Host.Frame();
        Assert.Equal(scene, Game.SceneName);
        // Returns the argument delivered by the latest load.
        return Probe.Received[^1];
    }

    [Fact]
    public void ShortcutsHandTheLoadedTemplatesToTheirScenes()
    {
        var spear = Resources.Load<Weapon>("Weapons/Spear");
        Assert.Same(Resources.Load<WeaponPart>("Weapons/Sword/Blade"), ((WeaponPartResult)Go(intro.GoToSwordSmithing, "Smithing")).Template);
        Game.ChangeToPreviousScene();
        Host.Frame();
        Assert.Same(spear.Parts[0], ((WeaponPartResult)Go(intro.GoToSpearSmithing, "Smithing")).Template);
        Game.ChangeToPreviousScene();
        Host.Frame();
        // Sharpening is expected to receive this very inventory part, the spear tip smithed to
        // Good.
        var tip = Inventory.Parts.Add(new WeaponPartResult { Template = spear.Parts[0], SmithingGrade = Weapon.Grade.Good });
        Assert.Equal(tip, Go(intro.GoToSpearSharpening, "Sharpening"));
        Game.ChangeToPreviousScene();
        Host.Frame();
        Assert.Same(spear, Go(intro.GoToSpearAssembling, "Assembling"));
    }

    [Fact]
    public void SpearSharpeningWithNoTipStaysInTheIntro()
    {
        // Only a spear body is in the inventory, so sharpening has no tip and the scene stays
        // Intro.
        Inventory.Parts.Add(new WeaponPartResult { Template = Resources.Load<WeaponPart>("Weapons/Spear/Body") });
        intro.GoToSpearSharpening();
        Host.Frame();
        Assert.Equal("Intro", Game.SceneName);
    }
}
