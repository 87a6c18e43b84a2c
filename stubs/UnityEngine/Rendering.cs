// Stand-in for Unity's rendering and physics side: Camera (a plain perspective model), Canvas (a screen-space root
// canvas is sized and placed to fill its screen area, as Unity does), renderers and TextMesh, and physics queries with no
// physics (nothing is ever hit). Nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60, m_NearClipPlane = 0.3f;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); } }
        float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2); } }
        float Aspect { get { var r = pixelRect; return r.height == 0 ? 1 : r.width / r.height; } }

        // A ray from the near plane through a screen pixel.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var r = pixelRect;
            float vx = (pos.x - r.x) / r.width * 2 - 1, vy = (pos.y - r.y) / r.height * 2 - 1;
            var dir = new Vector3(vx * TanHalfFov * Aspect, vy * TanHalfFov, 1);
            return new Ray(transform.position + transform.rotation * (dir * m_NearClipPlane), transform.rotation * dir);
        }

        // Pixels, with z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var r = pixelRect;
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            float nx = l.x / (z * TanHalfFov * Aspect), ny = l.y / (z * TanHalfFov);
            return new Vector3(r.x + (nx + 1) / 2 * r.width, r.y + (ny + 1) / 2 * r.height, l.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_WorldCamera;
        [SerializeField] float m_ScaleFactor = 1, m_PlaneDistance = 100;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; Drive(); } }

        // Each frame (and when the scale changes) a root screen-space canvas fills its screen area: overlay canvases
        // in pixel coordinates, camera canvases at planeDistance in front of their camera.
        internal static void DriveAll()
        {
            foreach (var go in Host.s_Objects.ToArray())
                if (go.activeInHierarchy) foreach (var c in go.m_Components.OfType<Canvas>()) c.Drive();
        }
        void Drive()
        {
            if (!enabled || m_RenderMode == RenderMode.WorldSpace || !(transform is RectTransform rt) || !gameObject.activeInHierarchy) return;
            if (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null) return;
            var cam = m_RenderMode == RenderMode.ScreenSpaceCamera && m_WorldCamera != null ? m_WorldCamera : null;
            var px = cam != null ? cam.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
            var size = px.size / m_ScaleFactor;
            Vector3 pos = new Vector3(px.center.x, px.center.y, 0);
            Quaternion rot = Quaternion.identity;
            float scale = m_ScaleFactor;
            if (cam != null)
            {
                pos = cam.transform.position + cam.transform.forward * m_PlaneDistance;
                rot = cam.transform.rotation;
                scale *= 2 * m_PlaneDistance * (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2) / px.height;
            }
            // Only changes are written, so hasChanged stays meaningful.
            if (rt.pivot != new Vector2(0.5f, 0.5f)) rt.pivot = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            if (rt.rotation != rot) rt.rotation = rot;
            if (rt.position != pos) rt.position = pos;
            var ps = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            var ls = new Vector3(scale / ps.x, scale / ps.y, scale / ps.z);
            if (rt.localScale != ls) rt.localScale = ls;
        }
    }

    public enum TextAnchor { MiddleCenter = 4 }

    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        [SerializeField] Font m_Font;
        [SerializeField] TextAnchor m_Anchor;
        [SerializeField] int m_FontSize;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] string m_Text = "";
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
    }

    public class Collider : Component { }

    public struct RaycastHit
    {
        /// <summary>
        /// The collider is always null in this stub, whereas in Unity it is the collider the ray
        /// hit.
        /// </summary>
        public Collider collider { get { return null; } }
    }

    // There is no physics: no ray hits anything.
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
    }
}
