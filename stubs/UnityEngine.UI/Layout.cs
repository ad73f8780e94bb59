// Plain stand-in for the Unity engine's UI layout pieces (UnityEngine.UI), not the engine: LayoutElement,
// CanvasScaler and RectMask2D keep their values; nothing is laid out or masked.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public class RectMask2D : UIBehaviour { }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
