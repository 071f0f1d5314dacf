/*
 * Plays the smithing scene through simulated input and checks grading, the outline, heat and the
 * piece's movement limits. The constructor registers a "Smithing" scene whose builder creates the
 * hammer, the metal piece with its validator and input components, the heat bar and fade, a Fungus
 * flowchart with template and mask, and the validate and restart buttons with a modal. The builder
 * stores each of these in a field, so every load refreshes those fields. Forge enters the scene
 * from Smithy with a fresh blade part, and Press, Hit, Drag, MoveUnder and Turn drive buttons and
 * mouse messages around screen point (960, 540).
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Fungus;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ForgingTests : EngineTest
{
    /// <summary>
    /// Writes the name of its ParentBlock into the flowchart's "Text" variable and continues, so a
    /// test can tell which block ran last.
    /// </summary>
    class Say : Command
    {
        public override void OnEnter()
        {
            GetComponent<Flowchart>().SetStringVariable("Text", ParentBlock.BlockName);
            Continue();
        }
    }

    /// <summary>
    /// Handed to the validator and to the validate and restart buttons as their success/failure
    /// event; tests add a listener to see what was raised.
    /// </summary>
    readonly BoolGameEvent result;
    readonly FloatReference heat = new FloatReference();
    readonly Metal metal;
    readonly WeaponPart blade;
    WeaponPartResult part;
    MetalPiece piece;
    MetalPieceValidator validator;
    Hammer hammer;
    Template template;
    EventTrigger mask;
    ValidateButton validate;
    RestartButton restart;
    ModalConfirm modal;
    SmithingUIHeatFade fade;
    Image fill;

    static AudioClip Clip(string name, int seconds = 1) => AudioClip.Create(name, seconds * 100, 1, 100, false);

    static Button UIButton(GameObject parent)
    {
        var button = new GameObject("Button").AddComponent<Button>();
        button.transform.SetParent(parent.transform);
        new GameObject("Label", typeof(Text)).transform.SetParent(button.transform);
        return button;
    }

    public ForgingTests()
    {
        result = ScriptableObject.CreateInstance<BoolGameEvent>();
        metal = Resources.Load<Metal>("Metals/Iron");
        blade = Resources.Load<WeaponPart>("Weapons/Sword/Blade");
        Host.RegisterScene("Smithy", () => { });
        Host.RegisterScene("Smithing", () =>
        {
            new GameObject("Main Camera", typeof(Camera), typeof(MainCamera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);

            var h = new GameObject("Hammer");
            h.transform.position = new Vector3(0, 2);
            // A 0.6 by 0.3 rectangle centred on (0, 2), listed counter-clockwise from the bottom
            // left; hammer.Vertices is expected to list the same corners clockwise.
            h.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-.3f, -.15f), new Vector2(.3f, -.15f), new Vector2(.3f, .15f), new Vector2(-.3f, .15f) };
            hammer = h.AddComponent<Hammer>();
            hammer.WooshSounds = new[] { Clip("Woosh") };
            h.AddComponent<Animator>();
            new GameObject("Sparks", typeof(ParticleSystem)).transform.SetParent(h.transform);

            var p = new GameObject("Metal Piece");
            piece = p.AddComponent<MetalPiece>();
            piece.Metal = metal;
            piece.CurrentTemperature = heat;
            validator = p.GetComponent<MetalPieceValidator>();
            validator.PerfectScore = .9f;
            validator.GoodScore = .6f;
            Host.SetField(validator, "successFailureEvent", result);
            p.AddComponent<Flippable>().useKeyboard = true;
            // Limits the position to x from -3 to 1 and y from -1 to 1, so dragging 10 units left
            // ends at x -3.
            p.AddComponent<Draggable>().constraints = new Rect(-3, -1, 4, 2);
            var rotatable = p.AddComponent<Rotatable>();
            // Turns are limited to -45 to 45 degrees; with speed 1, Turn's conversion makes one
            // world unit of drag one radian.
            Host.SetField(rotatable, "minRotation", -45f);
            Host.SetField(rotatable, "maxRotation", 45f);
            Host.SetField(rotatable, "rotationSpeed", 1f);
            var sound = p.AddComponent<MetalPieceSound>();
            (sound.cold, sound.medium, sound.warm) = (new[] { Clip("Cold") }, new[] { Clip("Medium") }, new[] { Clip("Warm") });

            var bar = new GameObject("Heat Bar");
            fill = new GameObject("Percentage").AddComponent<Image>();
            fill.transform.SetParent(bar.transform);
            bar.AddComponent<HeatBar>().metal = metal;
            Host.SetField(bar.GetComponent<HeatBar>(), "currentMetalTemperature", heat);
            fade = new GameObject("Fade", typeof(Image)).AddComponent<SmithingUIHeatFade>();
            fade.duringFade.AddListener(piece.Heat);

            var flowchart = new GameObject("Flowchart").AddComponent<Flowchart>();
            var say = flowchart.gameObject.AddComponent<Say>();
            // Both blocks share one Say command; the template test expects "Update text" after
            // showing and "Reset text" after hiding.
            foreach (var name in new[] { "Update text", "Reset text" })
            {
                var block = flowchart.gameObject.AddComponent<Block>();
                block.BlockName = name;
                block.CommandList.Add(say);
            }
            mask = new GameObject("Mask").AddComponent<EventTrigger>();
            mask.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerClick });
            var t = new GameObject("Template", typeof(SpriteRenderer), typeof(AudioSource));
            new GameObject("Outline", typeof(SpriteRenderer)).transform.SetParent(t.transform);
            template = t.AddComponent<Template>();
            (template.gradable, template.overlay, template.flowchart) = (validator, mask.gameObject.AddComponent<MouseMask>(), flowchart);

            validate = new GameObject("Validate").AddComponent<ValidateButton>();
            Host.SetField(validate, "successFailureEvent", result);
            Host.SetField(validate, "gradable", validator);
            var m = new GameObject("Modal");
            modal = m.AddComponent<ModalConfirm>();
            (modal.text, modal.confirmButton, modal.cancelButton) = (m.AddComponent<Text>(), UIButton(m), UIButton(m));
            m.SetActive(false);
            restart = new GameObject("Restart").AddComponent<RestartButton>();
            restart.confirmationModal = modal;
            restart.confirmationParameters.text = "Start over?";
            Host.SetField(restart, "successFailureEvent", result);
        });
    }

    void Forge()
    {
        Game.ChangeScene("Smithy");
        Host.Frame();
        // The part is stored in the inventory so validation can later grade it by Id, and it is
        // passed as the Smithing scene's argument.
        part = Inventory.Parts.Add(new WeaponPartResult { Template = blade });
        Game.ChangeScene("Smithing", part);
        Host.Frame();
    }

    void Press(string button)
    {
        Host.PressButton(button);
        Host.Frame();
        Host.ReleaseButton(button);
    }

    /// <summary>One swing: the press casts, the animation event strikes, the hammer comes back.</summary>
    void Hit()
    {
        Press("Hammer Hit");
        Assert.Equal("HammerHit", hammer.GetComponent<Animator>().state);
        Assert.False(Game.Inputs.Gameplay);
        // The strike is started by sending the animation event by hand. The 40 frames that follow
        // are enough for the hit to land and for the hammer to return to (0, 2) with input back
        // on.
        hammer.SendMessage("StartHit");
        Host.Frames(40);
        Assert.Equal("HammerBang", hammer.GetComponent<Animator>().state);
        Assert.Equal(new Vector3(0, 2), hammer.transform.position);
        Assert.True(Game.Inputs.Gameplay);
    }

    /// <summary>Drags the piece by dx world units (108 pixels a unit).</summary>
    void Drag(float dx)
    {
        // Press, move and release come without a frame in between, so the piece sees a single
        // OnMouseDrag of dx * 108 pixels.
        Host.MousePosition = new Vector3(960, 540);
        piece.SendMessage("OnMouseDown");
        Host.MousePosition = new Vector3(960 + dx * 108, 540);
        piece.SendMessage("OnMouseDrag");
        piece.SendMessage("OnMouseUp");
    }

    /// <summary>Drags the piece so that its local point lies under the hammer.</summary>
    void MoveUnder(float x, float y) => Drag(-piece.transform.TransformPoint(new Vector3(x, y)).x);

    /// <summary>Drags the mouse down to turn the piece counter-clockwise.</summary>
    void Turn(float degrees)
    {
        Host.MousePosition = new Vector3(960, 540);
        piece.SendMessage("OnMouseDown");
        // Degrees become radians and then pixels at 108 a unit: 26.57° is about 0.464 rad, a drop
        // of about 50 pixels. Unlike Drag, a frame runs while the button is held, and the rotation
        // checks rely on it.
        Host.MousePosition = new Vector3(960, 540 - degrees * Mathf.Deg2Rad * 108);
        Host.Frame();
        piece.SendMessage("OnMouseUp");
    }

    [Fact]
    public void HammerHitsForgeTheBladeToSuccess()
    {
        Forge();
        // The hammer's corners, clockwise from the bottom left.
        Assert.Equal(new[] { new Vector2(-.3f, -.15f), new Vector2(-.3f, .15f), new Vector2(.3f, .15f), new Vector2(.3f, -.15f) }, hammer.Vertices);
        bool? raised = null;
        result.AddListener(success => raised = success);
        // Five x positions along the piece at local y .3. The concatenation hits each of them
        // twice, so every side takes ten plain hits.
        var spots = new[] { .25f, .75f, 1.25f, 1.75f, 2.35f };
        for (var side = 0; side < 2; side++)
        {
            foreach (var x in spots.Concat(spots))
            {
                MoveUnder(x, .3f);
                Hit();
            }
            // 26.57° is the angle whose tangent is 0.5. The piece is tilted, struck twice near its
            // tip at (2.4, .4), turned back, and flipped to work the other side.
            Turn(26.57f);
            MoveUnder(2.4f, .4f);
            Hit();
            Hit();
            Turn(-26.57f);
            Press("Flip Piece");
        }
        Assert.True(raised);
        Assert.Equal(Weapon.Grade.Good, validator.Grade);
        Assert.True(hammer.GetComponentInChildren<ParticleSystem>().isPlaying);
        // A strike shakes the camera, which then comes back to where it stood.
        var camera = GameObject.Find("Main Camera").transform;
        Press("Hammer Hit");
        hammer.SendMessage("StartHit");
        // 14 frames into the swing the camera is off its rest position at (0, 0, -10); 30 more
        // frames bring it back exactly.
        Host.Frames(14);
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        Host.Frames(30);
        Assert.Equal(new Vector3(0, 0, -10), camera.position);
    }

    [Fact]
    public void HittingOneEndThroughTheImpactMarkerCutsTheRedOutlineAndFails()
    {
        Forge();
        bool? raised = null;
        result.AddListener(success => raised = success);
        MoveUnder(.25f, .3f);
        Hit();
        var outline = piece.GetComponent<PolygonCollider2D>();
        var impact = piece.transform.Find("Impact").GetComponent<PolygonCollider2D>();
        // After one hit at x .25, the outline's points left of x .5 reach no higher than y .66.
        Assert.Equal(.66f, outline.points.Where(p => p.x < .5f).Max(p => p.y), 2);
        // The strike's marker fills the dent, yet the next swing, narrower than the dent, goes through it.
        Assert.Equal(.66f, impact.bounds.min.y, 2);
        // Each swing steps .05 further toward the end. The loop stops once the result event fires
        // or x is no longer positive, and the event must have fired with false.
        for (var x = .2f; raised == null && x > 0; x -= .05f)
        {
            MoveUnder(x, .3f);
            Hit();
        }
        Assert.False(raised);
        Assert.True(validator.IsFailed);
        Assert.Equal(Weapon.Grade.None, validator.Grade);
    }

    [Fact]
    public void TemplateComparisonShowsTheGradeAndAClickOnTheMaskHidesIt()
    {
        Forge();
        var flowchart = template.flowchart;
        var renderer = template.GetComponent<SpriteRenderer>();
        Assert.Same(blade.SmithingTemplate, template.GetComponentsInChildren<SpriteRenderer>()[1].sprite);
        piece.transform.position = new Vector3(-1, .5f);
        // The piece is graded against its own path, which gives Perfect, while it sits at (-1, .5)
        // so that the later restore can be checked.
        validator.SuccessFailureCheck(validator.Path);
        template.Toggle();
        // Toggle is given 30 frames. While the template is shown, the piece is disabled and parked
        // at (0, -1.5), input is off and the mask catches raycasts.
        Host.Frames(30);
        Assert.True(renderer.enabled);
        Assert.False(Game.Inputs.Gameplay || piece.enabled);
        Assert.True(mask.GetComponent<Image>().raycastTarget);
        Assert.Equal(new Vector3(0, -1.5f), piece.transform.position);
        Assert.Equal((int)Weapon.Grade.Perfect, flowchart.GetIntegerVariable("Grade"));
        Assert.Equal("Update text", flowchart.GetStringVariable("Text"));

        mask.OnPointerClick(new PointerEventData());
        Host.Frames(30);
        Assert.False(renderer.enabled);
        Assert.True(Game.Inputs.Gameplay && piece.enabled);
        Assert.Equal(new Vector3(-1, .5f), piece.transform.position);
        Assert.Equal("Reset text", flowchart.GetStringVariable("Text"));

        // Grading an empty path shows -1 in Grade, and a second Toggle hides the template again.
        validator.SuccessFailureCheck(new List<IntPoint>());
        template.Toggle();
        Host.Frames(30);
        Assert.Equal(-1, flowchart.GetIntegerVariable("Grade"));
        template.Toggle();
        Host.Frames(30);
        Assert.False(renderer.enabled);
    }

    [Fact]
    public void RestartAsksFirstAndValidateGradesThePartAndGoesBack()
    {
        Forge();
        Assert.False(validate.gameObject.activeSelf);
        // Restart opens the modal with its configured text and pauses: time scale is 0 and
        // gameplay input is off until confirmed.
        restart.OnClick();
        Assert.Equal("Start over?", modal.text.text);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Game.Inputs.Gameplay);
        var old = piece;
        modal.confirmButton.OnPointerClick(new PointerEventData());
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.Inputs.Gameplay);
        Host.Frame();
        // Unity's == treats a destroyed object as null, which the old piece is expected to be
        // after the reload frame; Assert.Null would not see that.
        Assert.True(old == null);
        Assert.Equal(4, piece.GetComponent<PolygonCollider2D>().points.Length);

        validator.SuccessFailureCheck(validator.Path);
        Assert.True(validate.gameObject.activeSelf);
        Assert.False(restart.gameObject.activeSelf);
        validate.OnClick();
        Host.Frame();
        Assert.Equal("Smithy", Game.SceneName);
        Assert.Equal(Weapon.Grade.Perfect, Inventory.Parts[part.Id].SmithingGrade);
    }

    [Fact]
    public void HoldingWShowsTheTargetPathAndEItsMinimumPath()
    {
        Forge();
        var outline = piece.GetComponent<PolygonCollider2D>();
        // Each key is held for one frame: w sets the outline to span y 0 to .5, and e sets it to
        // span .1 to .4.
        foreach (var (key, bottom, top) in new[] { ("w", 0f, .5f), ("e", .1f, .4f) })
        {
            Host.PressKey(key);
            Host.Frame();
            Host.ReleaseKey(key);
            Assert.Equal(bottom, outline.points.Min(p => p.y), 3);
            Assert.Equal(top, outline.points.Max(p => p.y), 3);
        }
    }

    [Fact]
    public void HeatIsCappedCoolsToTheMinimumAndSetsTheSoundBand()
    {
        Forge();
        var material = piece.GetComponent<VectorShapes.ShapeRenderer>().FillMaterial;
        var afterFade = 0;
        fade.afterFade.AddListener(() => afterFade++);
        // One 100 s frame lets the piece cool to its 400 minimum, where the gradient stop is 0.
        Host.Frame(100);
        Assert.Equal(400, heat.Value);
        Assert.Equal(0, material.GetFloat("_GradientStop"));

        // Fades to black while heating, then back, with the hammer's input off until the end.
        fade.FadeToAudioClip(Clip("Furnace", 2));
        // The 2 s Furnace clip is split into two 1 s frames. After the first, the image is black,
        // heat is 600 and input is off.
        Host.Frame(1);
        Assert.Equal(Color.black, fade.GetComponent<Image>().color);
        Assert.Equal(600, heat.Value, 3);
        Assert.False(Game.Inputs.Gameplay);
        Host.Frame(1);
        Assert.Equal(Color.clear, fade.GetComponent<Image>().color);
        Assert.Equal(1, afterFade);
        Assert.True(Game.Inputs.Gameplay);
        Assert.Equal(590, heat.Value, 3);
        // After the fade the piece has cooled to 590. The stop is (590 - 400) / 600 ≈ 0.317, and
        // the bar fills to Lerp(.054, .8, 0.317) ≈ 0.290.
        Assert.Equal(190 / 600f, material.GetFloat("_GradientStop"), 4);
        Assert.Equal(Mathf.Lerp(.054f, .8f, 190 / 600f), fill.fillAmount, 4);

        foreach (var band in new[] { "Cold", "Medium", "Warm" })
        {
            // Each hit sets the piece's clip from the band of its current heat. Heating between
            // hits moves it from Cold to Medium to Warm, and finally to the 1000 cap.
            piece.SendMessage("OnHammerHit", hammer);
            Assert.Equal(band, piece.GetComponent<AudioSource>().clip.name);
            piece.Heat();
        }
        Assert.Equal(1000, heat.Value);
    }

    [Fact]
    public void FlipDragAndTurnStayWithinTheirLimitsAndWaitForInput()
    {
        Forge();
        Press("Flip Piece");
        Assert.Equal(-1, piece.transform.localScale.y);
        Drag(-10);
        Turn(60);
        // The drag is clamped to the constraint's left edge and the 60° turn to 45°; the -120°
        // turn ends at -45°, which reads back as 315.
        Assert.Equal(new Vector3(-3, 0), piece.transform.position);
        Assert.Equal(45, piece.transform.eulerAngles.z, 3);
        Turn(-120);
        Assert.Equal(315, piece.transform.eulerAngles.z, 3);

        // With gameplay input off, flip, drag and turn leave the piece as it was.
        Game.Inputs.DisableGameplay();
        Press("Flip Piece");
        Drag(2);
        Turn(30);
        Assert.Equal(-1, piece.transform.localScale.y);
        Assert.Equal(new Vector3(-3, 0), piece.transform.position);
        Assert.Equal(315, piece.transform.eulerAngles.z, 3);
    }
}
