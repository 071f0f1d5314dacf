/*
 * Plays the sharpening scene, where a part is worn down on a spinning wheel in polish and sharpen
 * modes. The constructor registers a scene that builds the wheel (graphics for three sizes, sparks
 * and sound), the piece, the mode and size buttons and a validate button, wired through shared
 * references and events by reflection. Open loads the scene with a part and returns the piece's
 * material, whose per-face float arrays fall as the piece is ground. Run steps 0.1 s frames while
 * pumping the wheel and sweeping the piece.
 */
using System;
using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SharpeningTests : EngineTest
{
    /// <summary>
    /// These references and events are shared by the wheel, its graphics, its sound and the piece,
    /// so a test can read or set a value that all of them see.
    /// </summary>
    readonly FloatReference speed = new FloatReference(), size = new FloatReference();
    readonly IntReference mode = new IntReference(), sizeFlag = new IntReference();
    readonly BoolGameEvent sharpening, success;
    readonly AudioClip[] empty, sharpen, polish;
    Wheel wheel;
    Piece piece;
    WheelModeButton modeButton;
    ValidateButton validate;
    Transform graphics, frame, arrow;

    /// <summary>
    /// Four one-second clips per set, named by prefix and index; the sound test matches index 0 to
    /// speed 100, index 1 to 300 and index 3 to 5000.
    /// </summary>
    static AudioClip[] Clips(string name) =>
        Enumerable.Range(0, 4).Select(i => AudioClip.Create(name + i, 44100, 1, 44100, false)).ToArray();

    static void Set(object component, params object[] fields)
    {
        for (var i = 0; i < fields.Length; i += 2) Host.SetField(component, (string)fields[i], fields[i + 1]);
    }

    static GameObject Child(GameObject parent, string name, float x = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, 0, 0);
        return go;
    }

    public SharpeningTests()
    {
        (empty, sharpen, polish) = (Clips("e"), Clips("s"), Clips("p"));
        sharpening = ScriptableObject.CreateInstance<BoolGameEvent>();
        success = ScriptableObject.CreateInstance<BoolGameEvent>();
        var modeChange = ScriptableObject.CreateInstance<IntGameEvent>();
        Host.RegisterScene("Smithy", () => { });
        Host.RegisterScene("Sharpening", () =>
        {
            var w = new GameObject("Wheel");
            var g = Child(w, "Graphics");
            foreach (var name in new[] { "SmallWheel", "MediumWheel", "BigWheel" })
            {
                var r = Child(g, name).AddComponent<SpriteRenderer>();
                r.sprite = Resources.Load<Sprite>("Sprites/Placeholder");
                r.sharedMaterial = new Material { mainTexture = r.sprite.texture };
            }
            Set(g.AddComponent<WheelGraphics>(), "speed", speed);
            Child(w, "Sparks").AddComponent<ParticleSystem>();
            wheel = w.AddComponent<Wheel>();
            wheel.Mode = Wheel.WheelMode.Polish;
            Set(wheel, "currentMode", mode, "currentSize", size, "currentSizeFlag", sizeFlag, "currentSpeed", speed,
                "actualSizes", new float[] { 12, 16, 20 }, "sharpeningEvent", sharpening, "wheelModeChangeEvent", modeChange);
            var sound = w.AddComponent<WheelSound>();
            (sound.emptyClips, sound.sharpeningClips, sound.polishingClips) = (empty, sharpen, polish);
            Set(sound, "wheelSpeed", speed, "wheelMode", mode, "sharpeningEvent", sharpening);

            piece = new GameObject("Piece").AddComponent<Piece>();
            piece.GetComponent<SpriteRenderer>().sharedMaterial = new Material();
            piece.gameObject.AddComponent<Flippable>().useKeyboard = true;
            Set(piece, "wheelSpeed", speed, "wheelSize", size, "wheelMode", mode, "sharpeningEvent", sharpening, "successEvent", success);

            modeButton = new GameObject("Mode").AddComponent<WheelModeButton>();
            foreach (var x in new[] { 0, 100 }) Child(modeButton.gameObject, "Choice", x).AddComponent<Button>();
            Set(modeButton, "arrow", Child(modeButton.gameObject, "Arrow").transform, "eventTrigger", modeChange);
            var sizes = new GameObject("Size").AddComponent<WheelSizeButton>();
            foreach (var x in new[] { 0, 100, 200 }) Child(sizes.gameObject, "Choice", x).AddComponent<Button>();
            Set(sizes, "value", sizeFlag, "frame", Child(sizes.gameObject, "Frame").transform);

            validate = new GameObject("Validate").AddComponent<ValidateButton>();
            Set(validate, "successFailureEvent", success, "gradable", piece);
            (graphics, frame, arrow) = (g.transform, sizes.transform.Find("Frame"), modeButton.transform.Find("Arrow"));
        });
        Game.ChangeScene("Smithy");
        Host.Frame();
    }

    Material Open(string part)
    {
        // The part enters already smithed to Good and is stored in the inventory so that
        // validation can grade it.
        var result = new WeaponPartResult { Template = Resources.Load<WeaponPart>(part), SmithingGrade = Weapon.Grade.Good };
        Game.ChangeScene("Sharpening", Inventory.Parts.Add(result));
        Host.Frame();
        return piece.GetComponent<SpriteRenderer>().sharedMaterial;
    }

    /// <summary>Frames of 0.1 s until done; with grind, taps the wheel up to about 600 and holds the piece on it, swept across.</summary>
    void Run(Func<bool> done, bool grind = true)
    {
        Host.ReleaseMouse(1);
        for (var f = 0; f < 3000 && !done(); f++)
        {
            // Mouse button 1 goes down on the third frame and stays down, holding the piece to the
            // wheel.
            if (grind && f == 2) Host.PressMouse(1);
            // The wheel button is tapped on even frames while speed is under 600 and released
            // otherwise.
            if (grind && speed.Value < 600 && f % 2 == 0) Host.PressButton("Wheel");
            else Host.ReleaseButton("Wheel");
            // The piece sweeps x from -0.3 up to 0.285 in steps of 0.015, repeating every 40
            // frames.
            if (grind) piece.transform.position = new Vector3(0.015f * (f % 40 - 20), 0, 0);
            Host.Frame(0.1f);
        }
        Assert.True(done());
    }

    /// <summary>
    /// A face counts as done once every value is 0.15 or lower.
    /// </summary>
    static Func<bool> Done(Material material, string face) => () => material.GetFloatArray(face).All(v => v <= 0.15f);

    bool Active(string wheelSize) => graphics.Find(wheelSize).gameObject.activeSelf;

    [Fact]
    public void BladePolishedAndSharpenedIsValidatedSharp()
    {
        var material = Open("Weapons/Sword/Blade");
        Assert.Equal(32, material.GetInt("_ArraySize"));
        Run(Done(material, "_PolishIntensity"));
        Assert.True(wheel.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(graphics.GetComponentInChildren<SpriteRenderer>().sharedMaterial.GetVector("_Offset").y > 0);
        Assert.False(validate.gameObject.activeSelf);

        modeButton.Click(0);
        // After switching to mode 0, the test waits without grinding for input to return, then
        // grinds the second face.
        Run(() => Game.Inputs.Gameplay, false);
        Run(() => validate.gameObject.activeSelf);
        Assert.True(Done(material, "_SharpenIntensity")());

        validate.OnClick();
        Host.Frame();
        Assert.Equal("Smithy", Game.SceneName);
        Assert.True(Inventory.Parts.Single().IsSharp);
    }

    [Fact]
    public void SpeedStopsAtZeroAndSizeOrModeChangesWaitForTheWheelToStop()
    {
        Open("Weapons/Sword/Blade");
        var sparks = wheel.GetComponentInChildren<ParticleSystem>();
        // Waits past 3 s for the wheel to stand still, where the grinding event gives no sparks.
        // One 0.1 s tap then brings speed to 18.4, and sparks come with it.
        Run(() => Time.time > 3f && speed.Value == 0f, false);
        sharpening.Raise(true);
        Assert.False(sparks.isPlaying);
        Host.PressButton("Wheel");
        Host.Frame(0.1f);
        Assert.Equal(18.4f, speed.Value, 3);
        sharpening.Raise(true);
        Assert.True(sparks.isPlaying);
        Run(() => speed.Value == 0f, false);
        Assert.False(sparks.isPlaying);

        Run(() => speed.Value > 100f);
        wheel.ChangeSize(2);
        Host.ReleaseButton("Wheel");
        Host.PressButton("Wheel");
        Host.Frame(0.01f);
        // Right after ChangeSize the size already reads 20 while the frame is still at x 0. Speed
        // is under 100, input is off and the small wheel still shows; the big wheel replaces it
        // only once input returns.
        Assert.Equal((20f, 0f), (size.Value, frame.position.x));
        Assert.True(speed.Value < 100f && !Game.Inputs.Gameplay && Active("SmallWheel"));
        Run(() => Game.Inputs.Gameplay, false);
        Assert.True(Active("BigWheel") && !Active("SmallWheel"));

        Run(() => speed.Value > 100f);
        modeButton.Click(0);
        Host.Frame(0.1f);
        // Click(0) sets mode 0 at once, flips the arrow and hides the second choice, but the
        // graphics stay at x 0 until the wheel stops. Half a second later they are between 0 and
        // 18, and they reach 18 when input returns.
        Assert.Equal((0, 0f, -1f), (mode.Value, graphics.position.x, arrow.localScale.x));
        Assert.False(Game.Inputs.Gameplay || modeButton.transform.GetChild(1).gameObject.activeSelf);
        Run(() => speed.Value == 0f, false);
        Host.Frame(0.5f);
        Assert.True(graphics.position.x is > 0 and < 18 && !Game.Inputs.Gameplay);
        Run(() => Game.Inputs.Gameplay, false);
        Assert.Equal(18f, graphics.position.x);
    }

    [Fact]
    public void HoldingWFinishesBothModesWithoutGrinding()
    {
        var material = Open("Weapons/Sword/Blade");
        bool? raised = null;
        success.AddListener(value => raised = value);
        Host.PressKey("w");
        Host.Frame();
        // Holding w finishes both faces in one frame: success is raised true, the piece grades
        // Good and the wheel speed is 0.
        Assert.Equal((true, Weapon.Grade.Good, 0f), (raised, piece.Grade, speed.Value));
        Assert.True(Done(material, "_SharpenIntensity")() && Done(material, "_PolishIntensity")());
    }

    [Fact]
    public void FlippingShowsTheOtherFace()
    {
        var material = Open("Weapons/Sword/Blade");
        Run(() => material.GetFloatArray("_PolishIntensity").Min() < 0.5f);
        Host.ReleaseMouse(1);
        Host.Frame();
        var ground = material.GetFloatArray("_PolishIntensity");
        Host.PressButton("Flip Piece");
        // Each flip is a new press, two frames long. The other face reads all 1, and flipping back
        // restores the ground values.
        Host.Frames(2);
        Assert.All(material.GetFloatArray("_PolishIntensity"), v => Assert.Equal(1f, v));
        Host.ReleaseButton("Flip Piece");
        Host.PressButton("Flip Piece");
        Host.Frames(2);
        Assert.Equal(ground, material.GetFloatArray("_PolishIntensity"));
    }

    [Fact]
    public void PolishOnlyPartDropsTheModeButtonAndNeedsNoSharpening()
    {
        var texture = Resources.Load<Sprite>("Sprites/Placeholder").texture;
        // The left half of each 64-pixel row is transparent: i % 64 < 32 picks x 0 to 31. So the
        // first 16 of the 32 values start at 0 and the rest at 1.
        texture.SetPixels(Enumerable.Range(0, 64 * 16).Select(i => i % 64 < 32 ? Color.clear : Color.white).ToArray());
        var material = Open("Weapons/Spear/Body");
        Assert.Equal(Enumerable.Range(0, 32).Select(i => i < 16 ? 0f : 1f), material.GetFloatArray("_PolishIntensity"));
        // Unity's == reports the destroyed mode button as null.
        Assert.True(modeButton == null);
        Run(() => validate.gameObject.activeSelf);
        // Polishing alone reaches validation, with mode 1 and the sharpen face left at 1.
        Assert.Equal((Weapon.Grade.Good, 1), (piece.Grade, mode.Value));
        Assert.All(material.GetFloatArray("_SharpenIntensity"), v => Assert.Equal(1f, v));
    }

    [Fact]
    public void SoundCrossfadesBySpeedBandAndGrindingBringsInTheModesSound()
    {
        Open("Weapons/Sword/Blade");
        wheel.Deceleration = 0;
        // Sums over all playing sources with the clip, so a crossfade split between two sources
        // still adds up.
        float Volume(AudioClip clip) => wheel.GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip == clip).Sum(s => s.volume);
        void Hold(float value)
        {
            speed.Value = value;
            Host.Frames(21, 0.1f);
        }
        Hold(100);
        Assert.Equal((1f, 0f), (Volume(empty[0]), Volume(polish[0])));
        sharpening.Raise(true);
        Hold(300);
        // At 300 the band-1 clips take over from band 0, and once grinding is raised the Polish
        // mode's clip joins at full volume.
        Assert.Equal((0f, 1f, 1f), (Volume(empty[0]), Volume(empty[1]), Volume(polish[1])));
        sharpening.Raise(false);
        Assert.Equal(0f, Volume(polish[1]));
        mode.Value = 0;
        sharpening.Raise(true);
        Hold(5000);
        Assert.Equal((1f, 1f), (Volume(empty[3]), Volume(sharpen[3])));
        Hold(300);
        // Back at 300 in mode 0, the sharpen clip plays and polish stays silent; at 0, nothing
        // from band 1 is heard.
        Assert.Equal((0f, 1f), (Volume(polish[1]), Volume(sharpen[1])));
        Hold(0);
        Assert.Equal(0f, Volume(empty[1]) + Volume(sharpen[1]));
    }
}
