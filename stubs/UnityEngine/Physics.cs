// Stand-in for Unity's physics: Rigidbody motion without global gravity, sphere and capsule
// colliders, trigger enter and exit, OverlapSphere and Raycast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity, angularVelocity;
        Vector3 _acceleration, _angularAcceleration;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            _acceleration += mode == ForceMode.Force ? force / mass : force;

        /// <summary>
        /// In Force mode the torque is divided by mass here, whereas Unity divides it by the body's
        /// inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
            _angularAcceleration += mode == ForceMode.Force ? torque / mass : torque;

        /// <summary>
        /// No gravity or angular drag is applied in this stub, while a Unity Rigidbody has gravity
        /// on and some angular drag by default.
        /// </summary>
        internal void Step(float dt)
        {
            velocity += _acceleration * dt;
            angularVelocity += _angularAcceleration * dt;
            _acceleration = _angularAcceleration = Vector3.zero;
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        // The collider as a segment with a radius, in world space.
        internal abstract (Vector3 a, Vector3 b, float radius) shape { get; }

        internal float Distance(Vector3 a, Vector3 b, float radius)
        {
            var s = shape;
            return Physics.SegmentDistance(s.a, s.b, a, b) - s.radius - radius;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override (Vector3 a, Vector3 b, float radius) shape
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return (transform.position, transform.position, r);
            }
        }
    }

    // Along its local Y axis.
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2;

        internal override (Vector3 a, Vector3 b, float radius) shape
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
                var half = transform.up * Math.Max(0, height / 2 * Math.Abs(s.y) - r);
                return (transform.position - half, transform.position + half, r);
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.Distance(position, position, radius) <= 0).ToArray();

        // Nearest sphere collider in front of the ray's origin.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            // Only sphere colliders are tested in this stub, whereas Unity's Raycast hits every
            // collider type.
            foreach (var sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                var (center, _, r) = sphere.shape;
                float along = Vector3.Dot(center - ray.origin, ray.direction);
                float across = (ray.origin + ray.direction * along - center).sqrMagnitude;
                float distance = along - MathF.Sqrt(r * r - across);
                if (across <= r * r && distance >= 0 && distance < hit.distance)
                    hit = new RaycastHit { collider = sphere, distance = distance };
            }
            return hit.collider != null;
        }

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.Step(dt);

            // A collider that was deactivated or destroyed leaves without OnTriggerExit.
            var colliders = Object.FindObjectsOfType<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    var s = b.shape;
                    // A pair fires trigger messages here without either side having a Rigidbody,
                    // whereas Unity sends trigger events only when at least one of the pair has
                    // one.
                    if ((a.isTrigger || b.isTrigger) && a.Distance(s.a, s.b, s.radius) <= 0)
                        touching.Add((a, b));
                }
            foreach (var (a, b) in touching.Except(_touching)) Send("OnTriggerEnter", a, b);
            foreach (var (a, b) in _touching.Except(touching))
                if (colliders.Contains(a) && colliders.Contains(b)) Send("OnTriggerExit", a, b);
            _touching = touching;
        }

        internal static void Reset() => _touching.Clear();

        // To the scripts on each collider's object and on its Rigidbody's object.
        static void Send(string message, Collider a, Collider b)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                self.gameObject.SendMessage(message, other);
                var t = self.transform;
                while (t != null && t.GetComponent<Rigidbody>() == null) t = t.parent;
                if (t != null && t != self.transform) t.gameObject.SendMessage(message, other);
            }
        }

        internal static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s = 0, t = 0;
            const float eps = 1e-9f;
            if (a <= eps && e > eps) t = Math.Clamp(f / e, 0, 1);
            else if (a > eps)
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps) s = Math.Clamp(-c / a, 0, 1);
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > eps ? Math.Clamp((b * f - c * e) / denom, 0, 1) : 0;
                    t = (b * s + f) / e;
                    if (t < 0) { t = 0; s = Math.Clamp(-c / a, 0, 1); }
                    else if (t > 1) { t = 1; s = Math.Clamp((b - c) / a, 0, 1); }
                }
            }
            return Vector3.Distance(p1 + d1 * s, p2 + d2 * t);
        }
    }
}
