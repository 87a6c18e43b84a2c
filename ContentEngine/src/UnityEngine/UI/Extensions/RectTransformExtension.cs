/*
 * Turns one RectTransform's position into an anchoredPosition in another RectTransform's space by
 * going through screen space. The source's world position becomes a screen point shifted by its
 * pivot offset, that point is mapped into the target's local rectangle, and the result is moved by
 * the target's anchoredPosition and pivot offset.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public static class RectTransformExtension {
        public static Vector2 switchToRectTransform(this RectTransform from, RectTransform to) {
            Vector2 localPoint;
            Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
            // A null camera treats the position as a screen-space overlay point, so this mapping
            // fits overlay canvases.
            Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
            screenP += fromPivotDerivedOffset;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);
            Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
            // Adding anchoredPosition and subtracting the target's pivot offset turns the local
            // point into a value for the target's anchoredPosition.
            return to.anchoredPosition + localPoint - pivotDerivedOffset;
        }
    }
}
