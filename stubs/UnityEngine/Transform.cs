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

        /// <summary>World scale.</summary>
        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        /// <summary>The parent, or null at the root.</summary>
        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        /// <summary>Number of children.</summary>
        public int childCount { get { return children.Count; } }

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

        /// <summary>Moves to the given place among the parent's children.</summary>
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        /// <summary>Moves to the start of the parent's children.</summary>
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        /// <summary>A local point in world space.</summary>
        public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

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
    }
}
