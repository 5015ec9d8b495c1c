// Stand-in for Unity's 2D physics queries (point tests on collider boxes), LayerMask and the orthographic Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Vector2 Half { get { return new Vector2(0.5f, 0.5f); } }
        // The collider's box in world space, centred on the object's position plus offset, scaled by lossyScale.
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = transform.position + (Vector3)Vector2.Scale(offset, s);
                return new Bounds(c, new Vector3(Math.Abs(Half.x * s.x) * 2, Math.Abs(Half.y * s.y) * 2, 0));
            }
        }
        internal bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return Math.Abs(point.x - b.center.x) <= b.extents.x && Math.Abs(point.y - b.center.y) <= b.extents.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Half { get { return size * 0.5f; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
    }

    // Point tests: enabled colliders on active objects whose box holds the point, in the layer mask, sorted by z.
    public static class Physics2D
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);

        public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var list = new List<Collider2D>();
            foreach (var g in GameObject.All(true))
            {
                if ((layerMask & (1 << g.layer)) == 0) continue;
                float z = g.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                foreach (var c in g.components)
                    if (c is Collider2D col && col.enabled && !col.destroyed && col.OverlapPoint(point)) list.Add(col);
            }
            return list.OrderBy(c => c.transform.position.z).ToArray();
        }
        // Only a zero-length cast is modelled: a point test at the origin.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapPointAll(origin, layerMask, minDepth, maxDepth).Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
        }
    }

    // Orthographic, 100 screen pixels a world unit, the 768x1136 screen centred on the camera's position.
    public class Camera : Behaviour
    {
        internal const float PixelsPerUnit = 100;
        public bool orthographic { get; set; } = true;
        /// <summary>
        /// Unity's default size is 5; here it is 1136 / 100 / 2 = 5.68, half the screen height in
        /// world units.
        /// </summary>
        public float orthographicSize { get; set; } = Screen.height / PixelsPerUnit / 2;

        public static Camera main
        {
            get
            {
                foreach (var g in GameObject.All(true))
                    if (g.tag == "MainCamera")
                        foreach (var c in g.components) if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            // Only PixelsPerUnit sets the scale, unlike Unity: orthographicSize, orthographic and
            // the camera's rotation are ignored. For example, screen point (484, 568, 0) lands 1
            // unit right of the camera.
            return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) * PixelsPerUnit + Screen.width / 2f, (w.y - c.y) * PixelsPerUnit + Screen.height / 2f, w.z - c.z);
        }
    }
}
