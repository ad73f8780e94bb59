// Plain stand-in for the SVG Importer package (SVGImporter), not the package: vector assets, and the image,
// renderer and button that show them, keep their values and draw nothing.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    /// <summary>An imported vector graphic. Art is not shipped, so a blank asset stands for it: one unit square.</summary>
    public class SVGAsset : ScriptableObject
    {
        [SerializeField] Bounds m_Bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        [NonSerialized] Mesh mesh;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
        public Mesh sharedMesh => mesh ?? (mesh = new Mesh { name = name, bounds = m_Bounds });
    }

    public class SVGImage : MaskableGraphic
    {
        [SerializeField] SVGAsset m_VectorGraphics;
        public SVGAsset vectorGraphics { get => m_VectorGraphics; set => m_VectorGraphics = value; }
        public void UpdateRenderer() { }
        public void ForceMaterialChange() { }
    }

    public class SVGRenderer : MonoBehaviour
    {
        [SerializeField] SVGAsset m_VectorGraphics;
        public SVGAsset vectorGraphics { get => m_VectorGraphics; set => m_VectorGraphics = value; }
        public int sortingOrder { get; set; }
    }

    public class SVGButton : Button { }
}
