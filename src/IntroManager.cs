/*
 * Starts scenes with preset weapon data. Smithing gets a new result built from the first part of a
 * loaded template. Sharpening gets a matching inventory part. Assembling gets the spear template
 * itself.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour
{
    private InventoryManager inventory;
    
    private void Awake()
    {
        inventory = Manager<InventoryManager>.SO;
    }

    public void GoToSwordSmithing()
    {
        Weapon template = Resources.Load<Weapon>("Weapons/Sword");
        Manager<GameManager>.SO.ChangeScene("Smithing", new WeaponPartResult { Template = template.Parts[0] });
    }

    public void GoToSpearSmithing()
    {
        Weapon template = Resources.Load<Weapon>("Weapons/Spear");
        Manager<GameManager>.SO.ChangeScene("Smithing", new WeaponPartResult { Template = template.Parts[0] });
    }

    public void GoToSpearSharpening()
    {
        Weapon template = Resources.Load<Weapon>("Weapons/Spear");
        // Passes the first inventory part whose template is the spear's first part. If no part
        // matches, the scene does not change.
        foreach (WeaponPartResult part in inventory.Parts)
        {
            if (part.Template.Weapon == template && part.Template == template.Parts[0])
            {
                Manager<GameManager>.SO.ChangeScene("Sharpening", part);
                break;
            }
        }
    }

    public void GoToSpearAssembling()
    {
        Weapon template = Resources.Load<Weapon>("Weapons/Spear");
        Manager<GameManager>.SO.ChangeScene("Assembling", template);
    }
}
