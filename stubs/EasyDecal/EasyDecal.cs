// Plain stand-in for Easy Decal: decals with a box projector that gathers the colliders it overlaps, and a mesh combiner.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ch.sycoforge.Decal.Projectors;
using UnityEngine;

namespace ch.sycoforge.Decal
{
    public enum SourceMode
    {
        Decal,
        Mesh
    }

    public class DecalTextureAtlas : ScriptableObject
    {
        public Material Material;
    }

    public abstract class DecalBase : MonoBehaviour
    {
        static GameObject root;

        // The object that runtime decal geometry hangs under; made on first use.
        public static GameObject DecalRoot => root != null ? root : (root = new GameObject("Decal Root"));
    }

    public class EasyDecal : DecalBase
    {
        public SourceMode Source = SourceMode.Decal;
        public DecalTextureAtlas Atlas;

        // Each decal gets its own box projector when it wakes (also a copy made by Instantiate).
        [NonSerialized] public DecalProjector Projector;

        public Matrix4x4 LocalToWorldMatrix => transform.localToWorldMatrix;

        void Awake()
        {
            Projector ??= new BoxProjector(this);
        }
    }
}

namespace ch.sycoforge.Decal.Projectors
{
    public delegate void CandidateProcessHandler(List<Collider> colliders);

    public abstract class DecalProjector
    {
        // The projected geometry in the decal's local space.
        public Mesh Mesh { get; set; } = new Mesh();
    }

    // Projects along the decal's box: a unit cube in the decal's local space.
    public class BoxProjector : DecalProjector
    {
        readonly EasyDecal decal;

        public BoxProjector(EasyDecal decal)
        {
            this.decal = decal;
        }

        public event CandidateProcessHandler OnCandidatesProcessed;

        // The colliders that received the last projection.
        public List<Collider> Candidates { get; private set; } = new List<Collider>();

        // Gathers the live, non-trigger colliders of other objects that the box overlaps, lets the handlers edit
        // the list, and keeps what is left; with receivers the mesh is the box's footprint quad.
        public void Project()
        {
            Matrix4x4 m = decal.LocalToWorldMatrix;
            Vector3 lo = Vector3.one * float.PositiveInfinity, hi = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 c = m.MultiplyPoint3x4(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
                lo = Vector3.Min(lo, c);
                hi = Vector3.Max(hi, c);
            }
            var box = new Bounds((lo + hi) * 0.5f, hi - lo);
            var candidates = Physics.LiveColliders().FindAll(c => !c.isTrigger && c.gameObject != decal.gameObject && c.bounds.Intersects(box));
            OnCandidatesProcessed?.Invoke(candidates);
            Candidates = candidates;
            Mesh = new Mesh();
            if (candidates.Count > 0)
            {
                Mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, -0.5f) };
                Mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            }
        }
    }
}

namespace ch.sycoforge.Decal.Projectors.Geometry
{
    public class DynamicMesh
    {
        readonly List<Vector3> vertices = new List<Vector3>();
        readonly List<int> triangles = new List<int>();

        public DynamicMesh(GameObject root)
        {
            Root = root;
        }

        public GameObject Root { get; }

        // Appends the mesh, taken to world space by localToWorld and then into the target's space by worldToLocal.
        public void Add(Mesh mesh, Matrix4x4 localToWorld, Matrix4x4 worldToLocal)
        {
            Matrix4x4 m = worldToLocal * localToWorld;
            int offset = vertices.Count;
            foreach (Vector3 v in mesh.vertices)
            {
                vertices.Add(m.MultiplyPoint3x4(v));
            }
            foreach (int t in mesh.triangles)
            {
                triangles.Add(t + offset);
            }
        }

        // Writes the gathered geometry into target (a new mesh when null); clear empties this DynamicMesh afterwards.
        public Mesh ConvertToMesh(Mesh target, bool clear)
        {
            target ??= new Mesh { name = "Combined Decals" };
            target.vertices = vertices.ToArray();
            target.triangles = triangles.ToArray();
            if (clear)
            {
                vertices.Clear();
                triangles.Clear();
            }
            return target;
        }
    }
}
