// Plain stand-in for the Unity engine (Camera, Ray, RaycastHit, Physics, Collider, BoxCollider), not the engine.
// A camera is an orthographic projection, so its conversions between screen, viewport and world are plain
// arithmetic; Physics.Raycast tests the ray against the colliders' boxes and returns the nearest hit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask { get; set; } = -1;
        /// <summary>The part of the screen it draws to, 0..1 on each axis.</summary>
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public Rect pixelRect => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
        public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera[] allCameras => FindObjectsOfType<Camera>();

        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.width == 0 ? 0 : (p.x - r.x) / r.width, r.height == 0 ? 0 : (p.y - r.y) / r.height, p.z); }

        /// <summary>The world point at the viewport point, z units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var t = transform;
            // Every camera here is treated as orthographic. A Unity camera that is perspective by
            // default would spread points with distance; this stub moves them only along forward
            // by z.
            float halfH = m_OrthographicSize, halfW = halfH * aspect;
            return t.position + t.right * ((p.x - 0.5f) * 2f * halfW) + t.up * ((p.y - 0.5f) * 2f * halfH) + t.forward * p.z;
        }
        /// <summary>Viewport x, y (0..1 across the camera's view) and z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var t = transform;
            var d = world - t.position;
            float halfH = m_OrthographicSize, halfW = halfH * aspect;
            return new Vector3(Vector3.Dot(d, t.right) / (2f * halfW) + 0.5f, Vector3.Dot(d, t.up) / (2f * halfH) + 0.5f, Vector3.Dot(d, t.forward));
        }
        public Vector3 WorldToScreenPoint(Vector3 world) => ViewportToScreenPoint(WorldToViewportPoint(world));
        public Ray ViewportPointToRay(Vector3 p) => new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>Where the ray enters the collider, if it does within the distance.</summary>
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }
    }

    /// <summary>A box: center and size in the collider's own transform (rotated and scaled with it).</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var t = transform;
            var o = t.InverseTransformPoint(ray.origin);
            var far = t.InverseTransformPoint(ray.origin + ray.direction);
            var d = far - o;
            Vector3 min = m_Center - m_Size * 0.5f, max = m_Center + m_Size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axisHit = -1;
            for (int a = 0; a < 3; a++)
            {
                float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, da = a == 0 ? d.x : a == 1 ? d.y : d.z;
                float lo = a == 0 ? min.x : a == 1 ? min.y : min.z, hi = a == 0 ? max.x : a == 1 ? max.y : max.z;
                if (Math.Abs(da) < 1e-9f) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > enter) { enter = t1; axisHit = a; }
                if (t2 < exit) exit = t2;
                if (enter > exit) return false;
            }
            if (exit < 0f) return false;
            // A ray starting inside the box hits it at distance 0. Unity's Physics.Raycast does
            // not detect a collider that contains the ray's origin.
            float dist = Math.Max(enter, 0f);
            if (dist > maxDistance) return false;
            var point = ray.origin + ray.direction * dist;
            var normal = axisHit == 0 ? Vector3.right : axisHit == 1 ? Vector3.up : Vector3.forward;
            if (Vector3.Dot(t.TransformDirection(normal), ray.direction) > 0) normal = -normal;
            hit = new RaycastHit { point = point, distance = dist, normal = t.TransformDirection(normal).normalized, collider = this };
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        /// <summary>The nearest enabled collider of an active object on a layer in the mask that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in GameObject.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.GetComponents<Collider>())
                    if (c.enabled && c.Intersect(ray, maxDistance, out var hit)) hits.Add(hit);
            }
            // Hits are sorted nearest first, so Raycast takes the first one. Unity's RaycastAll
            // gives its hits in no set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
