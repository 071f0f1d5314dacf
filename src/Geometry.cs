/*
 * Converts Unity vectors to and from Clipper integer points by scaling with one shared precision
 * factor, and picks the path with the largest absolute area.
 */
using ClipperLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Geometry
{
    /// <summary>
    /// At the default of 1e3, an x of 1.5 becomes 1500, and IntPointToVector3 divides it back to
    /// 1.5.
    /// </summary>
    public static float IntPointPrecision { get; set; } = 1e3f;

    public static List<Vector3> IntPointToVector3(List<IntPoint> points, float z = 0)
    {
        return points.Select(p => new Vector3(p.X / IntPointPrecision, p.Y / IntPointPrecision, z)).ToList();
    }

    public static List<IntPoint> LargestPolygon(List<List<IntPoint>> paths)
    {
        if (paths.Count > 0)
        {
            int indexOfLargest = 0;
            // The absolute value is used because Clipper's area sign follows the path's winding.
            // Ties keep the earlier path.
            double area = System.Math.Abs(Clipper.Area(paths[0]));

            for (int i = 1, l = paths.Count; i < l; i++)
            {
                double pathArea = Clipper.Area(paths[i]);

                if (System.Math.Abs(pathArea) > area)
                {
                    indexOfLargest = i;
                    area = System.Math.Abs(pathArea);
                }
            }

            return paths[indexOfLargest];
        }

        // An empty list yields null.
        return null;
    }

    public static IntPoint Vector3ToIntPoint(Vector3 vector)
    {
        return new IntPoint(vector.x * IntPointPrecision, vector.y * IntPointPrecision);
    }

    public static List<IntPoint> Vector3ToIntPoint(Vector3[] vectors)
    {
        return System.Array.ConvertAll(vectors, Vector3ToIntPoint).ToList();
    }
}
