/*
 * Fungus condition that is true when any inventory weapon was built from the chosen Weapon
 * template.
 */
using System.Linq;
using Fungus;
using UnityEngine;

[CommandInfo("Hammer Song",
			 "If Has Weapon",
			 "Check if there's a specific weapon in the inventory.")]
public class IfHasWeapon : Condition
{
	[SerializeField]
	private Weapon weapon;

	// ----- protected -----

	protected override bool HasNeededProperties()
	{
		return weapon != null;
	}

	protected override bool EvaluateCondition()
	{
		// Compares by template reference, so a single matching weapon of any grade is enough.
		return Manager<InventoryManager>.SO.Weapons.Any(w => w.Template == weapon);
	}

	public override string GetSummary()
	{
		if (weapon == null)
			return "Error: Please select a weapon";

		return "Has: " + weapon.WeaponName;
	}

	public override Color GetButtonColor()
	{
		return Color.magenta;
	}
}
