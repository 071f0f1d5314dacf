/*
 * Fungus condition that is true when the inventory holds a part of the chosen template and that
 * part passes the selected state filter.
 */
using System.Linq;
using Fungus;
using UnityEngine;

[CommandInfo("Hammer Song",
			 "If Has WeaponPart",
			 "Check if there's a specific weapon part in the inventory")]

public class IfHasWeaponPart : Condition
{
	/// <summary>
	/// Any accepts every part, Smithed needs a smithing grade and no sharpening, and Sharpened
	/// needs IsSharp.
	/// </summary>
	public enum State { Any, Smithed, Sharpened }

	[SerializeField]
	private WeaponPart	weaponPart;
	[SerializeField]
	private State		state;

	// ----- protected -----

	protected override bool HasNeededProperties()
	{
		return weaponPart != null;
	}

	protected override bool EvaluateCondition()
	{
		return Manager<InventoryManager>.SO.Parts.Any(part => (part.Template == weaponPart) && check(part));
	}

	public override string GetSummary()
	{
		if (weaponPart == null)
			return "Error: Please select a weapon part";

		string summary = "Has: " + weaponPart.PartName;
		// Any adds no suffix. Otherwise the summary gets "(Smithed)" or "(Sharpened)".
		if (state > State.Any)
		{
			summary += " (" + ((state == State.Sharpened) ?	"Sharpened"
														  :	"Smithed")
								+ ")";
		}

		return summary;
	}

	public override Color GetButtonColor()
	{
		return Color.magenta;
	}

	// ----- private -----

	private bool check(WeaponPartResult part)
	{
		// Smithed excludes parts that are already sharp, so a sharpened part matches only
		// Sharpened or Any.
		switch (state)
		{
			case State.Smithed:
				return (part.SmithingGrade > Weapon.Grade.None) && (part.IsSharp == false);
			case State.Sharpened:
				return part.IsSharp;
			default:
				return true;
		}
	}
}
