// The start: does the host's part of the engine and no more. It builds the Smithy and Smithing
// scenes with the objects and fields their scripts use (as scene files would), then plays the main
// loop as a player would: unlock the Sword through the story, pick it in the hub, forge its blade
// on the anvil, validate, and see the inventory back in the hub.
using System;
using System.Linq;
using Fungus;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Each Host.Frame call below advances by this step, so a wait of 600 frames is ten seconds of
    /// game time and 120 frames is two, at a time scale of 1.
    /// </summary>
    const float FrameTime = 1f / 60f;

    /// <summary>
    /// One shared instance is handed to the item template, the menu and the hub, so all three work
    /// with the same event.
    /// </summary>
    static readonly IntGameEvent selected = ScriptableObject.CreateInstance<IntGameEvent>();
    /// <summary>
    /// Handed to both the validator and the Validate button of the Smithing scene; Forge also
    /// listens on it to learn whether the piece succeeded.
    /// </summary>
    static readonly BoolGameEvent successFailure = ScriptableObject.CreateInstance<BoolGameEvent>();
    /// <summary>
    /// Read through the manager on each use rather than cached, so these give whatever
    /// Manager&lt;T&gt;.SO holds at that moment.
    /// </summary>
    static GameManager Game => Manager<GameManager>.SO;
    static InventoryManager Inventory => Manager<InventoryManager>.SO;

    /// <summary>
    /// Returns the exit code: 0 only when the run ends back in the Smithy with its first inventory
    /// part graded above None, and 1 as soon as any step fails.
    /// </summary>
    static int Main()
    {
        // Both builders are registered before the first scene change, so loading either name finds
        // its builder.
        Host.RegisterScene("Smithy", BuildSmithy);
        Host.RegisterScene("Smithing", BuildSmithing);

        Game.ChangeScene("Smithy");
        // One frame runs before anything in the scene is used, so its behaviours have had their
        // Start message.
        Host.Frame(FrameTime);
        Say("scene Smithy");

        // The story unlocks the Sword; the hub reads the inventory when it opens.
        Find<Flowchart>().ExecuteBlock("Unlock Sword");
        // Prints the weapon name of each template the inventory holds once the block has run.
        Say("story unlocked: " + string.Join(", ", Inventory.Templates.Select(t => t.WeaponName)));
        // The hub is rebuilt by restarting the scene, and a frame is played so the new objects
        // have started before the button is clicked.
        Game.RestartScene();
        Host.Frame(FrameTime);

        // The button is found by its object name under SmithyUI; it is the one BuildSmithy wired
        // to OpenSmithingDialog.
        Click(Find<SmithyUI>().transform.Find("Smithing").GetComponent<Button>());
        // Each pick plays one frame after its click, and the next pick looks only among active
        // items, so Blade must be on screen by then or First throws.
        Pick("Sword");
        Pick("Blade");
        // Waits at most 600 frames, ten seconds of game time, and stops as soon as the scene name
        // reads Smithing.
        for (var i = 0; i < 600 && Game.SceneName != "Smithing"; i++) Host.Frame(FrameTime);
        Say("scene " + Game.SceneName);
        if (Game.SceneName != "Smithing") return 1;

        if (!Forge()) return 1;

        // Clicks Validate and plays one frame, after which the scene name is checked for the
        // return to the Smithy.
        Click(Find<ValidateButton>().GetComponent<Button>());
        Host.Frame(FrameTime);
        Say("scene " + Game.SceneName);
        // Only the first part decides the exit code; every part is still printed.
        var part = Inventory.Parts.FirstOrDefault();
        foreach (var p in Inventory.Parts) Say($"inventory: #{p.Id} {p.Template.PartName} of the {p.Template.Weapon.WeaponName}, smithing grade {p.SmithingGrade}");
        return Game.SceneName == "Smithy" && part.SmithingGrade > Weapon.Grade.None ? 0 : 1;
    }

    static void Say(string line) => Console.WriteLine(line);

    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects, such as the templates under Prefabs;
    /// First throws when no object of the type exists.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object => Resources.FindObjectsOfTypeAll<T>().First();

    /// <summary>
    /// The click goes straight to the button with fresh event data, with no raycast or pointer
    /// position involved.
    /// </summary>
    static void Click(Button button) => button.OnPointerClick(new PointerEventData());

    /// <summary>Clicks the menu item with that name.</summary>
    static void Pick(string name)
    {
        // The isActiveAndEnabled filter leaves out the inactive Item template under Prefabs; the
        // label compared is the first Text found in the item, its Label child, because Label comes
        // before Counter.
        var item = Resources.FindObjectsOfTypeAll<InventoryWindowItem>()
            .First(i => i.isActiveAndEnabled && i.GetComponentInChildren<Text>().text == name);
        Say("pick " + name);
        item.OnPointerClick(new PointerEventData());
        Host.Frame(FrameTime);
    }

    /// <summary>
    /// Every object made here starts with a RectTransform, then the given components; with a
    /// parent, SetParent keeps the local position rather than the world one.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static void BuildSmithy()
    {
        // Templates live under this inactive parent, so they get no Awake or OnEnable and Pick
        // skips them.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // The item template holds the shared selected event; copies keep that same reference,
        // since the event is not part of the copied tree.
        var item = Make("Item", prefabs.transform, typeof(Image), typeof(InventoryWindowItem));
        Host.SetField(item.GetComponent<InventoryWindowItem>(), "selectedEvent", selected);
        Make("Label", item.transform, typeof(Text));
        Make("Inner", item.transform, typeof(Image));
        Make("Text", Make("Counter", item.transform, typeof(Image)).transform, typeof(Text));
        var fade = Make("Fade", prefabs.transform, typeof(Image), typeof(Fade));

        // The Block sits on the Flowchart's own object because ExecuteBlock looks blocks up with
        // GetComponents there.
        var story = new GameObject("Flowchart", typeof(Flowchart), typeof(Block));
        var block = story.GetComponent<Block>();
        block.BlockName = "Unlock Sword";
        var unlock = story.AddComponent<UnlockWeapon>();
        Host.SetField(unlock, "weapon", Resources.Load<Weapon>("Weapons/Sword"));
        // A block runs the commands of its CommandList in order, so adding the command here is
        // what makes the block execute it.
        block.CommandList.Add(unlock);

        var menu = Make("Menu", null, typeof(VerticalLayoutGroup), typeof(SmithyMenu));
        Make("List", menu.transform, typeof(VerticalLayoutGroup));
        var smithyMenu = menu.GetComponent<SmithyMenu>();
        Host.SetField(smithyMenu, "itemPrefab", item.GetComponent<InventoryWindowItem>());
        Host.SetField(smithyMenu, "fadePrefab", fade.GetComponent<Fade>());
        Host.SetField(smithyMenu, "selectedEvent", selected);
        Host.SetField(smithyMenu, "fadeColor", Color.black);
        Host.SetField(smithyMenu, "flowchart", story.GetComponent<Flowchart>());

        var ui = Make("SmithyUI", null, typeof(Canvas), typeof(SmithyUI));
        var smithyUI = ui.GetComponent<SmithyUI>();
        Host.SetField(smithyUI, "selectedEvent", selected);
        Host.SetField(smithyUI, "menu", smithyMenu);
        // Each button is named as Main looks it up, calls its dialog method on click, and is
        // stored in the SmithyUI field of the same role.
        foreach (var (field, name, open) in new (string, string, UnityEngine.Events.UnityAction)[] {
            ("smithingButton", "Smithing", smithyUI.OpenSmithingDialog),
            ("sharpeningButton", "Sharpening", smithyUI.OpenSharpeningDialog),
            ("assemblingButton", "Assembling", smithyUI.OpenAssemblingDialog) })
        {
            var button = Make(name, ui.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(open);
            Host.SetField(smithyUI, field, button);
        }
        Make("TMPWEAPONINV", ui.transform, typeof(Text)).GetComponent<Text>().text = "Weapons\n";
    }

    static void BuildSmithing()
    {
        // Tagged MainCamera and set at z = -10; the hammer and the piece stay at z = 0.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(MainCamera)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);

        var hammer = new GameObject("Hammer", typeof(PolygonCollider2D), typeof(Animator), typeof(Hammer));
        // The hammer hangs at x = 0, which is where HitUnder brings each spot; its collider is a
        // 0.6 by 0.3 box around its centre.
        hammer.transform.position = new Vector3(0f, 2f);
        hammer.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-.3f, -.15f), new Vector2(.3f, -.15f), new Vector2(.3f, .15f), new Vector2(-.3f, .15f) };
        // 22050 samples at 44100 Hz make a clip half a second long.
        hammer.GetComponent<Hammer>().WooshSounds = new[] { AudioClip.Create("Woosh", 22050, 1, 44100, false) };
        new GameObject("Sparks", typeof(ParticleSystem)).transform.SetParent(hammer.transform);

        var piece = new GameObject("Metal Piece", typeof(MetalPiece), typeof(Flippable), typeof(Draggable), typeof(Rotatable), typeof(MetalPieceSound));
        piece.GetComponent<MetalPiece>().Metal = Resources.Load<Metal>("Metals/Iron");
        var validator = piece.GetComponent<MetalPieceValidator>();
        validator.PerfectScore = .9f;
        validator.GoodScore = .6f;
        Host.SetField(validator, "successFailureEvent", successFailure);
        piece.GetComponent<Flippable>().useKeyboard = true;
        // A Rect from (-3, -1) of size 4 by 2: x from -3 to 1 and y from -1 to 1.
        piece.GetComponent<Draggable>().constraints = new Rect(-3, -1, 4, 2);
        var rotatable = piece.GetComponent<Rotatable>();
        Host.SetField(rotatable, "minRotation", -45f);
        Host.SetField(rotatable, "maxRotation", 45f);
        Host.SetField(rotatable, "rotationSpeed", 1f);
        var sound = piece.GetComponent<MetalPieceSound>();
        // All three heat levels share one half-second clip.
        sound.cold = sound.medium = sound.warm = new[] { AudioClip.Create("Clang", 22050, 1, 44100, false) };

        var validate = new GameObject("Validate", typeof(RectTransform), typeof(Image), typeof(Button), typeof(ValidateButton));
        var validateButton = validate.GetComponent<ValidateButton>();
        Host.SetField(validateButton, "successFailureEvent", successFailure);
        // The button grades through the same validator and reports on the same event that Forge
        // listens to.
        Host.SetField(validateButton, "gradable", validator);
        validate.GetComponent<Button>().onClick.AddListener(validateButton.OnClick);
    }

    static void Press(string button)
    {
        // The button is held for exactly one frame, then released without a further frame.
        Host.PressButton(button);
        Host.Frame(FrameTime);
        Host.ReleaseButton(button);
    }

    /// <summary>Presses the mouse on the piece, moves it by (dx, dy) world units and lets go.</summary>
    static void Mouse(Transform piece, float dx, float dy, bool drag)
    {
        // One world unit is a tenth of the screen height in pixels; were the screen 1080 pixels
        // high, that would be 108 pixels.
        const float pixelsPerUnit = Camera.pixelHeight / 10f;
        // The press always starts at the screen centre; the pointer then moves by (dx, dy) in
        // pixels before the optional drag message, one frame, and the release there.
        Host.MousePosition = new Vector3(Camera.pixelWidth / 2f, Camera.pixelHeight / 2f);
        piece.SendMessage("OnMouseDown");
        Host.MousePosition = new Vector3(Camera.pixelWidth / 2f + dx * pixelsPerUnit, Camera.pixelHeight / 2f + dy * pixelsPerUnit);
        if (drag) piece.SendMessage("OnMouseDrag");
        Host.Frame(FrameTime);
        piece.SendMessage("OnMouseUp");
    }

    /// <summary>
    /// Plays the anvil until the validator raises success, false if it could not: on each side, the
    /// piece is dragged so that the hammer falls along its length, then turned so that the hammer
    /// falls flat on the tip's slope, then flipped.
    /// </summary>
    static bool Forge()
    {
        var piece = Find<MetalPiece>().transform;
        var hammer = Find<Hammer>();
        // Stays null until the event is raised, then holds success or failure; every later step
        // checks it.
        bool? result = null;
        successFailure.AddListener(success => result = success);
        // Waits at most 600 frames, ten seconds, for gameplay input to be on before the first
        // move.
        for (var i = 0; i < 600 && !Game.Inputs.Gameplay; i++) Host.Frame(FrameTime);

        var hits = 0;
        // Brings the point (x, y) of the piece's local space under the hammer and strikes once; it
        // does nothing once a result is in.
        void HitUnder(float x, float y)
        {
            if (result != null) return;
            // TransformPoint gives the point's world position, and moving by minus its x aims it
            // at x = 0: if (2.35, 0.3) lies at world x 1.2, the mouse moves by -1.2 units.
            Mouse(piece, -piece.TransformPoint(new Vector3(x, y)).x, 0, true);
            Press("Hammer Hit");
            hammer.SendMessage("StartHit");
            // Up to 120 frames, two seconds, for gameplay input to come back on after the strike.
            for (var i = 0; i < 120 && !Game.Inputs.Gameplay; i++) Host.Frame(FrameTime);
            // Lets the camera's shake die down before the next move.
            Host.Frames(20, FrameTime);
            Say($"hit {++hits} at {x:F2} on the piece");
        }

        // Spots along the piece's local x; each side strikes the list twice (ten hits) and then
        // twice on the slope at (2.4, 0.4), so at most 24 hits over both sides.
        var spots = new[] { .25f, .75f, 1.25f, 1.75f, 2.35f };
        for (var side = 0; side < 2 && result == null; side++)
        {
            foreach (var x in spots.Concat(spots)) HitUnder(x, .3f);
            // A vertical move of -26.57 × 0.01745 ≈ -0.464 units, without a drag message, turns
            // the piece; the matching upward move afterwards turns it back before the flip.
            Mouse(piece, 0, -26.57f * Mathf.Deg2Rad, false);
            Say($"turn to {piece.eulerAngles.z:F1} degrees");
            HitUnder(2.4f, .4f);
            HitUnder(2.4f, .4f);
            Mouse(piece, 0, 26.57f * Mathf.Deg2Rad, false);
            // Stops before flipping once a result is in.
            if (result != null) break;
            Press("Flip Piece");
            Say("flip");
        }
        // The grade is read whatever the result, for the message below.
        var grade = Find<MetalPieceValidator>().Grade;
        Say(result == true ? $"forged after {hits} hits: grade {grade}" : result == false ? "the piece failed" : "the piece is not done");
        // A failure and a run that ends with no result both give false.
        return result == true;
    }
}
