// Stand-in for the Unity engine, written for this project: 2D physics (box, circle and capsule
// colliders with world bounds, layers and masks, queries, trigger enter and exit, contacts,
// Rigidbody2D moved by its velocity with no collision response) and a 3D box collider with
// Raycast against its bounds. Capsules and rotated boxes are taken by their bounding boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        /// <summary>Linear drag, an inspector value of the host's prefabs.</summary>
        public float drag;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal bool live => enabled && !destroyed && go.activeInHierarchy;

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                {
                    var r = t.gameObject.GetComponent<Rigidbody2D>();
                    if (r) return r;
                }
                return null;
            }
        }

        internal virtual Physics2D.Shape Shape() => Physics2D.Box(transform, offset, Vector2.zero);

        public Bounds bounds
        {
            get
            {
                var s = Shape();
                var b = new Bounds(new Vector3(s.center.x, s.center.y, transform.position.z), Vector3.zero);
                b.Encapsulate(new Vector3(s.min.x, s.min.y, b.center.z));
                b.Encapsulate(new Vector3(s.max.x, s.max.y, b.center.z));
                return b;
            }
        }

        /// <summary>The colliders touching this one that the layer matrix lets it meet.</summary>
        public int GetContacts(Collider2D[] results)
        {
            if (!live) return 0;
            int count = 0;
            var shape = Shape();
            foreach (var other in PlayerLoop.colliders2D)
                if (count < results.Length && Physics2D.Meet(this, other) && Physics2D.Overlap(shape, other.Shape()))
                    results[count++] = other;
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Physics2D.Shape Shape() => Physics2D.Box(transform, offset, size);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        internal override Physics2D.Shape Shape() => Physics2D.Box(transform, offset, size);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Physics2D.Shape Shape()
        {
            var s = transform.lossyScale;
            return Physics2D.Circle(transform.TransformPoint(offset), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesHitTriggers = true;
        private static readonly bool[,] ignored = new bool[32, 32];
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal struct Shape
        {
            public bool circle;
            public Vector2 center, min, max;
            public float radius;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        internal static void Reset()
        {
            System.Array.Clear(ignored, 0, ignored.Length);
            touching.Clear();
            queriesHitTriggers = true;
        }

        internal static Shape Box(Transform t, Vector2 offset, Vector2 size)
        {
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = -min;
            for (int i = 0; i < 4; i++)
            {
                Vector2 p = t.TransformPoint(offset + new Vector2((i % 2 - 0.5f) * size.x, (i / 2 - 0.5f) * size.y));
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            return new Shape { center = (min + max) / 2, min = min, max = max };
        }

        internal static bool Overlap(Shape a, Shape b)
        {
            if (a.circle && b.circle) return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.circle || b.circle)
            {
                var c = a.circle ? a : b;
                var box = a.circle ? b : a;
                var closest = new Vector2(Mathf.Clamp(c.center.x, box.min.x, box.max.x), Mathf.Clamp(c.center.y, box.min.y, box.max.y));
                return (closest - c.center).sqrMagnitude <= c.radius * c.radius;
            }
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }

        /// <summary>Whether two colliders can touch: both live, layers that meet, a body between them and not the same one.</summary>
        internal static bool Meet(Collider2D a, Collider2D b)
        {
            if (a == b || !a.live || !b.live || ignored[a.gameObject.layer, b.gameObject.layer]) return false;
            var ra = a.attachedRigidbody;
            var rb = b.attachedRigidbody;
            return (ra || rb) && ra != rb;
        }

        private static IEnumerable<Collider2D> Query(int layerMask) =>
            PlayerLoop.colliders2D.Where(c => c.live && (layerMask & 1 << c.gameObject.layer) != 0 && (queriesHitTriggers || !c.isTrigger));

        internal static Shape Circle(Vector2 center, float radius) =>
            new Shape { circle = true, center = center, radius = radius, min = center - Vector2.one * radius, max = center + Vector2.one * radius };

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Query(layerMask).FirstOrDefault(c => Overlap(c.Shape(), Circle(point, 0)));

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Query(layerMask).FirstOrDefault(c => Overlap(c.Shape(), Circle(point, radius)));

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Query(layerMask).Where(c => Overlap(c.Shape(), Circle(point, radius))).ToArray();

        /// <summary>The box turned by angle degrees is taken by its bounding box.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            float cos = Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad)), sin = Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad));
            var half = new Vector2(cos * size.x + sin * size.y, sin * size.x + cos * size.y) / 2;
            var box = new Shape { center = point, min = point - half, max = point + half };
            return Query(layerMask).Where(c => Overlap(c.Shape(), box)).ToArray();
        }

        /// <summary>The nearest collider along the ray; one that holds the origin is hit at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hit = new RaycastHit2D();
            float best = float.PositiveInfinity;
            direction = direction.normalized;
            foreach (var c in Query(layerMask))
            {
                float t = Enter(c.Shape(), origin, direction);
                if (t <= distance && t < best)
                {
                    best = t;
                    hit = new RaycastHit2D { collider = c };
                }
            }
            return hit;
        }

        private static float Enter(Shape s, Vector2 o, Vector2 d)
        {
            if (s.circle)
            {
                var m = o - s.center;
                float b = Vector2.Dot(m, d), c = m.sqrMagnitude - s.radius * s.radius;
                if (c <= 0) return 0;
                float disc = b * b - c;
                return b > 0 || disc < 0 ? float.PositiveInfinity : -b - Mathf.Sqrt(disc);
            }
            float near = 0, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float origin = axis == 0 ? o.x : o.y, dir = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? s.min.x : s.min.y, hi = axis == 0 ? s.max.x : s.max.y;
                if (Mathf.Abs(dir) < 1e-8f)
                {
                    if (origin < lo || origin > hi) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }

        /// <summary>The fixed step: bodies move by their velocity, then triggers enter and exit.</summary>
        internal static void FixedStep(float dt)
        {
            foreach (var r in PlayerLoop.rigidbodies.ToArray())
            {
                if (r.destroyed || !r.gameObject.activeInHierarchy || r.velocity == Vector2.zero) continue;
                r.position += r.velocity * dt;
                if (r.drag > 0) r.velocity *= 1 / (1 + dt * r.drag);
            }
            var live = PlayerLoop.colliders2D.Where(c => c.live).ToList();
            var shapes = live.ToDictionary(c => c, c => c.Shape());
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var trigger in live.Where(c => c.isTrigger))
                foreach (var other in live)
                    if ((!other.isTrigger || other.id > trigger.id) && Meet(trigger, other) && Overlap(shapes[trigger], shapes[other]))
                        now.Add(Pair(trigger, other));
            var before = touching;
            touching = now;
            foreach (var pair in now.Where(p => !before.Contains(p)).ToList()) Send(pair, "OnTriggerEnter2D");
            foreach (var pair in before.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
        }

        private static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.id < b.id ? (a, b) : (b, a);

        private static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                if (!self.gameObject.destroyed)
                    foreach (var c in self.gameObject.components.ToArray())
                        if (c is MonoBehaviour b && !b.destroyed) PlayerLoop.Call(b, message, other);
        }

        /// <summary>A collider disabled, deactivated or destroyed leaves its triggers at once.</summary>
        internal static void Exit(Collider2D c)
        {
            foreach (var pair in touching.Where(p => p.Item1 == (object)c || p.Item2 == (object)c).ToList())
            {
                touching.Remove(pair);
                Send(pair, "OnTriggerExit2D");
            }
        }

        internal static void Forget(Collider2D c) => touching.RemoveWhere(p => p.Item1 == (object)c || p.Item2 == (object)c);
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Bounds WorldBounds() => transform.TransformBounds(center, size);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest box the ray enters; a box that holds the origin is not hit, as in Unity.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var box in PlayerLoop.colliders3D)
            {
                if (!box.enabled || box.destroyed || !box.gameObject.activeInHierarchy || (layerMask & 1 << box.gameObject.layer) == 0) continue;
                var b = box.WorldBounds();
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                    float lo = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
                    float hi = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
                    if (Mathf.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi) far = float.NegativeInfinity;
                        continue;
                    }
                    near = Mathf.Max(near, Mathf.Min((lo - o) / d, (hi - o) / d));
                    far = Mathf.Min(far, Mathf.Max((lo - o) / d, (hi - o) / d));
                }
                if (near < 0 || near > far || near > maxDistance || near >= best) continue;
                best = near;
                hitInfo = new RaycastHit { point = origin + direction * near, distance = near, collider = box };
            }
            return hitInfo.collider;
        }
    }
}
