// Plain stand-in for the Unity engine's Matrix4x4: transform matrices (System.Numerics underneath, row vectors there).
using System;
using N = System.Numerics;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        internal N.Matrix4x4 n;

        public static Matrix4x4 identity => new Matrix4x4 { n = N.Matrix4x4.Identity };

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4
        {
            n = N.Matrix4x4.CreateScale(s.x, s.y, s.z) * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w))
                * N.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z)
        };

        // A singular matrix gives zero.
        public Matrix4x4 inverse => new Matrix4x4 { n = N.Matrix4x4.Invert(n, out N.Matrix4x4 i) ? i : default };

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { n = b.n * a.n };

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float w = p.x * n.M14 + p.y * n.M24 + p.z * n.M34 + n.M44;
            Vector3 v = MultiplyPoint3x4(p);
            // A w of zero returns the undivided point in this stub, while Unity divides by w
            // regardless and gives infinite or NaN components.
            return w == 1 || w == 0 ? v : v / w;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            N.Vector3 v = N.Vector3.Transform(new N.Vector3(p.x, p.y, p.z), n);
            return new Vector3(v.X, v.Y, v.Z);
        }
    }
}
