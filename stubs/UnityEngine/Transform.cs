// Stand-in for UnityEngine.Transform: a parent/child hierarchy of local position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform p;
        internal List<Transform> ch = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        // Unity gives back the euler angles last set while the rotation is unchanged (an unset hint holds no rotation)
        Vector3 hintW, hintL;
        Quaternion hintWQ, hintLQ;

        public Transform parent { get => p; set => SetParent(value); }
        public int childCount => ch.Count;
        public Transform GetChild(int index) => ch[index];

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        /// <summary>
        /// Multiplies scales axis by axis and ignores the parent's rotation, unlike Unity, whose
        /// lossyScale is taken from the world rotation and scale.
        /// </summary>
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);

        public Vector3 position
        {
            get => p == null ? lp : p.TransformPoint(lp);
            set => lp = p == null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        static bool same(Quaternion a, Quaternion b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;

        public Vector3 eulerAngles
        {
            get => same(hintWQ, rotation) ? hintW : rotation.eulerAngles;
            set
            {
                rotation = Quaternion.Euler(value);
                (hintW, hintWQ) = (value, rotation);
            }
        }

        public Vector3 localEulerAngles
        {
            get => same(hintLQ, lr) ? hintL : lr.eulerAngles;
            set
            {
                lr = Quaternion.Euler(value);
                (hintL, hintLQ) = (value, lr);
            }
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;

        internal void set(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        public Vector3 TransformPoint(Vector3 v)
        {
            v = lp + lr * Vector3.Scale(ls, v);
            return p == null ? v : p.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p != null) v = p.InverseTransformPoint(v);
            v = Quaternion.Inverse(lr) * (v - lp);
            return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
        }

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            p?.ch.Remove(this);
            p = parent;
            p?.ch.Add(this);
            if (worldPositionStays)
            {
                set(pos, rot);
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            EngineHost.wake(gameObject.tree(true));
        }

        /// <summary>
        /// Only a direct child with exactly this name matches, so a path such as "a/b" gives null
        /// here, unlike Unity, which follows such paths.
        /// </summary>
        public Transform Find(string n) => ch.Find(c => c.name == n);
    }
}
