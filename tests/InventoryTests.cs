/*
 * Checks the inventory's part ids, grading and weapon assembly, reading parts back by the Id they
 * were given.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests : EngineTest
{
    static Weapon Sword => Resources.Load<Weapon>("Weapons/Sword");
    static Weapon Spear => Resources.Load<Weapon>("Weapons/Spear");
    static WeaponPart Part(string path) => Resources.Load<WeaponPart>(path);

    [Fact]
    public void PartsGetIdsFromOneUpAndGradingKeepsThem()
    {
        LoadEmptyScenes("Smithing", "Sharpening");
        var blade = Inventory.Parts.Add(new WeaponPartResult { Template = Part("Weapons/Sword/Blade") });
        var tip = Inventory.Parts.Add(new WeaponPartResult { Template = Part("Weapons/Spear/Tip") });
        // Ids count up from 1 in insertion order, and Parts is indexed by Id.
        Assert.Equal(new[] { 1, 2 }, new[] { blade.Id, tip.Id });

        // The same GradePart call fills SmithingGrade while Smithing is loaded and SharpeningGrade
        // once Sharpening is, each time on the same entry.
        Inventory.GradePart(blade, Weapon.Grade.Perfect);
        Game.ChangeScene("Sharpening");
        Host.Frame();
        Inventory.GradePart(Inventory.Parts[1], Weapon.Grade.Ok);

        var graded = Inventory.Parts[1];
        Assert.Equal(2, Inventory.Parts.Count);
        Assert.Equal((Weapon.Grade.Perfect, Weapon.Grade.Ok), (graded.SmithingGrade, graded.SharpeningGrade));
        Assert.Equal(Weapon.Grade.Ok, graded.Grade);
        // Only the part with a sharpening grade counts as sharp.
        Assert.True(graded.IsSharp);
        Assert.False(Inventory.Parts[2].IsSharp);
    }

    [Fact]
    public void CreateWeaponRefusesAnotherWeaponsPartAndAveragesGrades()
    {
        var tip = Inventory.Parts.Add(new WeaponPartResult { Template = Part("Weapons/Spear/Tip"), SmithingGrade = Weapon.Grade.Perfect, SharpeningGrade = Weapon.Grade.Perfect });
        var body = Inventory.Parts.Add(new WeaponPartResult { Template = Part("Weapons/Spear/Body"), SmithingGrade = Weapon.Grade.Ok, SharpeningGrade = Weapon.Grade.Good });
        var blade = Inventory.Parts.Add(new WeaponPartResult { Template = Part("Weapons/Sword/Blade"), SmithingGrade = Weapon.Grade.Good });
        Assert.True(Spear.CouldBeAssembled());
        // The spear's tip and body are both present, while the sword is expected not to be
        // assemblable from its lone blade that has no sharpening grade.
        Assert.False(Sword.CouldBeAssembled());

        // A sword blade offered as a spear part is refused, and no weapon is made.
        Inventory.CreateWeapon(Spear, new[] { tip, blade });
        Assert.Empty(Inventory.Weapons);

        Inventory.CreateWeapon(Spear, new[] { tip, body });
        var spear = Inventory.Weapons.Single();
        Assert.Equal((Spear, Weapon.Grade.Good), (spear.Template, spear.Grade));
        // The two used parts leave the inventory; only the blade remains, keeping Id 3.
        Assert.Equal(new[] { blade.Id }, Inventory.Parts.Select(p => p.Id));
        Assert.False(Spear.CouldBeAssembled());
    }
}
