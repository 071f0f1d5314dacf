/*
 * Weapon piece ground on the wheel. Each edge, sharpening and polishing, keeps per-column wear
 * values on two faces, and these are sent to the material as float arrays. Holding the right mouse
 * button while gameplay input is on wears down the worked face around the column under the world
 * origin. Flipping the piece swaps faces. Once the required faces are worn to the threshold, the
 * piece is graded Good and success is raised once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using ScriptableObjectArchitecture;

[RequireComponent(typeof(SpriteRenderer))]
public class Piece : AGradable {
    [SerializeField] private WeaponPart debugWeapon;

    [Header ("General")]
    [SerializeField, Range (0.0f, 1f)] private float validationRatio = 0.85f;
    [Tooltip ("Ratio to compute grind speed from wheel speed.")]
    public float speedRatio = 4000;

    [Header ("Wheel")]
    [SerializeField] private FloatReference wheelSpeed;
    [SerializeField] private FloatReference wheelSize;
    [SerializeField] private IntReference wheelMode;

    [Header ("Events")]
    [SerializeField] private BoolGameEvent sharpeningEvent;
    [SerializeField] private BoolGameEvent successEvent;

    private WeaponPart weapon;
    private SpriteRenderer sprite;
    private Material material;

    private float shineOffset = -1f;
    private float sideSlicingRatio;

    private Sides sides => wheelMode.Value == (int) Wheel.WheelMode.Sharpen ? sharpeningSides : polishingSides;
    private bool isSharpening = false;
    private bool successRaised = false;
    private Sides sharpeningSides;
    private Sides polishingSides;
    /// <summary>
    /// Wear per second at the centre column: a wheel speed of 2000 with a ratio of 4000 gives 0.5,
    /// so a full column wears away in two seconds.
    /// </summary>
    private float grindSpeed => wheelSpeed.Value / speedRatio;
    private float lastScaleY;

    private void Awake ()
    {
        sprite = GetComponent<SpriteRenderer> ();
        material = sprite.sharedMaterial;

        if (debugWeapon != null)
        {
            weapon = debugWeapon;
            ConfigureWeapon ();
        }
    }

    private void Configure (object argument)
    {
        weapon = ((WeaponPartResult) argument).Template;
        ConfigureWeapon ();
    }

    private void ConfigureWeapon ()
    {
        var sharpenTex = weapon.MustBeSharpened ? weapon.SharpeningEdge.texture : null;
        var polishTex = weapon.PolishingShape.texture;

        sprite.sprite = weapon.SharpeningShape;
        // Size comes out at about half the polish texture's width in pixels: 256 pixels give 128
        // columns, and h = 256 / 128 = 2 pixel columns per entry.
        sideSlicingRatio = sprite.bounds.size.x / polishTex.width * 2;

        // A column passes at 1 − validationRatio or below: with 0.85, that is once it is worn from
        // 1 down to 0.15.
        sharpeningSides = new Sides ((int) (sprite.bounds.size.x / sideSlicingRatio), 1f, 1f - validationRatio);
        polishingSides = new Sides (sharpeningSides.Size, 1f, 1f - validationRatio);

        var h = polishTex.width / sharpeningSides.Size;
        for (var i = 0; i < sharpeningSides.Size; i++)
        {
            // Columns with no visible pixel start at zero on both faces, so they never block
            // success.
            if (!polishTex.GetPixels (i * h, 0, h, polishTex.height, 0)
                .Any (pixel => pixel.a > 0f))
            {
                polishingSides.Current[i] = polishingSides.Other[i] = 0f;
            }

            // Parts that need no sharpening keep their sharpening values at 1, and the success
            // check ignores them.
            if (sharpenTex == null) continue;

            if (!sharpenTex.GetPixels (i * h, 0, h, sharpenTex.height, 0)
                    .Any (pixel => pixel.a > 0f))
            {
                sharpeningSides.Current[i] = sharpeningSides.Other[i] = 0f;
            }
        }

        material.SetInt ("_ArraySize", sharpeningSides.Size);
        material.SetFloatArray ("_SharpenIntensity", sharpeningSides.Current);
        material.SetFloatArray ("_PolishIntensity", polishingSides.Current);

        if (weapon.MustBeSharpened)
        {
            material.SetTexture ("_SharpenTex", sharpenTex);
        }
        material.SetTexture ("_PolishTex", polishTex);

        if (weapon.Shine != null)
            material.SetTexture ("_ShineTex", weapon.Shine.texture);
    }

    private void InputsUpdate ()
    {
        // With gameplay input off, a grind in progress ends and is reported as stopped.
        if (!Manager<GameManager>.SO.Inputs.Gameplay)
        {
            if (isSharpening)
                sharpeningEvent.Raise (false);
            isSharpening = false;
            return;
        }

        // Toggling on right-button press and release keeps isSharpening matching the held button,
        // with one event per change.
        if ((!isSharpening && Input.GetMouseButtonDown (1)) || (isSharpening && Input.GetMouseButtonUp (1)))
        {
            isSharpening = !isSharpening;
            sharpeningEvent.Raise (isSharpening);
        }
    }

    void Update ()
    {
        // Holding W zeroes the worked faces and refreshes their OK flags.
        if (Input.GetKey ("w"))
        {
            for (var i = 0; i < polishingSides.Size; i++)
            {
                polishingSides.Other[i] = 0f;
            }
            for (var i = 0; weapon.MustBeSharpened && i < polishingSides.Size; i++)
            {
                sharpeningSides.Other[i] = 0f;
            }

            polishingSides.UpdateOtherOK ();
            sharpeningSides.UpdateOtherOK ();

            material.SetFloatArray ("_SharpenIntensity", sharpeningSides.Other);
            material.SetFloatArray ("_PolishIntensity", polishingSides.Other);
        }

        // The shine moves 2.5 units per second, so a sweep from −3 to 1 takes 4 / 2.5 = 1.6
        // seconds; the first sweep starts at −1.
        shineOffset += Time.deltaTime * 2.5f;
        if (shineOffset >= 1f)
        {
            shineOffset = -3f;
        }

        material.SetFloat ("_ShineOffset", shineOffset);

        // A change in vertical scale, such as flipping the piece over, swaps faces. lastScaleY
        // starts at 0, so the first frame also swaps.
        if (lastScaleY != transform.localScale.y)
        {
            sharpeningSides.Flip ();
            polishingSides.Flip ();

            material.SetFloatArray ("_SharpenIntensity", sharpeningSides.Other);
            material.SetFloatArray ("_PolishIntensity", polishingSides.Other);
        }

        UpdateSides ();
        // Only the active mode's edge refreshes its OK flag, so the other edge keeps its last
        // value.
        sides.UpdateOtherOK ();

        switch ((Wheel.WheelMode) wheelMode.Value)
        {
            case Wheel.WheelMode.Sharpen:
                material.SetFloatArray ("_SharpenIntensity", sharpeningSides.Other);
                break;
            case Wheel.WheelMode.Polish:
                material.SetFloatArray ("_PolishIntensity", polishingSides.Other);
                break;
        }

        // successRaised limits the grading and the event to once per piece.
        if (!successRaised && (!weapon.MustBeSharpened || sharpeningSides.OK) && polishingSides.OK)
        {
            Grade = Weapon.Grade.Good;
            successEvent.Raise (true);
            successRaised = true;
        }

        InputsUpdate ();

        lastScaleY = transform.localScale.y;
    }

    private void UpdateSides ()
    {
        if (isSharpening)
        {
            var grindRadius = (int) wheelSize.Value;
            var grind = grindSpeed * Time.deltaTime;
            // Takes the local x of the world origin measured from the sprite's left bound, then
            // turns it into a column by its share of the width: 0.3 of the width with 128 columns
            // gives 38.
            var handleX = transform.InverseTransformPoint (Vector2.zero).x - transform.InverseTransformPoint (sprite.bounds.min).x;
            var index = Mathf.RoundToInt (handleX / sprite.bounds.size.x * sides.Size);

            // Covers index − radius up to index + radius − 1 with a linear falloff: with radius 4,
            // offset 0 loses the full grind and offset 2 loses half. A radius below 1 grinds
            // nothing. Values are clamped at 0.
            for (var i = -grindRadius; i < grindRadius; i++)
            {
                var pos = index + i;

                if (pos < 0 || pos >= sides.Other.Count) continue;

                var ratio = Mathf.InverseLerp (grindRadius, 0, Mathf.Abs (i));
                sides.Other[pos] = Mathf.Max (sides.Other[pos] - (grind * ratio), 0f);
            }
        }
    }

    /// <summary>
    /// The two faces of one edge: Current and Other point at the heads and tails lists, and on Flip
    /// they trade places along with their OK flags.
    /// </summary>
    private class Sides {
        public bool CurrentOK { get; private set; }
        public bool OtherOK { get; private set; }
        public bool OK => OtherOK;
        public int Size;

        public List<float> Current;
        public List<float> Other;

        private List<float> heads;
        private List<float> tails;

        private float validationRatio;

        public Sides (int size, float initValue, float validation = 0.15f)
        {
            validationRatio = validation;
            Size = size;
            heads = Enumerable.Repeat (initValue, Size).ToList ();
            tails = Enumerable.Repeat (initValue, Size).ToList ();
            Current = heads;
            Other = tails;
            CurrentOK = false;
            OtherOK = false;
        }

        public void Flip ()
        {
            var current = Current;
            var currentOK = CurrentOK;

            Current = Other;
            CurrentOK = OtherOK;
            Other = current;
            OtherOK = currentOK;
        }

        public void UpdateCurrentOK ()
        {
            CurrentOK = Current.All (value => value <= validationRatio);
        }

        public void UpdateOtherOK ()
        {
            // With Size 0 this is true, because All holds on an empty list.
            OtherOK = Other.All (value => value <= validationRatio);
        }
    }
}
