// Plain stand-in for the Unity engine's Transform and RectTransform: hierarchy and world/local pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get => lp;
            set => lp = value;
        }

        public Quaternion localRotation
        {
            get => lr;
            set => lr = value;
        }

        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        // World scale, rotation ignored.
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t != null; t = t.parentT)
                if (t == this)
                    return;
            Vector3 wp = position, wsc = lossyScale;
            Quaternion wr = rotation;
            Link(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
            }
            if (p != null && p.go.sceneData != go.sceneData)
                Host.SetScene(go, p.go.sceneData);
            else
                Host.RefreshTree(go);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        // Re-links without touching the local pose, scene or messages.
        internal void Link(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        // "a/b" through the children's names.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            if (d != Vector3.zero)
                rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        // AddComponent<RectTransform>: the object's Transform becomes a RectTransform in place.
        internal static RectTransform SwapToRect(GameObject g)
        {
            if (g.transform is RectTransform r)
                return r;
            Transform old = g.transform;
            var rt = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT, go = g };
            if (old.parentT != null)
                old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform c in old.children)
            {
                c.parentT = rt;
                rt.children.Add(c);
            }
            g.components[0] = rt;
            old.destroyed = true;
            return rt;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMax = Vector2.one;
        // The rectangle this element covers on screen, in pixels from the lower left (host-set).
        public Rect screenRect;
    }
}
