// Stand-in for the Unity engine: 2D bodies and colliders stepped each frame from their geometry,
// 2D and 3D raycasts, and the camera's screen rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Velocity is only added to position each step in this stub; there is no gravity, mass or
    /// drag, unlike Unity, where a dynamic Rigidbody2D falls under gravity by default.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var b = t.GetComponent<Rigidbody2D>();
                    if (b != null)
                        return b;
                }
                return null;
            }
        }

        internal bool live { get { return isActiveAndEnabled; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    /// <summary>What one side of a solid touch learns: the other collider and the contact.</summary>
    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        /// <summary>The pairs touching since the last step, each with whether it touches as a trigger.</summary>
        static HashSet<Tuple<Collider2D, Collider2D, bool>> touching = new HashSet<Tuple<Collider2D, Collider2D, bool>>();

        internal static void Clear() { touching.Clear(); }

        internal static void Step()
        {
            foreach (Rigidbody2D b in Engine.ActiveComponents().OfType<Rigidbody2D>())
                if (!b.isKinematic)
                    b.transform.position += (Vector3)(b.velocity * Time.deltaTime);
            List<Collider2D> colliders = Engine.ActiveComponents().OfType<Collider2D>().ToList();
            var now = new HashSet<Tuple<Collider2D, Collider2D, bool>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ba = a.body, bb = b.body;
                    // A pair where one side is kinematic and the other is kinematic or static
                    // still counts as touching here and gets collision messages, unlike Unity,
                    // which by default gives such pairs no contacts.
                    if (!a.live || !b.live || (ba == null && bb == null) || ba == bb)
                        continue;
                    Vector2 normal, point;
                    float depth;
                    if (!Overlap(a, b, out normal, out depth, out point))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var pair = Tuple.Create(a, b, trigger);
                    now.Add(pair);
                    if (!trigger)
                        Separate(ba, bb, normal, depth);
                    if (touching.Contains(pair))
                        continue;
                    // Only the Enter2D messages and the trigger Exit2D message are sent in this
                    // stub; Unity also sends OnCollisionStay2D, OnTriggerStay2D and
                    // OnCollisionExit2D.
                    if (trigger)
                    {
                        Tell(a, "OnTriggerEnter2D", b);
                        Tell(b, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b, contacts = new[] { new ContactPoint2D { point = point, normal = -normal } } });
                        Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a, contacts = new[] { new ContactPoint2D { point = point, normal = normal } } });
                    }
                }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
                if (pair.Item3 && pair.Item1.live && pair.Item2.live)
                {
                    Tell(pair.Item1, "OnTriggerExit2D", pair.Item2);
                    Tell(pair.Item2, "OnTriggerExit2D", pair.Item1);
                }
            touching = now;
        }

        static void Tell(Collider2D c, string message, object argument)
        {
            foreach (MonoBehaviour b in c.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (c.gameObject.activeInHierarchy)
                    Engine.Send(b, message, argument);
        }

        static bool Moves(Rigidbody2D b) { return b != null && !b.isKinematic; }

        /// <summary>Pushes the movable sides apart along normal (from a to b) and stops their velocity into the touch.</summary>
        static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
        {
            float share = Moves(a) && Moves(b) ? depth / 2 : depth;
            if (Moves(a))
                Push(a, -normal, share);
            if (Moves(b))
                Push(b, normal, share);
        }

        static void Push(Rigidbody2D body, Vector2 away, float distance)
        {
            body.transform.position += (Vector3)(away * distance);
            float into = Vector2.Dot(body.velocity, -away);
            if (into > 0)
                body.velocity += away * into;
        }

        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth, out Vector2 point)
        {
            if (a is CircleCollider2D && b is BoxCollider2D)
            {
                bool hit = Overlap(b, a, out normal, out depth, out point);
                normal = -normal;
                return hit;
            }
            Vector2 ca = a.transform.position, cb = b.transform.position, d = cb - ca;
            var boxA = a as BoxCollider2D;
            var boxB = b as BoxCollider2D;
            if (boxA != null && boxB != null)
            {
                Vector2 ha = boxA.half, hb = boxB.half;
                float px = ha.x + hb.x - Math.Abs(d.x), py = ha.y + hb.y - Math.Abs(d.y);
                float left = Math.Max(ca.x - ha.x, cb.x - hb.x), right = Math.Min(ca.x + ha.x, cb.x + hb.x);
                float bottom = Math.Max(ca.y - ha.y, cb.y - hb.y), top = Math.Min(ca.y + ha.y, cb.y + hb.y);
                point = new Vector2((left + right) / 2, (bottom + top) / 2);
                normal = px < py ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
                depth = Math.Min(px, py);
                return px > 0 && py > 0;
            }
            float rb = ((CircleCollider2D)b).worldRadius;
            if (boxA == null)
            {
                float ra = ((CircleCollider2D)a).worldRadius;
                normal = d.magnitude > 1e-5f ? d.normalized : Vector2.up;
                depth = ra + rb - d.magnitude;
                point = ca + normal * ra;
                return depth > 0;
            }
            Vector2 h = boxA.half;
            var closest = new Vector2(Mathf.Clamp(cb.x, ca.x - h.x, ca.x + h.x), Mathf.Clamp(cb.y, ca.y - h.y, ca.y + h.y));
            Vector2 out_ = cb - closest;
            if (out_.magnitude > 1e-5f)
            {
                normal = out_.normalized;
                depth = rb - out_.magnitude;
                point = closest;
                return depth > 0;
            }
            float ox = h.x - Math.Abs(d.x), oy = h.y - Math.Abs(d.y);
            normal = ox < oy ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
            depth = Math.Min(ox, oy) + rb;
            point = cb;
            return true;
        }

        /// <summary>The nearest solid collider on a layer in layerMask; a ray that starts inside one hits it at once.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (Collider2D c in Engine.ActiveComponents().OfType<Collider2D>())
            {
                // Trigger colliders are always skipped here, unlike Unity, where 2D raycasts hit
                // triggers while queriesHitTriggers is on, as it is by default.
                if (!c.live || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float t = c is BoxCollider2D ? RayBox(origin, dir, c.transform.position, ((BoxCollider2D)c).half) : RayCircle(origin, dir, c.transform.position, ((CircleCollider2D)c).worldRadius);
                if (t >= 0 && t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = c, point = origin + dir * t };
                }
            }
            return best;
        }

        static float RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h)
        {
            float tMin = 0, tMax = float.MaxValue;
            float[] oo = { o.x, o.y }, dd = { d.x, d.y }, lo = { c.x - h.x, c.y - h.y }, hi = { c.x + h.x, c.y + h.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < lo[i] || oo[i] > hi[i])
                        return -1;
                    continue;
                }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            return tMin <= tMax ? tMin : -1;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 m = o - c;
            if (m.magnitude <= r)
                return 0;
            float b = Vector2.Dot(m, d), disc = b * b - (Vector2.Dot(m, m) - r * r);
            if (disc < 0 || b > 0)
                return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest box collider that the ray passes through within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float best = maxDistance;
            foreach (BoxCollider c in Engine.ActiveComponents().OfType<BoxCollider>())
            {
                Vector3 center = c.transform.position, half = Vector3.Scale(c.size, c.transform.lossyScale) / 2;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] lo = { center.x - Math.Abs(half.x), center.y - Math.Abs(half.y), center.z - Math.Abs(half.z) };
                float[] hi = { center.x + Math.Abs(half.x), center.y + Math.Abs(half.y), center.z + Math.Abs(half.z) };
                float tMin = 0, tMax = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i])
                            tMin = float.MaxValue;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                // A ray that starts inside a box hits it at distance 0 in this stub, unlike
                // Unity's Physics.Raycast, which does not report a collider that contains the
                // ray's origin; only BoxCollider is tested and there is no layer mask.
                if (tMin <= tMax && tMin <= best)
                {
                    best = tMin;
                    hit = new RaycastHit { collider = c };
                }
            }
            return hit.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }

        /// <summary>Screen units are world units; the ray runs along +z from the camera's depth.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray { origin = new Vector3(position.x, position.y, transform.position.z), direction = Vector3.forward };
        }
    }
}
