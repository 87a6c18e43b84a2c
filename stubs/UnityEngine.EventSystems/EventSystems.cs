// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (RaycastAll finds the raycast-target graphics of the
// canvases under a screen point, topmost first), pointer event data and the handler interfaces. No input module runs:
// the host delivers presses by calling the handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current { get { return s_Systems.FirstOrDefault(); } }

        protected override void OnEnable() { s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); }

        // As if every canvas had a GraphicRaycaster: overlay canvases first, then the rest; within a canvas the
        // graphic drawn last (later in the hierarchy) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(RaycastResult result, int depth, bool overlay)>();
            foreach (var canvas in FindObjectsOfType<Canvas>())
            {
                if (!canvas.enabled || (canvas.transform.parent != null && canvas.transform.parent.GetComponentInParent<Canvas>() != null)) continue;
                var cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
                int depth = 0;
                foreach (var g in canvas.GetComponentsInChildren<Graphic>())
                {
                    depth++;
                    if (!g.enabled || !g.raycastTarget) continue;
                    if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(g.rectTransform, eventData.position, cam, out var local) || !g.rectTransform.rect.Contains(local)) continue;
                    hits.Add((new RaycastResult { gameObject = g.gameObject }, depth, cam == null));
                }
            }
            raycastResults.AddRange(hits.OrderByDescending(h => h.overlay).ThenByDescending(h => h.depth).Select(h => h.result));
        }
    }
}
