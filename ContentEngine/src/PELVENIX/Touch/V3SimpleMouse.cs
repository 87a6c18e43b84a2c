/*
 * Turns left mouse button input into down, move and up events, and reuses one shared MouseInfo
 * object for all three. The Instance property keeps a single persistent V3SimpleMouse. It adopts
 * the first one found in the scene and destroys any others, or else creates one from a Resources
 * prefab, and then marks it DontDestroyOnLoad. Awake destroys any copy that is not the instance
 * and turns on touch-to-mouse simulation, so touches come through the same path. Each frame,
 * Update reads the button state and raises the events with the current position and the offset
 * from where the press started.
 */
using UnityEngine;

namespace PELVENIX.Touch
{
    /// <summary>
    /// One instance is changed in place for every event, so a handler that keeps the reference will
    /// later see newer values.
    /// </summary>
    public class MouseInfo
    {
        public Vector2 StartPosition { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 DeltaPosition { get; set; }
    }

    public class V3SimpleMouse : MonoBehaviour
    {
        const string PrefabPath = "Prefabs/SimpleMouse/SimpleMouse";

        public delegate void MouseHandler(MouseInfo mouseInfo);

        public event MouseHandler OnMouseDown;

        public event MouseHandler OnMouseMove;

        public event MouseHandler OnMouseUp;

        static V3SimpleMouse m_Instance;

        public static V3SimpleMouse Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    // During Awake this search also finds the object being woken, so the first
                    // copy to wake becomes the instance.
                    var instances = FindObjectsOfType<V3SimpleMouse>();
                    if (instances.Length > 0)
                    {
                        m_Instance = instances[0];
                        for (int i = 1; i < instances.Length; i++)
                        {
                            Destroy(instances[i].gameObject);
                        }
                    }
                    else
                    {
                        var prefab = Resources.Load<V3SimpleMouse>(PrefabPath);
                        m_Instance = Instantiate(prefab);
                    }
                    DontDestroyOnLoad(m_Instance.gameObject);
                }
                return m_Instance;
            }
        }

        Vector2 mousePosition
        {
            get
            {
                var input = Input.mousePosition;
                return new Vector2(input.x, input.y);
            }
        }

        MouseInfo mouseInfo = new MouseInfo();

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Input.simulateMouseWithTouches = true;
            }
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseInfo.StartPosition = mousePosition;
                mouseInfo.Position = mousePosition;
                if (OnMouseDown != null)
                {
                    OnMouseDown(mouseInfo);
                }
            }

            // GetMouseButton is also true on the frame of the press, so that frame raises
            // OnMouseMove right after OnMouseDown, with DeltaPosition (0,0).
            if (Input.GetMouseButton(0))
            {
                // The delta is the total offset from the press start, not the change since the
                // last frame; for example, a start of (100,50) and a current position of (130,40)
                // give (30,-10).
                mouseInfo.DeltaPosition = mousePosition - mouseInfo.StartPosition;
                mouseInfo.Position = mousePosition;
                if (OnMouseMove != null)
                {
                    OnMouseMove(mouseInfo);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                mouseInfo.DeltaPosition = mousePosition - mouseInfo.StartPosition;
                mouseInfo.Position = mousePosition;
                if (OnMouseUp != null)
                {
                    OnMouseUp(mouseInfo);
                }
            }
        }
    }
}
