// Stand-in for the Unity engine (UnityEngine): the engine stand-in's rendering types — Renderer, Material,
// MeshRenderer, MeshFilter, Mesh, SpriteRenderer, TrailRenderer, ParticleSystem, Light, Gizmos, GUI and
// CharacterInfo. Unity's documented behaviour, only what the game calls. Nothing is drawn: each keeps the
// values the game sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The texture offsets and scales set on it, by property name ("_MainTex" is the main texture).</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        internal Material() { }

        /// <summary>A copy of source, as Unity's Material(Material) makes.</summary>
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) { return; }
            name = source.name;
            foreach (var pair in source.offsets) { offsets[pair.Key] = pair.Value; }
            foreach (var pair in source.scales) { scales[pair.Key] = pair.Value; }
        }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
        public Vector2 GetTextureScale(string name) { return scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one; }

        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
    }

    /// <summary>
    /// As in Unity, `material` gives this renderer its own copy of the shared material the first time it is
    /// read, and `sharedMaterial` is that copy from then on. A renderer with no material gets a blank one.
    /// </summary>
    public class Renderer : Component
    {
        private Material shared;
        [NonSerialized] private Material instance;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return instance ?? shared; }
            set { shared = value; instance = null; }
        }

        public Material material
        {
            get
            {
                if (ReferenceEquals(instance, null))
                {
                    instance = ReferenceEquals(shared, null) ? new Material() : new Material(shared) { name = shared.name + " (Instance)" };
                }
                return instance;
            }
            set { shared = value; instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>Keeps the vertices it is given, which RecalculateBounds and SetTriangles' check read.</summary>
    public sealed class Mesh : Object
    {
        private readonly List<Vector3> vertexList = new List<Vector3>();

        public Mesh() { }

        public Bounds bounds { get; set; }

        public void SetVertices(List<Vector3> inVertices) { vertexList.Clear(); vertexList.AddRange(inVertices); }

        public void SetNormals(List<Vector3> inNormals) { }

        public void SetTriangles(List<int> inTriangles, int submesh) { SetTriangles(inTriangles.ToArray(), submesh); }

        public void SetTriangles(int[] inTriangles, int submesh)
        {
            if (submesh != 0) { throw new ArgumentOutOfRangeException(nameof(submesh), "Failed setting triangles. Submesh index is out of bounds."); }
            foreach (int index in inTriangles)
            {
                if (index < 0 || index >= vertexList.Count)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + inTriangles.Length + ", VertexCount: " + vertexList.Count);
                    return;
                }
            }
        }

        public void RecalculateBounds()
        {
            if (vertexList.Count == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertexList[0], max = vertexList[0];
            foreach (Vector3 v in vertexList)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Empties the mesh, as Unity's Clear().</summary>
        public void Clear() { vertexList.Clear(); }
    }

    /// <summary>No particles are simulated: Play shows nothing.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Light : Behaviour { }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and no click reaches it, so a button is never pressed.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }

    /// <summary>A glyph's measures, as Font.GetCharacterInfo gives them.</summary>
    public struct CharacterInfo
    {
        public int index;
        public int size;
        public int advance { get; set; }
    }
}
