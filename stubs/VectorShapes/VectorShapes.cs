// Stand-in for the VectorShapes add-on: a shape is a list of polygon points that nothing draws.
// With CreatePolyCollider, the shape keeps a PolygonCollider2D on its object in step with its
// points.
using System.Collections.Generic;
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Each point change or CreatePolyCollider set copies all points into the object's
    /// PolygonCollider2D, adding one if absent, but only while CreatePolyCollider is on.
    /// </summary>
    public class ShapeData
    {
        internal readonly List<Vector2> points = new List<Vector2>();
        internal Shape shape;

        public Bounds bounds
        {
            get
            {
                var b = new Bounds(points.Count > 0 ? (Vector3)points[0] : Vector3.zero, Vector3.zero);
                foreach (var p in points) b.Encapsulate(p);
                return b;
            }
        }

        public void ClearPolyPoints()
        {
            points.Clear();
            shape.UpdateCollider();
        }

        public void AddPolyPoint(Vector3 point)
        {
            points.Add(point);
            shape.UpdateCollider();
        }
    }

    public class Shape : MonoBehaviour
    {
        bool createPolyCollider;

        public ShapeData ShapeData { get; }

        public Shape() { ShapeData = new ShapeData { shape = this }; }

        public bool CreatePolyCollider
        {
            get => createPolyCollider;
            set
            {
                createPolyCollider = value;
                UpdateCollider();
            }
        }

        internal void UpdateCollider()
        {
            if (!createPolyCollider) return;
            var collider = GetComponent<PolygonCollider2D>() ?? gameObject.AddComponent<PolygonCollider2D>();
            collider.points = ShapeData.points.ToArray();
        }
    }

    public class ShapeRenderer : MonoBehaviour
    {
        Material fillMaterial;

        public Material FillMaterial => fillMaterial ??= new Material();
    }
}
