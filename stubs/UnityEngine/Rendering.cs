// Plain stand-in for the Unity engine's rendering pieces (Renderer, MeshRenderer, LineRenderer, Material,
// MaterialPropertyBlock, Mesh, Texture, Sprite, Bounds), not the engine: they keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Shader : Object { }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    /// <summary>A material: its shader's properties by name (colours, vectors, floats, texture offsets and scales).</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
        }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : Vector4.zero;
        public void SetColor(string name, Color value) => vectors[name] = value;
        public Color GetColor(string name) { var v = GetVector(name); return vectors.ContainsKey(name) ? new Color(v.x, v.y, v.z, v.w) : Color.white; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public bool HasProperty(string name) => vectors.ContainsKey(name) || floats.ContainsKey(name);
        public void SetTextureOffset(string name, Vector2 value) => vectors[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => GetVector(name + "_ST.offset");
        public void SetTextureScale(string name, Vector2 value) => vectors[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => vectors.TryGetValue(name + "_ST.scale", out var v) ? (Vector2)v : Vector2.one;
    }

    /// <summary>Per-renderer overrides of material properties, copied in and out of a renderer.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public bool isEmpty => vectors.Count == 0 && floats.Count == 0;
        public void Clear() { vectors.Clear(); floats.Clear(); }
        public void SetColor(string name, Color value) => vectors[name] = value;
        public Color GetColor(string name) => vectors.TryGetValue(name, out var v) ? new Color(v.x, v.y, v.z, v.w) : Color.clear;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : Vector4.zero;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Clear();
            foreach (var p in other.vectors) vectors[p.Key] = p.Value;
            foreach (var p in other.floats) floats[p.Key] = p.Value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();
        [NonSerialized] bool ownMaterials;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value ?? new Material[0]; }
        /// <summary>The renderer's own copies of its materials, made on first use as Unity does.</summary>
        public Material material { get => materials.Length > 0 ? materials[0] : null; set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    ownMaterials = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value ?? new Material[0]; ownMaterials = true; }
        }
        public void GetPropertyBlock(MaterialPropertyBlock properties) => GetPropertyBlock(properties, -1);
        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (blocks.TryGetValue(materialIndex, out var b)) properties.CopyFrom(b); else properties.Clear();
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            var b = new MaterialPropertyBlock();
            b.CopyFrom(properties);
            blocks[materialIndex] = b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Length);
            Array.Copy(points, positions, n);
            return n;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertexList = new Vector3[0];
        Vector2[] uvList = new Vector2[0];
        public Vector3[] vertices { get => (Vector3[])vertexList.Clone(); set => vertexList = value ?? new Vector3[0]; }
        public Vector2[] uv { get => (Vector2[])uvList.Clone(); set => uvList = value ?? new Vector2[0]; }
        public int vertexCount => vertexList.Length;
        public Bounds bounds { get; set; }
    }
}
