// Stand-in for the engine's 2D physics (UnityEngine): polygon colliders, and Rigidbody2D.Cast,
// which moves the body's colliders along a direction against the scene's other colliders and
// reports the exact distance travelled before the polygons touch, nearest hit first.
// The layer pairs that never meet come from ProjectSettings/Physics2DSettings.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        static Physics2D() => LoadSettings();

        /// <summary>The project's collision matrix as its settings file gives it: colliders on a listed pair of layers never meet.</summary>
        internal static void LoadSettings()
        {
            ignored.Clear();
            var path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Physics2DSettings.json");
            foreach (var pair in JsonSerializer.Deserialize<int[][]>(File.ReadAllText(path)))
            {
                ignored.Add((pair[0], pair[1]));
                ignored.Add((pair[1], pair[0]));
            }
        }

        internal static bool Collide(Collider2D a, Collider2D b) => !ignored.Contains((a.gameObject.layer, b.gameObject.layer));
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract Vector2[] LocalPoints { get; }

        internal Vector2[] WorldPoints => LocalPoints.Select(p => (Vector2)transform.TransformPoint(p)).ToArray();

        public Bounds bounds
        {
            get
            {
                var points = WorldPoints;
                var b = new Bounds(points.Length > 0 ? (Vector3)points[0] : Vector3.zero, Vector3.zero);
                foreach (var p in points) b.Encapsulate(p);
                return b;
            }
        }

        /// <summary>A mesh of the collider's points in local space.</summary>
        public Mesh CreateMesh(bool useBodyPosition, bool useBodyRotation) =>
            new Mesh { vertices = LocalPoints.Select(p => (Vector3)p).ToArray() };
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = new Vector2[0];

        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = (Vector2[])value.Clone(); }

        internal override Vector2[] LocalPoints => m_Points;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>Fills results with the nearest hits along the direction and returns their count.</summary>
        public int Cast(Vector2 direction, RaycastHit2D[] results)
        {
            var d = direction / direction.magnitude;
            var own = GetComponentsInChildren<Collider2D>().Where(c => c.enabled).ToArray();
            var hits = new List<RaycastHit2D>();
            foreach (var other in Engine.live.OfType<Collider2D>())
            {
                if (!other.isActiveAndEnabled || own.Contains(other)) continue;
                var distances = own.Where(c => Physics2D.Collide(c, other))
                    .Select(c => Distance(c.WorldPoints, other.WorldPoints, d)).Where(t => t.HasValue).ToArray();
                if (distances.Length > 0) hits.Add(new RaycastHit2D { collider = other, distance = distances.Min().Value });
            }
            var sorted = hits.OrderBy(h => h.distance).Take(results.Length).ToArray();
            sorted.CopyTo(results, 0);
            return sorted.Length;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>How far polygon a moves along d before it touches b: 0 when they overlap already.</summary>
        static float? Distance(Vector2[] a, Vector2[] b, Vector2 d)
        {
            if (a.Any(p => Inside(p, b)) || b.Any(p => Inside(p, a))) return 0f;
            float? best = null;
            void Rays(Vector2[] from, Vector2[] onto, Vector2 dir)
            {
                foreach (var p in from)
                    for (var i = 0; i < onto.Length; i++)
                    {
                        Vector2 q = onto[i], e = onto[(i + 1) % onto.Length] - q;
                        var denominator = Cross(dir, e);
                        if (Mathf.Abs(denominator) < 1e-9f) continue;
                        float t = Cross(q - p, e) / denominator, s = Cross(q - p, dir) / denominator;
                        if (t >= 0 && s >= 0 && s <= 1 && (best == null || t < best)) best = t;
                    }
            }
            Rays(a, b, d);
            Rays(b, a, -d);
            return best;
        }

        static bool Inside(Vector2 p, Vector2[] polygon)
        {
            var inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
                if ((polygon[i].y > p.y) != (polygon[j].y > p.y) &&
                    p.x < (polygon[j].x - polygon[i].x) * (p.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
                    inside = !inside;
            return inside;
        }
    }
}
