/*
 * Fungus command that adds a weapon template to the inventory's unlocked list once, ignoring
 * repeats.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Hammer Song",
			 "Unlock Weapon",
			 "Unlock the ability to craft a particular weapon.")]
public class UnlockWeapon : Command
{
	[SerializeField]
	private Weapon weapon;

	// ----- public -----

	public override void OnEnter()
	{
		if (weapon != null)
		{
			bool alreadyUnlocked = false;
			// A linear scan by reference keeps the list free of duplicates when the same weapon is
			// unlocked twice.
			foreach (var toCompare in Manager<InventoryManager>.SO.Templates)
				if (toCompare == weapon)
				{
					alreadyUnlocked = true;
					break;
				}
			if (!alreadyUnlocked)
				Manager<InventoryManager>.SO.Templates.Add(weapon);
		}
		// Continues even when no weapon is selected.
		Continue();
	}

	public override string GetSummary()
	{
		if (weapon == null)
			return "Error: Please select a weapon";

		return "Unlock: " + weapon.WeaponName;
	}
	
	public override Color GetButtonColor()
	{
		return Color.magenta;
	}
}
