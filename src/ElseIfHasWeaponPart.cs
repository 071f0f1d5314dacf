/*
 * Fungus else-if form of the weapon-part check, which closes the preceding condition block.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Hammer Song",
			 "Else If Has WeaponPart",
			 "Check if there's a specific weapon part in the inventory")]

public class ElseIfHasWeaponPart : IfHasWeaponPart
{
	protected override bool		IsElseIf { get { return true; } }

	public override bool CloseBlock() { return true; }
}
