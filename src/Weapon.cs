/*
 * Design asset for a weapon: its name, type and the part templates it is made from, with inventory
 * queries over those parts.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Design/Weapon")]
public class Weapon : ScriptableObject
{
	public enum Type { Axe, Hammer, Shield, Spear, Sword }
	public enum Grade { None, Ok, Good, Perfect }

	[Header("General Information")]
	public string             WeaponName;
	public Weapon.Type        WeaponType;
	[Space]
	public WeaponPart[]	Parts;

	// ----- public -----

	public bool CouldBeAssembled()
	{
		var inInventory = Manager<InventoryManager>.SO.Parts;

		// True only if every template part has some inventory part of that template with a
		// sharpening grade above None. An empty Parts array gives true.
		return Parts.All(templatePart => inInventory.Any(part => (part.Template == templatePart) && (part.SharpeningGrade > Weapon.Grade.None)));
	}

	public WeaponPartResult[] GetPartsFromInventory()
	{
		// May return several results for one template, and none for templates the inventory lacks.
		return Manager<InventoryManager>.SO.Parts.Where(part => Parts.Contains(part.Template)).ToArray();
	}
}
