// Stand-in for the engine's Transform and RectTransform (UnityEngine): the hierarchy, local and
// world position, rotation and scale, and sibling order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        internal Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parent == null ? point : parent.InverseTransformPoint(point);
            var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, localScale.z != 0 ? v.z / localScale.z : 0);
        }

        /// <summary>A direct child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            var oldScene = root.gameObject.sceneHandle;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (newParent == null) gameObject.sceneHandle = oldScene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            }
            if (!wasActive && gameObject.activeInHierarchy) Engine.Wake(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy) Engine.Sleep(gameObject);
        }

        /// <summary>
        /// A root transform always gives 0 in this stub; Unity gives its index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is in this stub, while Unity reorders it among the
            // scene's root objects.
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(Math.Max(index, 0), parent.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Swaps this transform for one of another type, keeping its place and values.</summary>
        internal Transform ReplaceWith(Type type)
        {
            if (GetType() == type) return this;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = go;
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            t.parentTransform = parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
            t.children.AddRange(children);
            foreach (var child in children) child.parentTransform = t;
            go.components[go.components.IndexOf(this)] = t;
            destroyed = true;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This stub stores the three vectors independently; in Unity sizeDelta equals offsetMax
        /// minus offsetMin, so setting one changes the others.
        /// </summary>
        [SerializeField] Vector2 m_SizeDelta, m_OffsetMin, m_OffsetMax;

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 offsetMin { get => m_OffsetMin; set => m_OffsetMin = value; }
        public Vector2 offsetMax { get => m_OffsetMax; set => m_OffsetMax = value; }
    }
}
