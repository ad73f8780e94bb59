// Plain stand-in for the Unity engine's UI controls (UnityEngine.UI), not the engine: Selectable and Button keep
// their values and run their click's listeners; Toggle, ToggleGroup and ScrollRect (its content) do nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>Whether a pointer can use it: active, enabled, interactable, and no CanvasGroup above forbids it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
                if (group != null && group.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>A click: the listeners run when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable { }

    public class ToggleGroup : UIBehaviour { }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        public RectTransform content { get => m_Content; set => m_Content = value; }
    }
}
