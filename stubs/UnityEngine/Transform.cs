// Stand-in for Unity's UnityEngine.Transform (engine stand-in, not the real engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Enumerates a copy of the child list, so a foreach that reparents children still visits
        /// each of them; Unity's enumerator reads children live by index and can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : Mul(parentTransform.rotation, localRotation);
            set => localRotation = parentTransform == null ? value : Mul(Inv(parentTransform.rotation), value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale);
        public Vector3 forward => Rot(rotation, new Vector3(0, 0, 1));
        public Vector3 up => Rot(rotation, new Vector3(0, 1, 0));
        public Vector3 right => Rot(rotation, new Vector3(1, 0, 0));
        /// <summary>
        /// Built from world position, rotation and lossyScale, so under a rotated parent with
        /// non-uniform scale it drops the skew that Unity's matrix keeps, since Unity's is the
        /// product of every level's TRS.
        /// </summary>
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public Vector3 TransformPoint(Vector3 position)
        {
            var v = Add(localPosition, Rot(localRotation, Scale(localScale, position)));
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var v = parentTransform == null ? position : parentTransform.InverseTransformPoint(position);
            v = Rot(Inv(localRotation), new Vector3(v.x - localPosition.x, v.y - localPosition.y, v.z - localPosition.z));
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => Rot(rotation, direction);
        public Vector3 InverseTransformDirection(Vector3 direction) => Rot(Inv(rotation), direction);

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = Mul(localRotation, Quaternion.Euler(xAngle, yAngle, zAngle));

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var oldScene = gameObject.Owner;
            Detach();
            if (p != null)
            {
                Attach(p);
            }
            else
            {
                oldScene?.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Loop.Sync(gameObject);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        internal void Attach(Transform p)
        {
            Detach();
            parentTransform = p;
            p.children.Add(this);
        }

        internal void Detach()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform = null;
            }
            else
            {
                gameObject.sceneData?.roots.Remove(gameObject);
                gameObject.sceneData = null;
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        static Vector3 Rot(Quaternion q, Vector3 v)
        {
            var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inv(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    /// <summary>
    /// Adds nothing to Transform here; Unity's RectTransform also has rect, anchorMin, anchorMax,
    /// pivot and sizeDelta.
    /// </summary>
    public sealed class RectTransform : Transform
    {
    }
}
