/*
 * Xunit tests drive the smithy menu, the inventory window and the assembling drop zones through
 * scenes that the constructor registers with the test host. Each scene is built from bare
 * GameObjects, and private fields are wired through Host.SetField. A test fills Inventory with
 * parts and weapon templates and changes scene through Load. Do, Pick, Tab and Filter then act,
 * step one frame and return the visible labels. ItemPrefab creates the IntGameEvent whose raises
 * land in picks, and the menu and the drop slots both reuse it, so every builder calls ItemPrefab
 * before wiring those fields.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using G = Weapon.Grade;
using P = InventoryWindow.PhaseFilterMode;

public class SmithyTests : EngineTest
{
    class Probe : MonoBehaviour
    {
        /// <summary>
        /// Set by Configure; FadeTo returns it after a scene change so a test can compare it with
        /// the part the smithy handed on.
        /// </summary>
        public static object Received;
        void Configure(object argument) => Received = argument;
    }

    /// <summary>
    /// One event object is passed to every pointer and drag handler here, and no position is ever
    /// set on it.
    /// </summary>
    static readonly PointerEventData E = new();
    static Weapon Sword => Resources.Load<Weapon>("Weapons/Sword");
    static Weapon Spear => Resources.Load<Weapon>("Weapons/Spear");
    /// <summary>
    /// Every id raised on the selected event, in order; tests compare it with part ids to see which
    /// item a click chose.
    /// </summary>
    readonly List<int> picks = new();
    /// <summary>
    /// Filled only by BuildAssembling.
    /// </summary>
    readonly DropZone[] slots = new DropZone[3];
    IntGameEvent selected;
    SmithyMenu menu;
    Flowchart flowchart;
    Button[] buttons;
    Text weapons;
    InventoryWindow window;
    DropZones zones;
    /// <summary>
    /// Stays null until the drop zones raise their success event, and SlotRefusesAnotherPart checks
    /// that it is still null.
    /// </summary>
    bool? success;

    /// <summary>
    /// Only builders are registered here; a scene's objects are created when Game.ChangeScene loads
    /// it.
    /// </summary>
    public SmithyTests()
    {
        foreach (var name in new[] { "Smithing", "Sharpening" })
            Host.RegisterScene(name, () => new GameObject(name).AddComponent<Probe>());
        Host.RegisterScene("Smithy", BuildSmithy);
        Host.RegisterScene("Assembling", BuildAssembling);
        Host.RegisterScene("Inventory", BuildWindow);
    }

    static GameObject Child(GameObject parent, string name)
    {
        // A RectTransform is added so UI layout groups can arrange the child, and a null parent
        // leaves it at the root.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent?.transform, false);
        return go;
    }

    // An item prefab, grade backgrounds named after the grades.
    InventoryWindowItem ItemPrefab()
    {
        // A fresh event is made on each call, so a builder run later replaces the one that the
        // earlier fields and picks listener used.
        selected = ScriptableObject.CreateInstance<IntGameEvent>();
        selected.AddListener(picks.Add);
        var go = Child(new GameObject("Prefabs"), "Item");
        // Deactivating the holder also keeps the template, and siblings added later such as Fade
        // and Tab, inactive.
        go.transform.parent.gameObject.SetActive(false);
        go.AddComponent<Image>();
        Child(go, "Label").AddComponent<Text>();
        Child(go, "Inner").AddComponent<Image>();
        Child(Child(go, "Counter").AddComponent<Image>().gameObject, "Count").AddComponent<Text>();
        var item = go.AddComponent<InventoryWindowItem>();
        Host.SetField(item, "selectedEvent", selected);
        // Three backgrounds whose sprite names equal the grade names, so tests read Inner(i).name
        // to see which grade an item shows.
        Host.SetField(item, "gradeGraphics", new[] { "Ok", "Good", "Perfect" }.Select(g => new InventoryWindowItem.GradeUIGraphics { Background = new Sprite { name = g } }).ToArray());
        return item;
    }

    void BuildSmithy()
    {
        var item = ItemPrefab();
        var fade = Child(item.transform.parent.gameObject, "Fade");
        fade.AddComponent<Image>();
        var go = Child(null, "Menu");
        go.AddComponent<VerticalLayoutGroup>();
        Child(go, "List").AddComponent<VerticalLayoutGroup>();
        menu = go.AddComponent<SmithyMenu>();
        flowchart = new GameObject("Flowchart").AddComponent<Flowchart>();
        foreach (var (field, value) in new (string, object)[] { ("itemPrefab", item), ("fadePrefab", fade.AddComponent<Fade>()),
            ("selectedEvent", selected), ("flowchart", flowchart) })
            Host.SetField(menu, field, value);
        var ui = Child(null, "SmithyUI").AddComponent<SmithyUI>();
        Host.SetField(ui, "menu", menu);
        // The order smithing, sharpening, assembling is the order of buttons[0..2] in the
        // interactable assertions, and each button is also stored on the UI under its name plus
        // "Button".
        buttons = new (string, UnityAction)[] { ("smithing", ui.OpenSmithingDialog), ("sharpening", ui.OpenSharpeningDialog), ("assembling", ui.OpenAssemblingDialog) }
            .Select(b => { var button = Child(ui.gameObject, b.Item1).AddComponent<Button>(); button.onClick.AddListener(b.Item2); Host.SetField(ui, b.Item1 + "Button", button); return button; }).ToArray();
        weapons = Child(Child(ui.gameObject, "TMPWEAPONINV"), "Text").AddComponent<Text>();
        // SpearAssembledByDragAndDrop expects a validated weapon to be appended to this text as "
        // - Spear (Ok)".
        weapons.text = "Weapons\n";
    }

    void BuildWindow()
    {
        var panel = Child(Child(null, "Window"), "Panel");
        Child(panel, "Title").AddComponent<Text>();
        var tabs = Child(panel, "CategoryButtons");
        Child(tabs, "Inner");
        Child(tabs, "Selector");
        Child(panel, "Items");
        var item = ItemPrefab();
        var tab = Child(item.transform.parent.gameObject, "Tab");
        tab.AddComponent<Image>();
        tab.AddComponent<Button>();
        window = panel.transform.parent.gameObject.AddComponent<InventoryWindow>();
        window.AutoOpen = true;
        // Tab 0 is Blades and tab 1 is Grips, and the opened window's title is the name of the
        // current tab.
        window.Categories = new[] { (WeaponPart.Type.Blade, "Blades"), (WeaponPart.Type.Grip, "Grips") }
            .Select(c => new InventoryWindow.CategoryDefinition { Category = c.Item1, Name = c.Item2 }).ToArray();
        Host.SetField(window, "inventoryWindowItem", item.gameObject);
        Host.SetField(window, "inventoryWindowCategoryButton", tab);
    }

    // Drag mode; three slots share the drop event.
    void BuildAssembling()
    {
        // BuildWindow calls ItemPrefab, so selected is the window's event when the slots below are
        // wired to it.
        BuildWindow();
        window.ValidationMode = InventoryWindow.Mode.Drag;
        window.PhaseFilter = P.Assembling;
        window.DragCanvas = new GameObject("DragCanvas").AddComponent<Canvas>();
        zones = new GameObject("DropZones").AddComponent<DropZones>();
        zones.DragLayer = window.DragCanvas.transform;
        var done = ScriptableObject.CreateInstance<BoolGameEvent>();
        done.AddListener(value => success = value);
        Host.SetField(zones, "successEvent", done);
        // All three slots raise drops on the same selected event.
        for (var i = 0; i < 3; i++)
        {
            var slot = Child(zones.gameObject, "Slot");
            slot.AddComponent<Image>();
            Child(slot, "Label").AddComponent<Text>();
            Host.SetField(slots[i] = slot.AddComponent<DropZone>(), "dropItemEvent", selected);
        }
    }

    /// <summary>
    /// Returns the entry that Inventory.Parts.Add gives back; tests use it for Id and equality.
    /// Sharpening defaults to None, meaning not yet sharpened.
    /// </summary>
    static WeaponPartResult Add(string part, G smithing, G sharpening = G.None) => Inventory.Parts.Add(new WeaponPartResult
        { Template = Resources.Load<WeaponPart>("Weapons/" + part), SmithingGrade = smithing, SharpeningGrade = sharpening });

    string[] Load(string scene, object argument = null, params Weapon[] templates)
    {
        // Templates are added before the scene change so the smithy sees them when it builds its
        // buttons.
        foreach (var template in templates) Inventory.Templates.Add(template);
        return Do(() => Game.ChangeScene(scene, argument));
    }

    static string Label(Component c) => c.GetComponentInChildren<Text>().text;
    static Color Tint(Component c) => c.GetComponent<Image>().color;
    static Sprite Inner(Component c) => c.transform.Find("Inner").GetComponent<Image>().sprite;
    /// <summary>
    /// Unity's overloaded bool is used, so a window that was never built or is destroyed falls back
    /// to the menu's items.
    /// </summary>
    InventoryWindowItem[] Items => (window ? window.transform.Find("Panel/Items") : menu.transform).GetComponentsInChildren<InventoryWindowItem>();

    // Runs the action and a frame; the items shown in the window (after its title), else in the menu.
    string[] Do(System.Action action)
    {
        action();
        Host.Frame();
        // In the window each entry reads label, " x" and counter, after the title, for example
        // "Blades", "Blade (+) x2"; the menu gives the labels alone.
        return window ? Items.Select(i => Label(i) + " x" + Label(i.transform.Find("Counter"))).Prepend(Label(window)).ToArray() : Items.Select(Label).ToArray();
    }

    string[] Pick(string name) => Do(() => Items.First(i => Label(i) == name).OnPointerClick(E));
    string[] Tab(int index) => Do(() => window.transform.Find("Panel/CategoryButtons/Inner").GetChild(index).GetComponent<Button>().OnPointerClick(E));
    string[] Filter(P mode) => Do(() => { window.PhaseFilter = mode; window.Open(); });

    object FadeTo(string scene)
    {
        // Gives a fade up to 60 frames to reach the scene, then asserts that it arrived.
        for (var i = 0; i < 60 && Game.SceneName != scene; i++) Host.Frame();
        Assert.Equal(scene, Game.SceneName);
        return Probe.Received;
    }

    // Drags the first item over the slot; the slot's tint meanwhile.
    Color Drop(DropZone slot)
    {
        Items[0].OnBeginDrag(E);
        // While dragging, a copy sits on the drag canvas with its item component disabled.
        Assert.False(window.DragCanvas.GetComponentInChildren<InventoryWindowItem>().enabled);
        slot.OnPointerEnter();
        // The tint is read while the pointer is over the slot: green for a part it accepts, red
        // for one it refuses.
        var tint = Tint(slot);
        Items[0].OnEndDrag(E);
        slot.OnPointerExit();
        Host.Frame();
        return tint;
    }

    [Fact]
    public void SmithingMenuFadesIntoSmithing()
    {
        Add("Sword/Blade", G.Good, G.Good);
        Load("Smithy", null, Sword, Spear);
        // With templates and one already sharpened blade, smithing and assembling are expected on
        // and sharpening off.
        Assert.Equal(new[] { true, false, true }, buttons.Select(b => b.interactable));

        Assert.Equal(new[] { "Sword", "Spear" }, Do(() => buttons[0].OnPointerClick(E)));
        // Picking a weapon lists its parts, and picking a part starts a fade with gameplay input
        // off until the fade is over.
        Assert.Equal(new[] { "Tip", "Body" }, Pick("Spear"));
        Pick("Tip");
        Assert.False(Manager<InputsManager>.SO.Gameplay);
        // The argument is a new result holding only the chosen template, with no grades.
        Assert.Equal(new WeaponPartResult { Template = Spear.Parts[0] }, FadeTo("Smithing"));
        Host.Frames(40);
        Assert.True(Manager<InputsManager>.SO.Gameplay);
    }

    [Fact]
    public void MenusStayShutWithNothingIgnoreWrongPicksAndFollowTheStep()
    {
        Load("Smithy");
        // With no templates and no parts, no button is interactable and no Open call shows the
        // menu.
        Assert.Equal(new[] { false, false, false }, buttons.Select(b => b.interactable));
        menu.OpenSmithing();
        menu.OpenSharpening();
        menu.OpenAssembling();
        Assert.False(menu.gameObject.activeSelf);

        Load("Smithy", null, Sword, Spear);
        var tip = Add("Spear/Tip", G.Good);
        Add("Spear/Body", G.Ok);
        Add("Sword/Blade", G.None);
        menu.OpenAssembling();
        Assert.False(menu.gameObject.activeSelf);
        Do(menu.OpenSmithing);
        // An id that matches no listed entry leaves nothing shown.
        Assert.Empty(Do(() => selected.Raise(-1)));
        Do(menu.OpenSmithing);
        Pick("Sword");
        // The tip's id was raised while the Sword list was open, so it does not belong to the list
        // and still nothing is shown.
        Assert.Empty(Do(() => selected.Raise(tip.Template.GetInstanceID())));
        Do(menu.OpenSharpening);
        Assert.Equal(new[] { "Blade" }, Pick("Sword"));
        Pick("Blade");
        Host.Frames(60);
        // An unsmithed blade is listed for sharpening, but picking it is expected to leave the
        // scene unchanged.
        Assert.Equal("Smithy", Game.SceneName);

        // The flowchart's Step variable narrows the lists: "2_4" leaves only the spear tip for
        // smithing, "3_3" only the spear body for sharpening, and an empty step lists both.
        flowchart.SetStringVariable("Step", "2_4");
        Assert.Equal(new[] { "Spear" }, Do(menu.OpenSmithing));
        Assert.Equal(new[] { "Tip" }, Pick("Spear"));
        menu.HardClose();
        flowchart.SetStringVariable("Step", "3_3");
        Assert.Equal(new[] { "Spear" }, Do(menu.OpenSharpening));
        Assert.Equal(new[] { "Body" }, Pick("Spear"));
        menu.Close();
        flowchart.SetStringVariable("Step", "");
        Do(menu.OpenSharpening);
        // "(+)" marks the tip's Good smithing grade.
        Assert.Equal(new[] { "Tip (+)", "Body" }, Pick("Spear"));
        Pick("Tip (+)");
        Assert.Equal(tip, FadeTo("Sharpening"));
    }

    [Fact]
    public void WindowGroupsPartsAndClickSelects()
    {
        Add("Sword/Blade", G.Good, G.Good);
        Add("Sword/Blade", G.Good, G.Perfect);
        Add("Sword/Blade", G.Perfect, G.Perfect);
        Add("Spear/Tip", G.Ok, G.Ok);
        var body = Add("Spear/Body", G.Good, G.Good);
        // Parts group by template and label: the Good/Good and Good/Perfect blades share "Blade
        // (+) x2", the Perfect one shows "(++)", and Body waits in the Grips tab.
        Assert.Equal(new[] { "Blades", "Blade (+) x2", "Blade (++) x1", "Tip x1" }, Load("Inventory"));
        Assert.Equal(new[] { "Good", "Perfect", "Ok" }, Items.Select(i => Inner(i).name));

        Assert.Equal(new[] { "Grips", "Body (+) x1" }, Tab(1));
        // A drag followed by a click in the default mode records only the click, so picks holds
        // the body id once.
        Items[0].OnBeginDrag(E);
        Items[0].OnEndDrag(E);
        Items[0].OnPointerClick(E);
        Assert.Equal(new[] { body.Id }, picks);
    }

    [Fact]
    public void WindowFiltersAndDisabledItems()
    {
        var blade = Add("Sword/Blade", G.Good);
        Add("Spear/Tip", G.Good, G.Ok);
        Load("Inventory");
        // Configured with Spear and no phase filter, only the spear's tip is listed.
        window.Configure(Spear);
        Assert.Equal(new[] { "Blades", "Tip x1" }, Filter(P.None));
        window.Configure(null);
        // The sharpening filter keeps the unsharpened blade, and its inner image has no sprite.
        Assert.Equal(new[] { "Blades", "Blade x1" }, Filter(P.Sharpening));
        Assert.Null(Inner(Items[0]));
        // The assembling filter keeps only the sharpened tip.
        Assert.Equal(new[] { "Blades", "Tip x1" }, Filter(P.Assembling));
        Filter(P.None);
        window.Disable(blade.Id);
        Items[0].OnPointerClick(E);
        // The disabled item is dimmed to red 0.54 and its click is ignored, while the other item
        // stays at full red.
        Assert.Equal((.54f, 1f), (Tint(Items[0]).r, Tint(Items[1]).r));
        window.Enable(blade.Id);
        Items[0].OnPointerClick(E);
        Assert.Equal(Color.white, Tint(Items[0]));
        Assert.Equal(new[] { blade.Id }, picks);
    }

    [Fact]
    public void SpearAssembledByDragAndDrop()
    {
        Add("Spear/Tip", G.Good, G.Good);
        Add("Spear/Body", G.Ok, G.Good);
        var blade = Add("Sword/Blade", G.Good, G.Good);
        var dull = Add("Spear/Tip", G.Good);
        Load("Smithy", null, Spear);
        Do(() => buttons[2].OnPointerClick(E));
        Pick("Spear");
        FadeTo("Assembling");
        // Only sharpened spear parts appear in the assembling window, so the blade and the dull
        // tip are absent and Body waits in the Grips tab.
        Assert.Equal(new[] { "Blades", "Tip (+) x1" }, Do(() => { }));

        Assert.Equal(Color.green, Drop(slots[0]));
        // After the drop, no copy is left on the drag canvas.
        Assert.Equal(0, window.DragCanvas.transform.childCount);
        Tab(1);
        Drop(slots[1]);
        Assert.Equal(new[] { "Tip", "Body" }, slots.Take(2).Select(Label));
        // Filling both needed slots raises success true before validation.
        Assert.True(success);

        zones.OnClickValidate();
        Host.Frame();
        Assert.Equal("Weapons\n - Spear (Ok)", weapons.text);
        // Validation removes the used tip and body, leaving the blade and the dull tip in their
        // order.
        Assert.Equal(new[] { blade.Id, dull.Id }, Inventory.Parts.Select(p => p.Id));
    }

    [Fact]
    public void SlotRefusesAnotherPart()
    {
        Add("Spear/Tip", G.Good, G.Good);
        Load("Assembling", Spear);
        // A tip is refused by the second slot; it turns red while hovered, neither slot is filled,
        // and the tint goes back to white.
        Assert.Equal(Color.red, Drop(slots[1]));
        Assert.Equal((false, false, Color.white), (slots[0].IsFilled, slots[1].IsFilled, Tint(slots[1])));
        Drop(slots[0]);
        zones.OnClickValidate();
        // With the body missing, validation raises nothing and creates no weapon.
        Assert.Equal((null, 0), (success, Inventory.Weapons.Count));
    }
}
