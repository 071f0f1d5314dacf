/*
 * Sets up the smithy screen. Awake enables each action button only when the inventory supports
 * that action and writes the owned weapons into a text element. The three open methods forward to
 * the menu.
 */
using ScriptableObjectArchitecture;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SmithyUI : MonoBehaviour
{
    [Header("General")]
    [SerializeField]
    private IntGameEvent selectedEvent;
    [SerializeField]
    private SmithyMenu menu;

    [Header("Smithing")]
    [SerializeField]
    private Button smithingButton;

    [Header("Sharpening")]
    [SerializeField]
    private Button sharpeningButton;

    [Header("Assembling")]
    [SerializeField]
    private Button assemblingButton;

    private GameManager gameManager;
    private InventoryManager inventory;

    private Weapon selectedWeapon;

    private void Awake()
    {
        gameManager = Manager<GameManager>.SO;
        inventory = Manager<InventoryManager>.SO;

        // Smithing needs at least one template in the inventory.
        smithingButton.interactable = inventory.Templates.Count > 0;
        // Sharpening needs some template that has an inventory part with a sharpening grade of
        // None.
        sharpeningButton.interactable = inventory.Templates.Any(template => template.GetPartsFromInventory().Where(part => part.SharpeningGrade == Weapon.Grade.None).Count() > 0);
        // Assembling needs a template whose CouldBeAssembled returns true.
        assemblingButton.interactable = inventory.Templates.Any(template => template.CouldBeAssembled());

        Text text = transform.Find("TMPWEAPONINV").GetComponentInChildren<Text>();
        var output = (from w in inventory.Weapons select $" - {w.Template.WeaponName} ({w.Grade})").ToList();
        // Everything before the first newline in the existing text is kept as a heading, followed
        // by one " - name (grade)" line per weapon.
        output.Insert(0, text.text.Substring(0, text.text.IndexOf('\n')));
        text.text = string.Join("\n", output);
    }

    public void OpenSharpeningDialog()
    {
        menu.OpenSharpening();
    }

    public void OpenSmithingDialog()
    {
        menu.OpenSmithing();
    }

    public void OpenAssemblingDialog()
    {
        menu.OpenAssembling();
    }
}
