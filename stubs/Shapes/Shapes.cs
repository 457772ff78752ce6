// Plain stand-in for the Shapes renderer: immediate-mode drawers are called once a frame and what they draw is recorded, not rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Shapes
{
    public enum TextAlign
    {
        Left
    }

    public class ImmediateModeShapeDrawer : MonoBehaviour
    {
        public virtual void DrawShapes(Camera cam)
        {
        }

        // After LateUpdate: every enabled drawer on an active object draws for the main camera (if any).
        [ModuleInitializer]
        internal static void Hook()
        {
            Host.AfterLateUpdate += DrawAll;
            Host.Resetting += Draw.Drawn.Clear;
        }

        static void DrawAll()
        {
            Draw.Drawn.Clear();
            // Only the main camera gets DrawShapes, once a frame, while Shapes itself calls it for
            // each camera as that camera renders.
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }
            foreach (var d in Object.FindObjectsOfType<ImmediateModeShapeDrawer>())
            {
                if (d == null || !d.isActiveAndEnabled)
                {
                    continue;
                }
                Draw.target = Draw.Drawn[d] = new List<DrawnShape>();
                try
                {
                    d.DrawShapes(cam);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    Draw.target = null;
                    Draw.Matrix = Matrix4x4.identity;
                }
            }
        }
    }

    // One recorded shape; Points are in world space (Draw.Matrix applied).
    public class DrawnShape
    {
        public string Kind;
        public Vector3[] Points;
        public string Text;
        public float Size;
        public Color Color;

        public override string ToString() => Kind switch
        {
            "Polyline" => $"Polyline {Points.Length} points {Points.FirstOrDefault()}..{Points.LastOrDefault()} thickness {Size} {Color}",
            "Disc" => $"Disc at {Points[0]} radius {Size} {Color}",
            _ => $"Text \"{Text}\" at {Points[0]} size {Size} {Color}"
        };
    }

    public static class Draw
    {
        // The last frame's shapes per drawer.
        public static readonly Dictionary<ImmediateModeShapeDrawer, List<DrawnShape>> Drawn = new Dictionary<ImmediateModeShapeDrawer, List<DrawnShape>>();
        internal static List<DrawnShape> target;

        public static Matrix4x4 Matrix { get; set; } = Matrix4x4.identity;

        // A drawing scope: the matrix starts as identity and is restored afterwards.
        public static IDisposable Command(Camera cam) => new Scope();

        sealed class Scope : IDisposable
        {
            readonly Matrix4x4 saved = Matrix;

            public Scope()
            {
                Matrix = Matrix4x4.identity;
            }

            public void Dispose() => Matrix = saved;
        }

        static void Record(string kind, IEnumerable<Vector3> points, string text, float size, Color color)
        {
            Matrix4x4 m = Matrix;
            target?.Add(new DrawnShape { Kind = kind, Points = points.Select(p => m.MultiplyPoint3x4(p)).ToArray(), Text = text, Size = size, Color = color });
        }

        /// <summary>
        /// The closed, normal and align arguments are ignored here and not recorded, unlike in
        /// Shapes, which uses them to close paths and orient what it draws.
        /// </summary>
        public static void Polyline(PolylinePath path, bool closed, float thickness, Color color) =>
            Record("Polyline", path.Points, null, thickness, color);

        public static void Disc(Vector3 pos, Vector3 normal, float radius, Color color) =>
            Record("Disc", new[] { pos }, null, radius, color);

        public static void Text(Vector3 pos, Vector3 normal, string content, float fontSize, Color color) =>
            Record("Text", new[] { pos }, content, fontSize, color);

        public static void Text(Vector3 pos, Vector3 normal, string content, TextAlign align, float fontSize, Color color) =>
            Record("Text", new[] { pos }, content, fontSize, color);
    }

    public struct PolylinePoint
    {
        public Vector3 point;
    }

    public class PolylinePath : IDisposable
    {
        readonly List<PolylinePoint> points = new List<PolylinePoint>();

        public int Count => points.Count;
        public PolylinePoint LastPoint => points[points.Count - 1];
        internal IEnumerable<Vector3> Points => points.Select(p => p.point);

        public void AddPoint(Vector3 pt) => points.Add(new PolylinePoint { point = pt });

        public void Dispose() => points.Clear();
    }

    // A disc shape in the scene; only its arc end is driven by the game.
    public class Disc : MonoBehaviour
    {
        public float AngRadiansEnd { get; set; }
    }
}
