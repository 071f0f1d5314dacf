/*
 * Grades a metal outline against a weapon part's smithing shape using Clipper polygon operations
 * on integer points. Configure builds three nested regions from that shape: the target, a larger
 * green limit and a smaller red limit, and caches their areas. SuccessFailureCheck then reports
 * failure when the outline cuts into the red region, or success with a grade when it fits inside
 * the green one, raising the event either way.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ClipperLib;
using ScriptableObjectArchitecture;

public class MetalPieceValidator : AGradable
{
    [Header("Grades")]
    [Range(0f, 1f)]
    public float PerfectScore;

    [Range(0f, 1f)]
    public float GoodScore;

    [Header("Events")]
    [SerializeField]
    private BoolGameEvent successFailureEvent;

    private float threshold = 20f;

    public List<IntPoint> Path { get => targetPath; }
    public List<IntPoint> MinPath { get => minimumPath; }
    public List<IntPoint> MaxPath { get => maximumPath; }

    private WeaponPart weapon;
    private List<IntPoint> targetPath, maximumPath, minimumPath;

    private float redArea, whiteArea, greenArea;

    public void Configure(object argument) {
        weapon = ((WeaponPartResult)argument).Template;
        targetPath = weapon.SmithingShape
            .Select(v => Geometry.Vector3ToIntPoint(v))
            .ToList();
        // The outward offset by GreenOffset bounds success, and the inward offset by RedOffset
        // bounds failure; greenArea is only the band between the target and the outer path.
        maximumPath = GetOffsetPath(targetPath, weapon.GreenOffset);
        minimumPath = GetOffsetPath(targetPath, -weapon.RedOffset);
        redArea = GetPathArea(minimumPath);
        whiteArea = GetPathArea(targetPath);
        greenArea = GetPathArea(maximumPath) - whiteArea;
    }

    static float GetPathArea(List<IntPoint> path) {
        return Mathf.Abs((float)Clipper.Area(path)) / Geometry.IntPointPrecision;
    }

    static float GetPathsArea(List<List<IntPoint>> paths) {
        return Clipper
            .CleanPolygons(paths, 1.415)
            .Sum(GetPathArea);
    }

    static List<List<IntPoint>> GetExecutedClipper(List<IntPoint> subject, List<IntPoint> clip, ClipType clipType) {
        var solution = new List<List<IntPoint>>();
        var clipper = new Clipper();

        clipper.AddPath(subject, PolyType.ptSubject, true);
        clipper.AddPath(clip, PolyType.ptClip, true);
        clipper.Execute(clipType, solution);

        return solution;
    }

    static List<List<IntPoint>> GetDifferendces(List<IntPoint> subject, List<IntPoint> clip) {
        return GetExecutedClipper(subject, clip, ClipType.ctDifference);
    }

    static List<List<IntPoint>> GetIntersections(List<IntPoint> subject, List<IntPoint> clip) {
        return GetExecutedClipper(subject, clip, ClipType.ctIntersection);
    }

    /// <summary>
    /// Round joins keep offset corners curved; if the offset yields no polygon, e.g. an inward
    /// offset wider than the shape, the input path is returned unchanged.
    /// </summary>
    static List<IntPoint> GetOffsetPath(List<IntPoint> inPath, float offset) {
        var co = new ClipperOffset();
        co.AddPath(inPath, JoinType.jtRound, EndType.etClosedPolygon);
        var solution = new List<List<IntPoint>>();
        co.Execute(ref solution, offset * Geometry.IntPointPrecision);
        if (solution.Count > 0) {
            return solution[0];
        }
        return inPath;
    }

    Weapon.Grade GetGrade(List<IntPoint> current) {
        float whitePerfect = GetPathsArea(GetIntersections(current, targetPath));
        float greenPerfect = GetPathsArea(GetIntersections(current, maximumPath)) - whitePerfect;
        // The score is the fraction of the target covered minus the fraction of the green band
        // covered, each clamped to 0..1; e.g. 90 of 100 and 10 of 50 give 0.7, which is Good when
        // PerfectScore is 0.8 and GoodScore 0.5.
        float normalizedOverlap = Mathf.InverseLerp(0f, whiteArea, whitePerfect) - Mathf.InverseLerp(0f, greenArea, greenPerfect);
        if (normalizedOverlap > PerfectScore) {
            return Weapon.Grade.Perfect;
        } else if (normalizedOverlap > GoodScore) {
            return Weapon.Grade.Good;
        } else {
            return Weapon.Grade.Ok;
        }
    }

    bool IsFailure(List<IntPoint> current) {
        var area = GetPathsArea(GetIntersections(current, minimumPath));
        // Failure means the outline covers the red region short by more than threshold, i.e. the
        // metal was cut past the minimum.
        return area < redArea - threshold;
    }

    bool IsSuccess(List<IntPoint> current) {
        var differences = GetDifferendces(current, maximumPath);
        var area = GetPathsArea(differences);
        // Success needs no part of the outline outside the green limit, or less than threshold of
        // area there.
        return !(differences.Count > 0) || area < threshold;
    }

    public bool? SuccessFailureCheck(List<IntPoint> currentPath) {
        // Failure is tested first; when neither test holds no state changes and no event is
        // raised, and null is returned in every case.
        if (IsFailure(currentPath)) {
            IsFailed = true;
            Grade = Weapon.Grade.None;
            successFailureEvent.Raise(false);
        } else if (IsSuccess(currentPath)) {
            IsFailed = false;
            Grade = GetGrade(currentPath);
            successFailureEvent.Raise(true);
        }
        return null;
    }
}
