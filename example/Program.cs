// The start: does the host's part of the engine and no more. It builds the Smithy and Smithing
// scenes with the objects and fields their scripts use (as scene files would), then plays the main
// loop as a player would: unlock the Sword through the story, pick it in the hub, forge its blade
// on the anvil, validate, and see the inventory back in the hub.
using System;
using System.Linq;
using Fungus;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    const float FrameTime = 1f / 60f;

    static readonly IntGameEvent selected = ScriptableObject.CreateInstance<IntGameEvent>();
    static readonly BoolGameEvent successFailure = ScriptableObject.CreateInstance<BoolGameEvent>();
    static readonly Metal metal = CreateMetal();
    static GameManager Game => Manager<GameManager>.SO;
    static InventoryManager Inventory => Manager<InventoryManager>.SO;

    static int Main()
    {
        Host.RegisterScene("Smithy", BuildSmithy);
        Host.RegisterScene("Smithing", BuildSmithing);

        Game.ChangeScene("Smithy");
        Host.Frame(FrameTime);
        Say("scene Smithy");

        // The story unlocks the Sword; the hub reads the inventory when it opens.
        Find<Flowchart>().ExecuteBlock("Unlock Sword");
        Say("story unlocked: " + string.Join(", ", Inventory.Templates.Select(t => t.WeaponName)));
        Game.RestartScene();
        Host.Frame(FrameTime);

        Click(Find<SmithyUI>().transform.Find("Smithing").GetComponent<Button>());
        Pick("Sword");
        Pick("Blade");
        for (var i = 0; i < 600 && Game.SceneName != "Smithing"; i++) Host.Frame(FrameTime);
        Say("scene " + Game.SceneName);
        if (Game.SceneName != "Smithing") return 1;

        if (!Forge()) return 1;

        Click(Find<ValidateButton>().GetComponent<Button>());
        Host.Frame(FrameTime);
        Say("scene " + Game.SceneName);
        var part = Inventory.Parts.FirstOrDefault();
        foreach (var p in Inventory.Parts) Say($"inventory: #{p.Id} {p.Template.PartName} of the {p.Template.Weapon.WeaponName}, smithing grade {p.SmithingGrade}");
        return Game.SceneName == "Smithy" && part.SmithingGrade > Weapon.Grade.None ? 0 : 1;
    }

    static void Say(string line) => Console.WriteLine(line);

    static T Find<T>() where T : UnityEngine.Object => Resources.FindObjectsOfTypeAll<T>().First();

    static void Click(Button button) => button.OnPointerClick(new PointerEventData());

    /// <summary>Clicks the menu item with that name.</summary>
    static void Pick(string name)
    {
        var item = Resources.FindObjectsOfTypeAll<InventoryWindowItem>()
            .First(i => i.isActiveAndEnabled && i.GetComponentInChildren<Text>().text == name);
        Say("pick " + name);
        item.OnPointerClick(new PointerEventData());
        Host.Frame(FrameTime);
    }

    static Metal CreateMetal()
    {
        var steel = ScriptableObject.CreateInstance<Metal>();
        steel.CoolingFactor = 10f;
        steel.ResistanceCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(300f, 1f));
        return steel;
    }

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static void BuildSmithy()
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        var item = Make("Item", prefabs.transform, typeof(Image), typeof(InventoryWindowItem));
        Host.SetField(item.GetComponent<InventoryWindowItem>(), "selectedEvent", selected);
        Make("Label", item.transform, typeof(Text));
        Make("Inner", item.transform, typeof(Image));
        Make("Text", Make("Counter", item.transform, typeof(Image)).transform, typeof(Text));
        var fade = Make("Fade", prefabs.transform, typeof(Image), typeof(Fade));

        var story = new GameObject("Flowchart", typeof(Flowchart), typeof(Block));
        var block = story.GetComponent<Block>();
        block.BlockName = "Unlock Sword";
        var unlock = story.AddComponent<UnlockWeapon>();
        Host.SetField(unlock, "weapon", Resources.Load<Weapon>("Weapons/Sword"));
        block.CommandList.Add(unlock);

        var menu = Make("Menu", null, typeof(VerticalLayoutGroup), typeof(SmithyMenu));
        Make("List", menu.transform, typeof(VerticalLayoutGroup));
        var smithyMenu = menu.GetComponent<SmithyMenu>();
        Host.SetField(smithyMenu, "itemPrefab", item.GetComponent<InventoryWindowItem>());
        Host.SetField(smithyMenu, "fadePrefab", fade.GetComponent<Fade>());
        Host.SetField(smithyMenu, "selectedEvent", selected);
        Host.SetField(smithyMenu, "fadeColor", Color.black);
        Host.SetField(smithyMenu, "flowchart", story.GetComponent<Flowchart>());

        var ui = Make("SmithyUI", null, typeof(Canvas), typeof(SmithyUI));
        var smithyUI = ui.GetComponent<SmithyUI>();
        Host.SetField(smithyUI, "selectedEvent", selected);
        Host.SetField(smithyUI, "menu", smithyMenu);
        foreach (var (field, name, open) in new (string, string, UnityEngine.Events.UnityAction)[] {
            ("smithingButton", "Smithing", smithyUI.OpenSmithingDialog),
            ("sharpeningButton", "Sharpening", smithyUI.OpenSharpeningDialog),
            ("assemblingButton", "Assembling", smithyUI.OpenAssemblingDialog) })
        {
            var button = Make(name, ui.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(open);
            Host.SetField(smithyUI, field, button);
        }
        Make("TMPWEAPONINV", ui.transform, typeof(Text)).GetComponent<Text>().text = "Weapons\n";
    }

    static void BuildSmithing()
    {
    }

    /// <summary>Plays the anvil until the validator raises success; false if it could not.</summary>
    static bool Forge()
    {
        return false;
    }
}
