/*
 * Models a heated metal bar that hammer hits reshape. Configure builds a rectangular outline
 * around the weapon part's smithing shape. Each OnHammerHit cuts the hammer's footprint out of
 * that outline with Clipper, then asks MetalPieceValidator to grade the result. Temperature rises
 * with Heat and falls each frame while IsCooling is set; it scales the hammer force and drives the
 * fill gradient.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ClipperLib;
using VectorShapes;
using ScriptableObjectArchitecture;
using Random = UnityEngine.Random;
using DG.Tweening;

[RequireComponent(typeof(Shape), typeof(ShapeRenderer), typeof(MetalPieceValidator))]
public class MetalPiece : MonoBehaviour
{
    [Header("Metal Configuration")]
    public Metal Metal;

    public bool IsCooling { get; set; } = true;

    public FloatReference CurrentTemperature;

    public WeaponPart debugWeapon;
    WeaponPart weapon;

    Vector3[] vertices;

    /// <summary>
    /// Reading maps the local vertices to world space with z forced to 0, and assigning maps world
    /// points back, so vertices itself always stays local.
    /// </summary>
    Vector3[] worldVertices {
        get {
            return vertices
                .Select(v => transform.TransformPoint(v.x, v.y, 0f))
                .ToArray();
        }
        set {
            vertices = value
                .Select(transform.InverseTransformPoint)
                .ToArray();
        }
    }

    ShapeRenderer shapeRenderer;
    Shape shape;
    MetalPieceValidator validator;
    Vector3 basePosition;

    void Awake() {
        basePosition = transform.position;
        validator = GetComponent<MetalPieceValidator>();

        var impact = new GameObject { name = "Impact" };
        impact.AddComponent<PolygonCollider2D>();
        impact.layer = 1;
        impact.transform.SetParent(transform);
        impact.transform.localPosition = Vector3.zero;
        impact.GetComponent<PolygonCollider2D>().points = new Vector2[1];

        shapeRenderer = GetComponent<ShapeRenderer>();
        shape = GetComponent<Shape>();
        shape.CreatePolyCollider = true;

        CurrentTemperature.Value = Metal.MaxTemperature;
        
        if (debugWeapon) {
            weapon = debugWeapon;
            var argument = new WeaponPartResult {
                Template = weapon,
            };
            Configure(argument);
            validator.Configure(argument);
        }
    }

    public void Configure(object argument) {
        weapon = ((WeaponPartResult)argument).Template;
        var points = weapon.SmithingShape;
        // The outline is the smithing shape's bounding box, widened by VerticalMargins above and
        // below and by HorizontalMargins on the right only; e.g. x 0..2, y -0.1..0.1 with margins
        // 0.5 and 0.2 gives (0,-0.3) to (2.5,0.3).
        Vector2 min = new Vector2(points.Min((p) => p.x), points.Min((p) => p.y)),
            max = new Vector2(points.Max((p) => p.x), points.Max((p) => p.y));
        min -= new Vector2(0, weapon.VerticalMargins);
        max += new Vector2(weapon.HorizontalMargins, weapon.VerticalMargins);
        vertices = new Vector3[] {
            min,
            new Vector3(max.x, min.y),
            max,
            new Vector3(min.x, max.y)
        };
        UpdateShape();
    }

    public void SetEnabled(bool value) {
        enabled = value;
    }

    public void Heat() {
        // Each call adds a third of TemperatureAmplitude, capped at MaxTemperature; e.g. max 1000,
        // amplitude 300, current 950 yields 1000.
        CurrentTemperature.Value = Mathf.Min(Metal.MaxTemperature, CurrentTemperature.Value + (Metal.TemperatureAmplitude / 3f));
        shapeRenderer.FillMaterial.SetVector("_Translation", -shape.ShapeData.bounds.min);
        shapeRenderer.FillMaterial.SetVector("_Size", shape.ShapeData.bounds.size / 2f);
        shapeRenderer.FillMaterial.SetFloat("_GradientStop", Mathf.InverseLerp(Metal.MinTemperature, Metal.MaxTemperature, CurrentTemperature.Value));
    }

    public void ResetPosition() {
        transform.position = basePosition;
        transform.eulerAngles = Vector3.zero;
    }

    void Update() {
        // Holding W or E overwrites the hammered outline with the validator's target or minimum
        // path, read as local coordinates.
        if (Input.GetKey("w")) { // show path
            UpdateVertices(Geometry.IntPointToVector3(validator.Path).ToArray(), true, false);
        } else if (Input.GetKey("e")) { // normal path
            UpdateVertices(Geometry.IntPointToVector3(validator.MinPath).ToArray(), true, false);
        }

        if (IsCooling) {
            // Temperature drops by CoolingFactor per second, floored at MinTemperature; the
            // gradient stop runs from 0 at minimum to 1 at maximum.
            CurrentTemperature.Value = Mathf.Max(CurrentTemperature.Value - Metal.CoolingFactor * Time.deltaTime, Metal.MinTemperature);
            shapeRenderer.FillMaterial.SetFloat("_GradientStop", Mathf.InverseLerp(Metal.MinTemperature, Metal.MaxTemperature, CurrentTemperature.Value));
        }
    }

    void UpdateShape() {
        shape.ShapeData.ClearPolyPoints();
        foreach (var v in vertices) {
            shape.ShapeData.AddPolyPoint(v);
        }
    }

    void UpdateVertices(Vector3[] newVertices, bool simplify = true, bool isWorld = true) {
        if (simplify) {
            newVertices = VisvalingamSimplifier.Simplify(newVertices, 0.003f);
        }
        if (isWorld) {
            // The leftmost x is pinned: points at the new minimum x move back to the old one, e.g.
            // old -1 and new -1.02 snaps them to -1.
            var min_x = worldVertices.Min((v) => v.x);
            var new_min_x = newVertices.Min((v) => v.x);
            if (min_x != new_min_x) newVertices = newVertices.Select((v) => { if (v.x == new_min_x) v.x = min_x; return v; }).ToArray();
            worldVertices = newVertices;
        } else {
            vertices = newVertices;
        }
        UpdateShape();
    }

    void OnHammerHit(Hammer hammer) {
        var forceOffset = new Vector2(0, 0.01f);

        // The hammer is pushed down by 0.07 × Strength × temperature-dependent resistance;
        // strength 1 and resistance 0.5 give 0.035.
        var force = new Vector2(0, (-forceOffset.y - 0.06f) * hammer.Strength * Metal.Resistance(CurrentTemperature.Value));

#region Clipping
        var clipType = ClipType.ctIntersection;
        var clip = new Clipper();

        var subjectPath = Geometry.Vector3ToIntPoint(worldVertices);

        var clipPath = hammer.Vertices.Select(v => Geometry.Vector3ToIntPoint(hammer.transform.TransformPoint(v) + (Vector3)force)).ToList();

        clipPath = Clipper.CleanPolygon(clipPath, 1.415);

        // From the pushed-down start, the hammer outline steps up by forceOffset each pass until
        // the overlap area is at most 90000 in Clipper units; prevArea starting at float.MaxValue
        // forces at least one pass.
        double prevArea = float.MaxValue;
        while (prevArea > 90000) {
            clip.Clear();
            clipPath = clipPath
                .Select(point => {
                    var p = Geometry.Vector3ToIntPoint(forceOffset);
                    return new IntPoint(point.X + p.X, point.Y + p.Y);
                }).ToList();

            //setting the information up so the Clipper can work
            clip.AddPath(subjectPath, PolyType.ptSubject, true);
            clip.AddPath(clipPath, PolyType.ptClip, true);
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            clip.Execute(clipType, solution);
            prevArea = solution.Aggregate(0d, (acc, path) => acc += Math.Abs(Clipper.Area(path)));
        }
        //this updates a collider in the chosen spot with the assigned shape
        transform.Find("Impact").GetComponent<PolygonCollider2D>().points = Geometry.IntPointToVector3(clipPath).Select(v => (Vector2)transform.InverseTransformPoint(v)).ToArray();

        //if the hammer is hitting the blade correctly, we perform a crease
        var creaseSolution = new List<List<IntPoint>>();
        // This reuses the paths left in clip by the last pass, so the hammer is subtracted at its
        // final position and the largest remaining polygon becomes the outline.
        if (clip.Execute(ClipType.ctDifference, creaseSolution) && creaseSolution.Count > 0) {
            var simplifiedSolution = Clipper.CleanPolygon(Geometry.LargestPolygon(creaseSolution), 1.415);

            var iVertices = Geometry.IntPointToVector3(simplifiedSolution, transform.position.z);
            // PointInPolygon returns -1 for points on the edge, so left and right are the first
            // and last vertices on the hammer outline; if none exist both are -1 and smoothing is
            // skipped.
            int left = simplifiedSolution.FindIndex(p => Clipper.PointInPolygon(p, clipPath) < 0);
            int right = simplifiedSolution.FindLastIndex(p => Clipper.PointInPolygon(p, clipPath) < 0);
            // Each end of a dent wider than three vertices becomes the midpoint of its neighbours,
            // with a further midpoint inserted outward, only if neither new point lies below the
            // next inward vertex.
            if (right - left > 3)
            {
                // With left at 0, index -1 throws before anything changes, so the catch keeps the
                // crease as clipped.
                try
                {
                    var leftOverride = (iVertices[(left - 1) % iVertices.Count] +
                                        iVertices[(left + 1) % iVertices.Count]) / 2f;
                    var rightOverride = (iVertices[(right - 1) % iVertices.Count] +
                                         iVertices[(right + 1) % iVertices.Count]) / 2f;

                    var leftInsert = (iVertices[(left - 1) % iVertices.Count] + iVertices[left]) / 2f;
                    var rightInsert = (iVertices[right] + iVertices[(right + 1) % iVertices.Count]) / 2f;

                    if (leftOverride.y >= iVertices[(left + 1) % iVertices.Count].y &&
                        leftInsert.y >= iVertices[(left + 1) % iVertices.Count].y)
                    {
                        iVertices[left] = leftOverride;
                        iVertices.Insert(left, leftInsert);
                        // Inserting before left shifts later indices, so right is advanced to keep
                        // the same vertex.
                        right++;
                    }

                    if (rightOverride.y >= iVertices[(right - 1) % iVertices.Count].y &&
                        rightInsert.y >= iVertices[(right - 1) % iVertices.Count].y)
                    {
                        iVertices[right] = rightOverride;
                        iVertices.Insert(right + 1, rightInsert);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }

            UpdateVertices(iVertices.ToArray());
        }
#endregion
        validator.SuccessFailureCheck(Geometry.Vector3ToIntPoint(vertices));
    }
}
