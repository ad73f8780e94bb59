// Plain stand-in for the Unity engine's UI graphics (UnityEngine.UI), not the engine: Graphic, Text, Image and
// RawImage keep their values (text, colour, fill, material) and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphicMaterial;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public static Material defaultMaterial => defaultGraphicMaterial ?? (defaultGraphicMaterial = new Material((Shader)null) { name = "Default UI Material" });
        /// <summary>The graphic's material, or the shared default one when none is set, as in Unity.</summary>
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [NonSerialized] TextGenerator generator;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        /// <summary>The lines of the current text: the stand-in lays no text out, so a line ends only at a line break.</summary>
        public TextGenerator cachedTextGenerator => (generator ?? (generator = new TextGenerator())).For(m_Text);
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class TextGenerator
    {
        readonly List<UILineInfo> lineList = new List<UILineInfo>();
        internal TextGenerator For(string text)
        {
            lineList.Clear();
            lineList.Add(new UILineInfo { startCharIdx = 0 });
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '\n') lineList.Add(new UILineInfo { startCharIdx = i + 1 });
            return this;
        }
        public int lineCount => lineList.Count;
        public IList<UILineInfo> lines => lineList;
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic { }
}
