// Plain stand-in for the Unity engine's rendering pieces (Renderer, MeshRenderer, LineRenderer, Material,
// MaterialPropertyBlock, Mesh, Shader, Bounds), not the engine: they keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object { }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    /// <summary>A material: its shader's properties by name (vectors, texture offsets and scales).</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => vectors[name + "_ST.offset"] = value;
        public void SetTextureScale(string name, Vector2 value) => vectors[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => vectors.TryGetValue(name + "_ST.scale", out var v) ? (Vector2)v : Vector2.one;
    }

    /// <summary>Per-renderer overrides of material properties, copied in and out of a renderer.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public void Clear() => vectors.Clear();
        public void SetColor(string name, Color value) => vectors[name] = value;
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Clear();
            foreach (var p in other.vectors) vectors[p.Key] = p.Value;
        }
    }

    public class Renderer : Component
    {
        [NonSerialized] Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();
        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (blocks.TryGetValue(materialIndex, out var b)) properties.CopyFrom(b); else properties.Clear();
        }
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
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertexList = new Vector3[0];
        Vector2[] uvList = new Vector2[0];
        public Vector3[] vertices { get => (Vector3[])vertexList.Clone(); set => vertexList = value ?? new Vector3[0]; }
        public Vector2[] uv { get => (Vector2[])uvList.Clone(); set => uvList = value ?? new Vector2[0]; }
        public Bounds bounds { get; set; }
    }
}
