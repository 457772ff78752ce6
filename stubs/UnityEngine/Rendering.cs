// Plain stand-in for the Unity engine's rendering: renderers, materials, textures (PNG/JPEG decoded), meshes, curves, gizmos, GUI labels - nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using StbImageSharp;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        R8G8B8_SRGB,
        R8G8B8A8_SRGB
    }

    [Flags]
    public enum TextureCreationFlags
    {
        None = 0,
        MipChain = 1
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        [NonSerialized] List<Material> mine; // copies this renderer made (a clone makes its own)

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set => mats = new[] { value };
        }

        // Reading gives this renderer's own copy (made on the first read), as in Unity.
        public Material material
        {
            get => mats.Length > 0 ? Own(0) : null;
            set => mats = new[] { value };
        }

        public Material[] materials
        {
            get
            {
                var r = new Material[mats.Length];
                for (int i = 0; i < r.Length; i++)
                {
                    r[i] = Own(i);
                }
                return r;
            }
        }

        Material Own(int i)
        {
            mine ??= new List<Material>();
            if (mats[i] != null && !mine.Contains(mats[i]))
            {
                mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                mine.Add(mats[i]);
            }
            return mats[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
    }

    public class Shader : Object
    {
        // Properties of the shaders that the stand-in knows.
        static readonly Dictionary<string, string[]> known = new Dictionary<string, string[]>
        {
            ["Standard"] = new[] { "_Color", "_MainTex" },
            ["Unlit/Texture"] = new[] { "_MainTex" },
            ["Unlit/Color"] = new[] { "_Color" },
            ["Sprites/Default"] = new[] { "_Color", "_MainTex" },
        };

        internal string[] properties;

        // Null for a shader the stand-in does not know, as Unity does for a missing one.
        public static Shader Find(string name) =>
            known.TryGetValue(name, out var p) ? new Shader { name = name, properties = p } : null;
    }

    public class Material : Object
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            if (HasProperty("_Color"))
            {
                values["_Color"] = Color.white;
            }
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public bool HasProperty(string name) => shader != null && Array.IndexOf(shader.properties, name) >= 0;

        // Values are kept only for the shader's own properties.
        public void SetTexture(string name, Texture value)
        {
            if (HasProperty(name))
            {
                values[name] = value;
            }
        }

        public Texture GetTexture(string name) => values.TryGetValue(name, out var v) ? v as Texture : null;

        // As in Unity, a colour the shader lacks is not kept and logs an error.
        public void SetColor(string name, Color value)
        {
            if (HasProperty(name))
            {
                values[name] = value;
            }
            else
            {
                Debug.LogError($"Material '{this.name}' with Shader '{shader?.name}' doesn't have a color property '{name}'");
            }
        }

        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : default;
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public GraphicsFormat graphicsFormat { get; internal set; }
        public int mipmapCount { get; internal set; }
    }

    public class Texture2D : Texture
    {
        bool mipChain;
        internal byte[] pixels; // null until decoded or copied into

        public Texture2D(int width, int height) : this(width, height, GraphicsFormat.R8G8B8A8_SRGB, -1, TextureCreationFlags.MipChain)
        {
        }

        // mipCount -1 = the full chain.
        public Texture2D(int width, int height, GraphicsFormat format, int mipCount, TextureCreationFlags flags)
        {
            this.width = width;
            this.height = height;
            graphicsFormat = format;
            mipChain = mipCount != 1;
            mipmapCount = mipCount > 0 ? mipCount : Mips();
        }

        int Mips() => mipChain ? 1 + (int)Math.Floor(Math.Log2(Math.Max(1, Math.Max(width, height)))) : 1;

        // PNG or JPEG bytes: takes the image's size and pixels; false (texture unchanged) for anything else.
        internal bool Decode(byte[] data)
        {
            if (data == null || data.Length < 4)
            {
                return false;
            }
            bool png = data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            bool jpeg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpeg)
            {
                return false;
            }
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, png ? ColorComponents.RedGreenBlueAlpha : ColorComponents.RedGreenBlue);
            }
            catch (Exception)
            {
                return false;
            }
            width = img.Width;
            height = img.Height;
            pixels = img.Data;
            graphicsFormat = png ? GraphicsFormat.R8G8B8A8_SRGB : GraphicsFormat.R8G8B8_SRGB;
            mipmapCount = Mips();
            return true;
        }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src.width != dst.width || src.height != dst.height || src.graphicsFormat != dst.graphicsFormat)
            {
                Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes or formats");
                return;
            }
            // Only a pair of Texture2D objects has its pixel array copied, and any other pair of
            // textures is left unchanged. Unity copies between any textures with matching size and
            // format, render textures included.
            if (src is Texture2D s && dst is Texture2D d)
            {
                d.pixels = (byte[])s.pixels?.Clone();
            }
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set => verts = (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])tris.Clone();
            // No index is checked against the vertex count or for a length that is a multiple of
            // three. Unity refuses such a triangle list and logs an error.
            set => tris = (int[])value.Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Linear between its keys, flat before the first and after the last.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                m_Keys = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k == null || k.Length == 0)
            {
                return 0;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    return span <= 0 ? k[i].value : Mathf.LerpUnclamped(k[i - 1].value, k[i].value, (time - k[i - 1].time) / span);
                }
            }
            return k[k.Length - 1].value;
        }
    }

    // Editor drawing: no effect.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        // The labels of the last frame's OnGUI, for the host to show.
        public static readonly List<(Rect rect, string text)> labels = new List<(Rect, string)>();

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.FrameStarted += labels.Clear;
            Host.Resetting += labels.Clear;
        }

        /// <summary>
        /// The style is ignored, so the call only records the rectangle and text. Unity draws the
        /// label using the style's font size, alignment and text colour.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add((position, text));
        }
    }
}
