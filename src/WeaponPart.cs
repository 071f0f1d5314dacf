/*
 * Design asset for one weapon part, holding its category, owning weapon, sprites for each final
 * grade and stage, and smithing layout values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Design/Weapon Part")]
public class WeaponPart : ScriptableObject
{
	public enum Type { Blade, Guard, Grip }

	[Header("General Information")]
	public string	 PartName;
	public Type      Category;
	public Sprite	 Icon;
	public Weapon	 Weapon;
	[Header("Final Sprites")]
	public Vector2	 Offset;
	public Sprite	 Ok;
	public Sprite	 Good;
	public Sprite	 Perfect;
	[Header("Sharpening/Polishing")]
	public Sprite	 SharpeningShape;
	public Sprite    Shine;
	public bool      MustBeSharpened;
	public Sprite    SharpeningEdge;
	public Sprite	 PolishingShape;
	[Header("Smithing")]
	public Sprite    SmithingTemplate;
	/// <summary>
	/// Hidden in the inspector, so the smithing outline is not edited by hand there.
	/// </summary>
	[HideInInspector]
	public Vector2[] SmithingShape;

	[Range(0, 2)]
	public float VerticalMargins   = 0.5f;
	[Range(0, 2)]
	public float HorizontalMargins = 0.5f;
	public float RedOffset         = 0.1f;
	public float GreenOffset       = 0.1f;

	// ----- public -----

	public Sprite GetFinalSprite(WeaponPartResult part)
	{
		// Picks the sprite from the result's Grade. None, or any other value, returns null, so
		// callers must handle a missing sprite.
		switch (part.Grade)
		{
			case Weapon.Grade.Ok:
				return Ok;
			case Weapon.Grade.Good:
				return Good;
			case Weapon.Grade.Perfect:
				return Perfect;
			default:
				return null;
		}
	}

	/// <summary>
	/// Reference comparison, so only the exact Weapon asset assigned to this part matches.
	/// </summary>
	public bool IsFor(Weapon weapon)
	{
		return this.Weapon == weapon;
	}
}
