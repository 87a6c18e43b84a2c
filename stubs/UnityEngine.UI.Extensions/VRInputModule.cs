// Stand-in for the Unity UI Extensions' VRInputModule: the cursor position, and a submit on an object reaches its click
// handlers (a Button's onClick). Hover is not tracked.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        public static Vector3 cursorPosition;

        public static void PointerSubmit(GameObject obj)
        {
            foreach (var h in obj.GetComponents<IPointerClickHandler>())
                h.OnPointerClick(new PointerEventData(EventSystem.current) { position = cursorPosition });
        }

        public static void PointerEnter(GameObject obj) { }

        public static void PointerExit(GameObject obj) { }
    }
}
