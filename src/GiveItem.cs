/*
 * Fungus command that adds one weapon part result to the inventory, then lets the flow continue.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Hammer Song",
			 "Give item",
			 "Put an item in the inventory.")]
public class GiveItem : Command
{
	[SerializeField]
	private WeaponPart		weaponPart;
	[SerializeField]
	private Weapon.Grade	grade;
	[SerializeField]
	private bool			beforeSharpening;

	// ----- public -----

	public override void OnEnter()
	{
		// A grade of None falls back to Good. With beforeSharpening set, the sharpening grade
		// stays None. For example, None with beforeSharpening false gives Good for both grades.
		if (weaponPart != null)
			Manager<InventoryManager>.SO.Parts.Add
			(
				new WeaponPartResult
				{
					Template         = weaponPart,
					SmithingGrade    = (grade > Weapon.Grade.None) ? grade : Weapon.Grade.Good,
					SharpeningGrade  = beforeSharpening ? Weapon.Grade.None
														: (grade > Weapon.Grade.None) ? grade : Weapon.Grade.Good,
				}
			);
		// Runs even when no part is selected, so the flow never stalls.
		Continue();
	}

	public override string GetSummary()
	{
		if (weaponPart == null)
			return "Error: Please select a weaponPart";
	
		return "Give item: " + weaponPart.PartName;
	}
	
	public override Color GetButtonColor()
	{
		return Color.magenta;
	}
}
