/*
 * Finds UI elements under a screen position using Unity's EventSystem. The private RaycastAll
 * builds a PointerEventData at that position and gathers every raycast hit from
 * EventSystem.current, which sorts them front to back. The public helpers then return the first
 * hit, the first hit that carries a given component, or whether the first hit has a given tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PELVENIX
{
    public static class RaycastUtility
    {
        static List<RaycastResult> RaycastAll(Vector2 position)
        {
            var eventSystem = EventSystem.current;
            if (eventSystem != null)
            {
                var ped = new PointerEventData(eventSystem);
                ped.position = position;

                var raycastResults = new List<RaycastResult>();
                eventSystem.RaycastAll(ped, raycastResults);

                return raycastResults;
            }
            // With no active EventSystem this returns null, not an empty list, so each caller
            // checks for null.
            return null;
        }

        public static GameObject GetTopUIElement(Vector2 position)
        {
            var results = RaycastAll(position);
            if (results != null && results.Count > 0)
            {
                return results[0].gameObject;
            }
            return null;
        }

        public static T GetTopUIElementWithComponent<T>(Vector2 position)
        {
            var results = RaycastAll(position);
            if (results == null)
                return default(T);

            // Hits are checked in sorted order, so this returns the component from the frontmost
            // hit that has one, which need not be the top element.
            foreach (var result in results)
            {
                var component = result.gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }

            return default(T);
        }

        public static bool TopUIElementHasTag(Vector2 position, string tag)
        {
            var results = RaycastAll(position);
            if (results != null && results.Count > 0)
            {
                if (results[0].gameObject.CompareTag(tag))
                    return true;
            }
            return false;
        }
    }
}
