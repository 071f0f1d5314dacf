/*
 * Simplifies a closed polygon by repeatedly removing the vertex whose triangle with its two
 * neighbors has the smallest area. Removal continues until every area reaches the threshold or
 * only three vertices remain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class VisvalingamSimplifier
{
    private static float Area(List<Vector3> vertices, int index)
    {
        Vector3 a = vertices[Idx(index - 1, vertices.Count)];
        Vector3 b = vertices[Idx(index, vertices.Count)];
        Vector3 c = vertices[Idx(index + 1, vertices.Count)];
        // This is the triangle area from x and y only; z is ignored.
        return Mathf.Abs((a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y)) / 2.0f);
    }

    public static Vector3[] Simplify(Vector3[] vertices, float threshold = 0.003f)
    {
        // Polygons with fewer than four vertices are returned unchanged, as the same array.
        if (vertices.Length < 4)
        {
            return vertices;
        }

        List<Vector3> newVertices = new List<Vector3>(vertices);
        List<float> areas = new List<float>();
        for (int i = 0; i < newVertices.Count; i++)
        {
            areas.Add(Area(newVertices, i));
        }

        // The count check stops removal at three vertices.
        while (newVertices.Count >= 4 && areas.Min() < threshold)
        {
            int indexOfMin = areas.IndexOf(areas.Min());
            newVertices.RemoveAt(indexOfMin);
            areas.RemoveAt(indexOfMin);
            // After removal, this index holds the old next vertex and index - 1 the previous one.
            // Those are the only two triangles whose areas changed.
            areas[Idx(indexOfMin, areas.Count)] = Area(newVertices, indexOfMin);
            areas[Idx(indexOfMin - 1, areas.Count)] = Area(newVertices, indexOfMin - 1);
        }

        return newVertices.ToArray();
    }

    /// <summary>
    /// Wraps an index into 0..length-1. With a length of 5, -1 gives 4 and 5 gives 0.
    /// </summary>
    private static int Idx(int i, int length)
    {
        while (i < 0)
        {
            i += length;
        }

        while (!(i < length))
        {
            i -= length;
        }

        return i;
    }
}
