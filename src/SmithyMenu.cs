/*
 * Drives a list menu that takes the player through picking a weapon template, then a part, before
 * loading the Smithing, Sharpening or Assembling scene. Each Open overload fills the list with one
 * row per entry, keyed by an int id, and shows the menu. The OpenSmithing, OpenSharpening and
 * OpenAssembling entry points register a step-1 handler on selectedEvent. Each handler first calls
 * Close, which removes the five step handlers and clears the rows, and then opens the next step or
 * changes scene. selectedWeapon carries the step-1 choice into step 2, and a Fungus "Step" string,
 * when a flowchart is set, narrows every list.
 */
using System;
using System.Linq;
using DG.Tweening;
using Fungus;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class SmithyMenu : MonoBehaviour
{
    #region Inspector
    [Header("Prefabs")]
    [SerializeField] private InventoryWindowItem itemPrefab;
    [SerializeField] private Fade fadePrefab;

    [Header("Events")]
    [SerializeField] private IntGameEvent selectedEvent;

    [Header("Fade")]
    [SerializeField] private Color fadeColor;
    [SerializeField, Range(0, 5)] private float fadeDuration = 1.0f;
    #endregion

    #region Members
    private InventoryManager inventory;
    private Transform list;
    /// <summary>
    /// Weapon picked in step 1 and read by the step-2 handlers; only HardClose clears it.
    /// </summary>
    private Weapon selectedWeapon;
    #endregion

    private void Awake()
    {
        inventory = Manager<InventoryManager>.SO;
        // Takes the second VerticalLayoutGroup among the children, so at least two must exist; its
        // transform holds the rows.
        list = GetComponentsInChildren<VerticalLayoutGroup>()[1].transform;

        Close();
    }

    public void Close()
    {
        // Removes every step handler whichever flow is active, so the next step starts with only
        // its own listener and a selection is never handled twice.
        selectedEvent.RemoveListener(ValidateSmithingMenuStep1);
        selectedEvent.RemoveListener(ValidateSmithingMenuStep2);
        selectedEvent.RemoveListener(ValidateSharpeningMenuStep1);
        selectedEvent.RemoveListener(ValidateSharpeningMenuStep2);
        selectedEvent.RemoveListener(ValidateAssemblingMenuStep1);

        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and every row is reached.
        for (int i = 0; i < list.childCount; i++)
        {
            Destroy(list.GetChild(i).gameObject);
        }

        Hide();
    }

    public void HardClose()
    {
        // Plain Close keeps selectedWeapon because the step-2 handlers call it before they read
        // the selection.
        selectedWeapon = null;

        Close();
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Open(Weapon[] weapons)
    {
        weapons = FilterForPrototype(weapons);

        foreach (Weapon weapon in weapons)
        {
            var item = Instantiate(itemPrefab);
            // Template and part rows use the Unity instance ID as their id, which SelectWeapon and
            // ValidateSmithingMenuStep2 match back.
            item.Initialize(weapon.GetInstanceID(), weapon.WeaponName);
            item.transform.SetParent(list, false);
        }

        Show();
    }

    public void Open(WeaponPart[] weaponParts)
    {
        weaponParts = FilterForPrototype(weaponParts);

        foreach (WeaponPart weaponPart in weaponParts)
        {
            var item = Instantiate(itemPrefab);
            item.Initialize(weaponPart.GetInstanceID(), weaponPart.PartName);
            item.transform.SetParent(list, false);
        }

        Show();
    }

    public void Open(WeaponPartResult[] weaponPartResults, bool useSmithingGrade = false)
    {
        weaponPartResults = FilterForPrototype(weaponPartResults);

        foreach (WeaponPartResult weaponPartResult in weaponPartResults)
        {
            var item = Instantiate(itemPrefab);
            // Sharpening passes useSmithingGrade so each row shows the grade from smithing instead
            // of Grade.
            var grade = useSmithingGrade ? weaponPartResult.SmithingGrade : weaponPartResult.Grade;
            // Result rows carry the result's own Id, which ValidateSharpeningMenuStep2 looks up in
            // inventory.Parts.
            item.Initialize(weaponPartResult.Id, weaponPartResult.Template.PartName, grade);
            item.transform.SetParent(list, false);
        }

        Show();
    }

    public void OpenSmithing()
    {
        var weapons = inventory.Templates.ToArray();

        // With no templates the menu stays closed and no listener is added.
        if (weapons.Length == 0)
        {
            return;
        }

        Open(weapons);

        selectedEvent.AddListener(ValidateSmithingMenuStep1);
    }

    public void OpenSharpening()
    {
        var weapons = inventory.Templates
            .Where((template) => template.GetPartsFromInventory().Any((part) => !part.IsSharp))
            .ToArray();

        if (weapons.Length == 0)
        {
            return;
        }

        Open(weapons);

        selectedEvent.AddListener(ValidateSharpeningMenuStep1);
    }

    public void OpenAssembling()
    {
        var weapons = inventory.Templates
            .Where((template) => template.CouldBeAssembled())
            .ToArray();

        if (weapons.Length == 0)
        {
            return;
        }

        Open(weapons);

        selectedEvent.AddListener(ValidateAssemblingMenuStep1);
    }

    private Weapon SelectWeapon(int instanceID)
    {
        // Matches by instance ID; when nothing matches, null is both stored and returned.
        selectedWeapon = inventory.Templates
            .Where((template) => template.GetInstanceID() == instanceID)
            .FirstOrDefault();

        return selectedWeapon;
    }

    private void Show()
    {
        gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(list.GetComponent<RectTransform>());
    }

    private void ValidateSmithingMenuStep1(int id)
    {
        // Closing first removes this handler before the step-2 handler is added.
        Close();

        if (SelectWeapon(id) == null)
        {
            return;
        }

        // Step 2 lists the template's part definitions, not part results from the inventory.
        Open(selectedWeapon.Parts);

        selectedEvent.AddListener(ValidateSmithingMenuStep2);
    }

    private void ValidateSmithingMenuStep2(int id)
    {
        Close();

        WeaponPart weaponPart = selectedWeapon.Parts
            .Where((part) => part.GetInstanceID() == id)
            .FirstOrDefault();

        if (weaponPart == null)
        {
            return;
        }

        // The Smithing scene receives a fresh WeaponPartResult that wraps the chosen part
        // template.
        ChangeScene("Smithing", new WeaponPartResult { Template = weaponPart });
    }

    private void ValidateSharpeningMenuStep1(int id)
    {
        Close();

        if (SelectWeapon(id) == null)
        {
            return;
        }

        var weaponPartResults = selectedWeapon.GetPartsFromInventory()
            .Where((part) => !part.IsSharp)
            .ToArray();

        if (weaponPartResults.Length == 0)
        {
            return;
        }

        Open(weaponPartResults, useSmithingGrade: true);

        selectedEvent.AddListener(ValidateSharpeningMenuStep2);
    }

    private void ValidateSharpeningMenuStep2(int id)
    {
        Close();

        var weaponPartResult = inventory.Parts[id];

        // A part with no smithing grade is not sent on to sharpening.
        if (weaponPartResult.SmithingGrade == Weapon.Grade.None)
        {
            return;
        }

        ChangeScene("Sharpening", weaponPartResult);
    }

    private void ValidateAssemblingMenuStep1(int id)
    {
        Close();

        if (SelectWeapon(id) == null)
        {
            return;
        }

        // Assembling takes the whole weapon template, so this flow has no second step.
        ChangeScene("Assembling", this.selectedWeapon);
    }

    private void ChangeScene(string sceneName, object argument)
    {
        Fade fade = Instantiate(fadePrefab);
        // The scene change waits for the fade's MidFade event instead of running immediately;
        // sceneName and argument are captured by the lambda.
        fade.MidFade += () => Manager<GameManager>.SO.ChangeScene(sceneName, argument);
        fade.DoFade(fadeColor, fadeDuration);
    }

    #region Fungus

    [Space(40)]
    [SerializeField] private Flowchart flowchart;

    private string GetFungusStep()
    {
        // With no flowchart this returns null, which reaches the default case in every filter and
        // leaves lists unfiltered.
        return flowchart?.GetStringVariable("Step");
    }

    /// <summary>
    /// For the listed step values only the Sword or Spear asset from Resources survives. For
    /// example, at step "2_4" a list of all templates becomes just the spear, or an empty array if
    /// the spear is absent.
    /// </summary>
    private Weapon[] FilterForPrototype(Weapon[] arr)
    {
        switch (GetFungusStep())
        {
            case "1_1":
            case "1_3":
                return arr.Where((o) => o == Resources.Load<Weapon>("Weapons/Sword")).ToArray();
            case "2_4":
            case "2_5":
            case "3_2":
            case "3_3":
            case "3_4":
                return arr.Where((o) => o == Resources.Load<Weapon>("Weapons/Spear")).ToArray();
            default:
                return arr;
        }
    }

    /// <summary>
    /// Part lists narrow to the blade at "1_1", the spear tip at "2_4" and the spear body at "3_2".
    /// </summary>
    private WeaponPart[] FilterForPrototype(WeaponPart[] arr)
    {
        switch (GetFungusStep())
        {
            case "1_1":
                return arr.Where((o) => o == Resources.Load<WeaponPart>("Weapons/Sword/Blade")).ToArray();
            case "2_4":
                return arr.Where((o) => o == Resources.Load<WeaponPart>("Weapons/Spear/Tip")).ToArray();
            case "3_2":
                return arr.Where((o) => o == Resources.Load<WeaponPart>("Weapons/Spear/Body")).ToArray();
            default:
                return arr;
        }
    }

    private WeaponPartResult[] FilterForPrototype(WeaponPartResult[] arr)
    {
        // Results are compared by Template, because the results are separate objects that wrap the
        // part assets.
        switch (GetFungusStep())
        {
            case "1_3":
                return arr.Where((o) => o.Template == Resources.Load<WeaponPart>("Weapons/Sword/Blade")).ToArray();
            case "2_5":
                return arr.Where((o) => o.Template == Resources.Load<WeaponPart>("Weapons/Spear/Tip")).ToArray();
            case "3_3":
                return arr.Where((o) => o.Template == Resources.Load<WeaponPart>("Weapons/Spear/Body")).ToArray();
            default:
                return arr;
        }
    }

    #endregion
}
