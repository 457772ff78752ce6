// Plain stand-in for the Unity engine's event system: the UI ray cast over graphics' screen rectangles.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // The first enabled event system of an active object.
        public static EventSystem current
        {
            get
            {
                foreach (var e in FindObjectsOfType<EventSystem>())
                {
                    if (e.enabled && e.gameObject.activeInHierarchy)
                    {
                        return e;
                    }
                }
                return null;
            }
        }

        // Every enabled Graphic of an active object whose screen rectangle holds the position.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var g in FindObjectsOfType<Graphic>())
            {
                if (g.enabled && g.gameObject.activeInHierarchy && g.Holds(eventData.position))
                {
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
                }
            }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
