using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using G = Weapon.Grade;

public class InventoryWindowTests : EngineTest
{
    static readonly PointerEventData E = new PointerEventData();
    static Weapon Spear => Resources.Load<Weapon>("Weapons/Spear");
    static WeaponPart Part(string name) => Resources.Load<WeaponPart>("Weapons/" + name);
    readonly IntGameEvent selected = ScriptableObject.CreateInstance<IntGameEvent>();
    readonly Sprite[] backgrounds = { new Sprite(), new Sprite(), new Sprite() };
    InventoryWindow window;

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent?.transform, false);
        return go;
    }

    /// <summary>An item prefab (Label, Inner, Counter/Count) under an inactive holder.</summary>
    public static InventoryWindowItem ItemPrefab(IntGameEvent selected, Sprite[] backgrounds = null)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var go = Child(holder, "Item");
        go.AddComponent<Image>();
        Child(go, "Label").AddComponent<Text>();
        Child(go, "Inner").AddComponent<Image>();
        Child(Child(go, "Counter").AddComponent<Image>().gameObject, "Count").AddComponent<Text>();
        var item = go.AddComponent<InventoryWindowItem>();
        Host.SetField(item, "selectedEvent", selected);
        Host.SetField(item, "gradeGraphics", (backgrounds ?? new Sprite[0]).Select(s => new InventoryWindowItem.GradeUIGraphics { Background = s }).ToArray());
        return item;
    }

    void Build(InventoryWindow.Mode mode)
    {
        var go = Child(null, "Window");
        var panel = Child(go, "Panel");
        Child(panel, "Title").AddComponent<Text>();
        var tabs = Child(panel, "CategoryButtons");
        Child(tabs, "Inner");
        Child(tabs, "Selector");
        Child(panel, "Items");
        var tab = Child(ItemPrefab(selected).transform.parent.gameObject, "Tab");
        tab.AddComponent<Image>();
        tab.AddComponent<Button>();
        window = go.AddComponent<InventoryWindow>();
        window.ValidationMode = mode;
        window.AutoOpen = true;
        window.Categories = new[] { new InventoryWindow.CategoryDefinition { Category = WeaponPart.Type.Blade, Name = "Blades" }, new InventoryWindow.CategoryDefinition { Category = WeaponPart.Type.Grip, Name = "Grips" } };
        Host.SetField(window, "inventoryWindowItem", ItemPrefab(selected, backgrounds).gameObject);
        Host.SetField(window, "inventoryWindowCategoryButton", tab);
    }

    void Open(string scene = "Smithy", object argument = null, InventoryWindow.Mode mode = InventoryWindow.Mode.Click)
    {
        Host.RegisterScene(scene, () => Build(mode));
        Game.ChangeScene(scene, argument);
        Host.Frames(2);
    }

    InventoryWindowItem[] Items => window.transform.Find("Panel/Items").GetComponentsInChildren<InventoryWindowItem>();
    string[] Shown => Items.Select(i => i.GetComponentInChildren<Text>().text + " x" + i.transform.Find("Counter").GetComponentInChildren<Text>().text).ToArray();
    Sprite Background(int item) => Items[item].transform.Find("Inner").GetComponent<Image>().sprite;
    string Title => window.GetComponentInChildren<Text>().text;

    void ClickTab(int index)
    {
        window.transform.Find("Panel/CategoryButtons/Inner").GetChild(index).GetComponent<Button>().OnPointerClick(E);
        Host.Frame();
    }

    WeaponPartResult Add(string part, G smithing, G sharpening) =>
        Inventory.Parts.Add(new WeaponPartResult { Template = Part(part), SmithingGrade = smithing, SharpeningGrade = sharpening });

    [Fact]
    public void OpenGroupsPartsByCategoryTemplateAndGradeAndClickSelects()
    {
        Add("Sword/Blade", G.Good, G.Good);
        Add("Sword/Blade", G.Good, G.Perfect);
        Add("Sword/Blade", G.Perfect, G.Perfect);
        Add("Spear/Tip", G.Ok, G.Ok);
        var body = Add("Spear/Body", G.Good, G.Good);
        Open();
        Assert.Equal(new[] { "Blade (+) x2", "Blade (++) x1", "Tip x1" }, Shown);
        Assert.Equal(("Blades", 2), (Title, window.transform.Find("Panel/CategoryButtons/Inner").childCount));
        Assert.Equal(new[] { backgrounds[1], backgrounds[2], backgrounds[0] }, Enumerable.Range(0, 3).Select(Background));

        ClickTab(1);
        Assert.Equal(new[] { "Grips", "Body (+) x1" }, Shown.Prepend(Title));
        var got = 0;
        selected.AddListener(id => got = id);
        Items[0].OnBeginDrag(E);
        Items[0].OnEndDrag(E);
        Assert.Equal(0, got);
        Items[0].OnPointerClick(E);
        Assert.Equal(body.Id, got);
    }

    [Fact]
    public void FiltersHidePartsAndDisabledItemsIgnoreClicks()
    {
        var blade = Add("Sword/Blade", G.Good, G.None);
        Add("Spear/Tip", G.Good, G.Ok);
        Open();
        window.Configure(Spear);
        Host.Frame();
        Assert.Equal(new[] { "Tip x1" }, Shown);
        window.PhaseFilter = InventoryWindow.PhaseFilterMode.Sharpening;
        window.Configure(null);
        Host.Frame();
        Assert.Equal(new[] { "Blade x1" }, Shown);
        Assert.Null(Background(0));
        window.PhaseFilter = InventoryWindow.PhaseFilterMode.Assembling;
        window.Open();
        Host.Frame();
        Assert.Equal(new[] { "Tip x1" }, Shown);

        window.PhaseFilter = InventoryWindow.PhaseFilterMode.None;
        window.Open();
        Host.Frame();
        var got = 0;
        selected.AddListener(id => got = id);
        window.Disable(blade.Id);
        Items[0].OnPointerClick(E);
        Assert.Equal((0, new Color(.54f, .54f, .54f, .8f)), (got, Items[0].GetComponent<Image>().color));
        Assert.Equal(Color.white, Items[1].GetComponent<Image>().color);
        window.Enable(blade.Id);
        Items[0].OnPointerClick(E);
        Assert.Equal((blade.Id, Color.white), (got, Items[0].GetComponent<Image>().color));
    }
}
