// Stand-in for UnityEngine.UI's controls: Selectable (colors, interactable), Button (a click on an active, interactable
// button invokes onClick), Scrollbar (value, direction), ScrollRect (dragging moves the content); and the layout groups,
// which hold their settings (children are not arranged).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, disabledColor;
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        /// <summary>
        /// Only the flag counts in this stub, while Unity's Selectable also gives false when a
        /// parent CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// Unity's Button first ignores any click but the left button's. This stub's
        /// PointerEventData carries no button, so every click counts.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_Value;
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        /// <summary>
        /// Only clamped to 0..1 in this stub, while Unity's Scrollbar also rounds to numberOfSteps
        /// and raises onValueChanged when the value changes.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    // Dragging moves the content by the pointer's movement over the view, on the enabled axes (no inertia or elasticity).
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [NonSerialized] Vector2 m_PointerStart, m_ContentStart;
        [NonSerialized] bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        // 0 puts the content's left edge at the view's left edge, 1 its right edge at the view's right edge.
        public float horizontalNormalizedPosition
        {
            set
            {
                if (m_Content == null) return;
                var view = ((RectTransform)transform).rect;
                float contentMin = m_Content.localPosition.x + m_Content.rect.xMin, hidden = Math.Max(m_Content.rect.width - view.width, 0);
                m_Content.anchoredPosition += new Vector2(view.xMin - value * hidden - contentMin, 0);
            }
        }

        bool PointerInView(PointerEventData eventData, out Vector2 local)
        {
            var canvas = GetComponentInParent<Canvas>();
            var cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            return RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, cam, out local);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null || !PointerInView(eventData, out m_PointerStart)) return;
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || !PointerInView(eventData, out var local)) return;
            var pos = m_ContentStart + (local - m_PointerStart);
            if (!m_Horizontal) pos.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) pos.y = m_Content.anchoredPosition.y;
            m_Content.anchoredPosition = pos;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_Spacing;
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }
}
