// Stand-in for the Unity engine (UnityEngine.Transform): written from this game's callers. Rotation
// is kept but not applied to positions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                var scale = _parent.lossyScale;
                var offset = value - _parent.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            var wasLive = gameObject.Live;
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
            // Only the world position is kept; Unity also adjusts local scale and rotation so that
            // world scale and rotation stay the same.
            position = world;
            Engine.LiveChanged(gameObject, wasLive);
        }

        /// <summary>
        /// Hands this transform's place in the hierarchy to its replacement (a RectTransform added
        /// to the object).
        /// </summary>
        internal void MoveTo(Transform replacement)
        {
            replacement.localPosition = localPosition;
            replacement.localRotation = localRotation;
            replacement.localScale = localScale;
            replacement._parent = _parent;
            if (_parent != null)
            {
                _parent.children[_parent.children.IndexOf(this)] = replacement;
            }
            replacement.children = children;
            foreach (var child in children)
            {
                child._parent = replacement;
            }
            children = new List<Transform>();
            _parent = null;
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Transform) base.CloneFor(owner);
            copy._parent = null;
            copy.children = new List<Transform>();
            return copy;
        }

        internal void AttachClone(Transform clonedParent)
        {
            _parent = clonedParent;
            clonedParent.children.Add(this);
        }

        private static float Divide(float value, float by)
        {
            return by == 0 ? 0 : value / by;
        }
    }
}
