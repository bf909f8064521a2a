// Stand-in for UnityEngine.Transform and RectTransform (Unity 5 engine): parent and children,
// local and world position, rotation and scale (rotation and scale are not composed into the
// world position: nothing is drawn).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and place in the hierarchy.</summary>
    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Position relative to the parent.</summary>
        public Vector3 localPosition { get; set; }

        /// <summary>Rotation relative to the parent.</summary>
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>Scale relative to the parent.</summary>
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>World position.</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>World rotation.</summary>
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>Local rotation as Euler angles.</summary>
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        /// <summary>World rotation as Euler angles.</summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>World scale.</summary>
        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        /// <summary>The parent, or null at the root.</summary>
        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        /// <summary>The top of the hierarchy.</summary>
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }

        /// <summary>Number of children.</summary>
        public int childCount { get { return children.Count; } }

        /// <summary>Moves under a new parent, keeping the world position.</summary>
        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        /// <summary>Moves under a new parent; activation messages follow the new parent.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            var world = position;
            var before = Engine.ActiveStates(gameObject);
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                if (newParent.gameObject.isPrefab != gameObject.isPrefab) Engine.SetPrefab(gameObject, newParent.gameObject.isPrefab);
            }
            if (worldPositionStays) position = world;
            Engine.ActivationChanged(gameObject, before);
        }

        /// <summary>The child at the index.</summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The descendant at the path of names (A/B).</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>Old name of Find.</summary>
        public Transform FindChild(string path) { return Find(path); }

        /// <summary>Place among the parent's children.</summary>
        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

        /// <summary>Moves to the given place among the parent's children.</summary>
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        /// <summary>Moves to the end of the parent's children.</summary>
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Moves to the start of the parent's children.</summary>
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        /// <summary>Whether this is the given transform or below it.</summary>
        public bool IsChildOf(Transform other) { for (var t = this; t != null; t = t.parentTransform) if (t == other) return true; return false; }

        /// <summary>A local point in world space.</summary>
        public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        /// <summary>A world point in local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point) { var s = lossyScale; var p = Quaternion.Inverse(rotation) * (point - position); return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z); }

        /// <summary>Moves by the given offset.</summary>
        public void Translate(Vector3 translation) { position += translation; }

        /// <summary>Rotates by the given Euler angles.</summary>
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        /// <summary>The children, in order.</summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    /// <summary>A transform of the UI, with anchors and a size.</summary>
    public partial class RectTransform : Transform
    {
        /// <summary>Position of the pivot against the anchors.</summary>
        public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }

        /// <summary>Size against the anchors.</summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>Lower anchor.</summary>
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>Upper anchor.</summary>
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>Pivot.</summary>
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>The rectangle in local space.</summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
