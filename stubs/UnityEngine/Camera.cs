// Part of the stand-in for the Unity engine: an orthographic Camera, colliders, Physics.
using System;

namespace UnityEngine
{
    // An orthographic camera that looks along its transform's forward; screen right and up are its
    // right and up (a camera turned Euler(90,0,0) looks straight down with screen up = world +Z).
    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // Pixel rectangle, half extents in world units.
        void Frame(out float px, out float py, out float pw, out float ph, out float halfW, out float halfH)
        {
            Rect r = rect;
            px = r.x * Screen.width;
            py = r.y * Screen.height;
            pw = r.width * Screen.width;
            ph = r.height * Screen.height;
            halfH = orthographicSize;
            halfW = ph == 0f ? 0f : halfH * pw / ph;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            position.z = 0f;
            return new Ray(ScreenToWorldPoint(position), Quaternion.Rotate(transform.rotation, Vector3.forward));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Frame(out float px, out float py, out float pw, out float ph, out float halfW, out float halfH);
            Quaternion q = transform.rotation;
            float u = pw == 0f ? 0.5f : (position.x - px) / pw, v = ph == 0f ? 0.5f : (position.y - py) / ph;
            return transform.position + Quaternion.Rotate(q, Vector3.right) * ((u * 2f - 1f) * halfW)
                + Quaternion.Rotate(q, Vector3.up) * ((v * 2f - 1f) * halfH) + Quaternion.Rotate(q, Vector3.forward) * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Frame(out float px, out float py, out float pw, out float ph, out float halfW, out float halfH);
            Quaternion q = transform.rotation;
            Vector3 d = position - transform.position;
            float u = halfW == 0f ? 0.5f : (Vector3.Dot(d, Quaternion.Rotate(q, Vector3.right)) / halfW + 1f) * 0.5f;
            float v = halfH == 0f ? 0.5f : (Vector3.Dot(d, Quaternion.Rotate(q, Vector3.up)) / halfH + 1f) * 0.5f;
            return new Vector3(px + u * pw, py + v * ph, Vector3.Dot(d, Quaternion.Rotate(q, Vector3.forward)));
        }

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            Camera s = (Camera)source;
            clearFlags = s.clearFlags;
            orthographicSize = s.orthographicSize;
            rect = s.rect;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal override void CopyFrom(Component source) { enabled = ((Collider)source).enabled; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            BoxCollider s = (BoxCollider)source;
            center = s.center;
            size = s.size;
        }

        // Distance along the world ray to where it enters the box, or -1.
        internal float Intersect(Ray ray)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Vector3 s = t.localScale;
                if (s.x == 0f || s.y == 0f || s.z == 0f) return -1f;
            }
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            Vector3 min = center - half, max = center + half;
            double tEnter = double.NegativeInfinity, tExit = double.PositiveInfinity;
            if (!Slab(o.x, d.x, min.x, max.x, ref tEnter, ref tExit)) return -1f;
            if (!Slab(o.y, d.y, min.y, max.y, ref tEnter, ref tExit)) return -1f;
            if (!Slab(o.z, d.z, min.z, max.z, ref tEnter, ref tExit)) return -1f;
            if (tEnter > tExit || tEnter < 0) return -1f; // a ray starting inside the box does not hit it
            return (float)tEnter;
        }

        static bool Slab(double o, double d, double min, double max, ref double tEnter, ref double tExit)
        {
            if (Math.Abs(d) < 1e-9) return o >= min && o <= max;
            double t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tEnter) tEnter = t1;
            if (t2 < tExit) tExit = t2;
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Only BoxCollider components are tested, and any other Collider is passed over, whereas
        /// Unity tests every collider type. Of the boxes hit within maxDistance, the nearest entry
        /// point is returned.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            bool hit = false;
            foreach (GameObject go in Engine.objects)
            {
                if (!go.inScene) continue;
                bool? active = null;
                foreach (Component c in go.components)
                {
                    if (!(c is BoxCollider box) || box.destroyed || !box.enabled) continue;
                    if (active == null) active = go.activeInHierarchy;
                    if (active == false) break;
                    float t = box.Intersect(ray);
                    if (t < 0f || t > maxDistance || t >= best) continue;
                    best = t;
                    hit = true;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = box };
                }
            }
            return hit;
        }
    }
}
