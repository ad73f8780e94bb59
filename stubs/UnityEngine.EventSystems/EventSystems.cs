// Plain stand-in for the Unity engine (UnityEngine.EventSystems), not the engine: the pointer interfaces, the
// pointer's data, and an event system whose RaycastAll finds the UI graphics under a screen point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public int index;
        public Vector2 screenPosition;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem active;

        /// <summary>The live event system; one is made when the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                if (active == null) active = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return active;
            }
            set => active = value;
        }

        /// <summary>The active raycast-target graphics whose rectangle holds the point, topmost (drawn last) first.
        /// A graphic is seen through its root canvas's camera, or in screen pixels under an overlay canvas.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var drawn = new List<Graphic>();
            foreach (var root in GameObject.Roots())
                if (root.activeInHierarchy) drawn.AddRange(root.GetComponentsInChildren<Graphic>());
            int index = 0;
            for (int i = drawn.Count - 1; i >= 0; i--)
            {
                var g = drawn[i];
                if (!g.enabled || !g.raycastTarget || BlockedByGroup(g.transform)) continue;
                var canvas = g.transform.root.GetComponent<Canvas>();
                var cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, index = index++, screenPosition = eventData.position });
            }
        }

        static bool BlockedByGroup(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return true;
                if (group != null && group.ignoreParentGroups) return false;
            }
            return false;
        }
    }
}
