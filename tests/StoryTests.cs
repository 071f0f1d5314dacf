/*
 * Tests run Fungus blocks named Main, built from commands whose serialized fields are set through
 * Host.SetField. Run executes the block and returns the labels written by the Mark commands it
 * passed through, which shows which branch was taken. Inventory state is set up between runs to
 * steer the weapon and weapon part conditions. The last test reads each command's summary text
 * instead of running it.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using Xunit;

public class StoryTests : EngineTest
{
    class Mark : Command
    {
        /// <summary>
        /// Shared by every Mark and cleared at the start of each Run.
        /// </summary>
        public static readonly List<string> Log = new List<string>();
        public string Label;
        public override void OnEnter() { Log.Add(Label); Continue(); }
    }

    static Weapon Sword => Resources.Load<Weapon>("Weapons/Sword");
    static Weapon Spear => Resources.Load<Weapon>("Weapons/Spear");
    static WeaponPart Tip => Resources.Load<WeaponPart>("Weapons/Spear/Tip");
    /// <summary>
    /// A one-second mono clip at 44100 Hz; only its name is checked.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    Block block;

    public StoryTests() => NewBlock();

    void NewBlock()
    {
        // The Flowchart sits on the block's own object, which is where Run finds it.
        block = new GameObject("Flowchart", typeof(Flowchart)).AddComponent<Block>();
        block.BlockName = "Main";
    }

    /// <summary>Appends a command, its serialized fields given as name, value pairs.</summary>
    void Add<T>(params object[] fields) where T : Command
    {
        var command = block.gameObject.AddComponent<T>();
        // Fields come in name, value pairs, so ("Label", "x") sets one field, and the arguments
        // must have an even count.
        for (var i = 0; i < fields.Length; i += 2) Host.SetField(command, (string)fields[i], fields[i + 1]);
        // The order in CommandList is the order of execution.
        block.CommandList.Add(command);
    }

    void Note(string label) => Add<Mark>("Label", label);

    string[] Run()
    {
        Mark.Log.Clear();
        block.GetComponent<Flowchart>().ExecuteBlock("Main");
        // The log is read straight after ExecuteBlock, so these tests expect the commands to
        // finish within that call.
        return Mark.Log.ToArray();
    }

    [Fact]
    public void BlockGivesAPartAndBranchesOnIt()
    {
        Host.RegisterScene("Smithy", () =>
        {
            // A new block is made inside the scene builder, so its commands are created when
            // Smithy loads.
            NewBlock();
            Add<UnlockWeapon>("weapon", Spear);
            // beforeSharpening gives a Good smithing grade and no sharpening grade, so the
            // Sharpened check fails and the else-if plays Blunt.
            Add<GiveItem>("weaponPart", Tip, "beforeSharpening", true);
            Add<IfHasWeaponPart>("weaponPart", Tip, "state", IfHasWeaponPart.State.Sharpened);
            Add<PlaySFX>("clip", Clip("Sharp"));
            Add<ElseIfHasWeaponPart>("weaponPart", Tip);
            Add<PlaySFX>("clip", Clip("Blunt"));
            Add<End>();
        });
        Game.ChangeScene("Smithy");
        Host.Frame();

        Run();

        Assert.Equal(new[] { Spear }, Inventory.Templates.ToArray());
        var part = Inventory.Parts.Single();
        Assert.Equal((Tip, Weapon.Grade.Good, Weapon.Grade.None), (part.Template, part.SmithingGrade, part.SharpeningGrade));
        Assert.Equal(new[] { "Blunt" }, Resources.FindObjectsOfTypeAll<AutokillAudioSource>().Select(s => s.Clip.name));
    }

    [Fact]
    public void ElseIfChainsTakeTheFirstTrueBranchOnly()
    {
        // The If on Spear is nested inside the If on Sword. With only a spear, the first else-if
        // runs and the second is skipped; with both weapons, the nested If and the outer branch
        // both run.
        Add<IfHasWeapon>("weapon", Sword);
        Add<IfHasWeapon>("weapon", Spear);
        Note("both");
        Add<End>();
        Note("sword");
        Add<ElseIfHasWeapon>("weapon", Spear);
        Note("spear");
        Add<ElseIfHasWeapon>("weapon", Spear);
        Note("again");
        Add<End>();
        Note("after");

        Assert.Equal(new[] { "after" }, Run());
        var spear = Inventory.Weapons.Add(new WeaponResult { Template = Spear });
        Assert.Equal(new[] { "spear", "after" }, Run());
        Inventory.Weapons.Add(new WeaponResult { Template = Sword });
        Assert.Equal(new[] { "both", "sword", "after" }, Run());
        Inventory.Weapons.Remove(spear);
        Assert.Equal(new[] { "sword", "after" }, Run());
    }

    [Fact]
    public void WeaponPartStatesFollowTheGrades()
    {
        // Each state gets its own If and End pair, so several labels can show for one part.
        foreach (var state in new[] { IfHasWeaponPart.State.Any, IfHasWeaponPart.State.Smithed, IfHasWeaponPart.State.Sharpened })
        {
            Add<IfHasWeaponPart>("weaponPart", Tip, "state", state);
            Note(state.ToString());
            Add<End>();
        }

        Inventory.Parts.Add(new WeaponPartResult { Template = Resources.Load<WeaponPart>("Weapons/Spear/Body"), SmithingGrade = Weapon.Grade.Good, SharpeningGrade = Weapon.Grade.Good });
        // A part of another template matches no state.
        Assert.Empty(Run());
        var raw = Inventory.Parts.Add(new WeaponPartResult { Template = Tip });
        Assert.Equal(new[] { "Any" }, Run());
        Inventory.Parts.Remove(raw);
        var smithed = Inventory.Parts.Add(new WeaponPartResult { Template = Tip, SmithingGrade = Weapon.Grade.Ok });
        Assert.Equal(new[] { "Any", "Smithed" }, Run());
        Inventory.Parts.Remove(smithed);
        Inventory.Parts.Add(new WeaponPartResult { Template = Tip, SmithingGrade = Weapon.Grade.Ok, SharpeningGrade = Weapon.Grade.Perfect });
        // A sharpened tip satisfies Sharpened but no longer Smithed.
        Assert.Equal(new[] { "Any", "Sharpened" }, Run());
    }

    [Fact]
    public void GivenGradeIsKeptAndSummariesNameTheItemOrAskForOne()
    {
        // A given grade sets both the smithing and the sharpening grade, and the commands left
        // without fields below do not stop the block.
        Add<GiveItem>("weaponPart", Tip, "grade", Weapon.Grade.Perfect);
        Add<GiveItem>();
        Add<PlaySFX>();
        Note("went on");
        Assert.Equal(new[] { "went on" }, Run());
        var part = Inventory.Parts.Single();
        Assert.Equal((Weapon.Grade.Perfect, Weapon.Grade.Perfect), (part.SmithingGrade, part.SharpeningGrade));

        Add<UnlockWeapon>("weapon", Sword);
        Add<UnlockWeapon>();
        Add<IfHasWeapon>("weapon", Spear);
        Add<IfHasWeapon>();
        Add<IfHasWeaponPart>("weaponPart", Tip, "state", IfHasWeaponPart.State.Smithed);
        Add<IfHasWeaponPart>("weaponPart", Tip);
        Add<IfHasWeaponPart>();
        Add<PlaySFX>("clip", Clip("Ding"));
        // Mark has no summary of its own, hence the empty string.
        Assert.Equal(new[]
        {
            "Give item: Tip", "Error: Please select a weaponPart", "Error: Please select an audio clip", "",
            "Unlock: Sword", "Error: Please select a weapon", "Has: Spear", "Error: Please select a weapon",
            "Has: Tip (Smithed)", "Has: Tip", "Error: Please select a weapon part", "Play SFX: Ding",
        }, block.CommandList.Select(c => c.GetSummary()));
    }
}
