// Stand-in for the Unity engine's 2D physics, plainly: an impulse changes a Rigidbody2D's velocity at
// once, and forces, gravity and drag are integrated on each fixed step; ray, circle and overlap
// queries are computed against the enabled box and circle colliders of the scene. No contacts are
// solved: the host calls the collision and trigger callbacks.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// The inertia here stays at 1 unless set, whereas Unity works it out from the mass and the
        /// attached colliders.
        /// </summary>
        public float mass = 1f, drag, angularDrag = 0.05f, gravityScale = 1f, inertia = 1f;
        public Vector2 centerOfMass;
        public RigidbodyConstraints2D constraints;
        Vector2 _force;
        float _torque;

        public Vector2 velocity { get; set; }
        /// <summary>Degrees a second, counter-clockwise.</summary>
        public float angularVelocity { get; set; }
        public Vector2 position => transform.position;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force) _force += force; else velocity += force / mass;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force) _torque += torque; else angularVelocity += torque / inertia * Mathf.Rad2Deg;
        }

        internal void Step(float dt)
        {
            Vector2 force = _force;
            float torque = _torque;
            _force = Vector2.zero;
            _torque = 0;
            if ((constraints & RigidbodyConstraints2D.FreezeAll) == RigidbodyConstraints2D.FreezeAll)
            {
                velocity = Vector2.zero;
                angularVelocity = 0;
                return;
            }
            Vector2 v = velocity + (force / mass + Physics2D.gravity * gravityScale) * dt;
            v *= 1f / (1f + dt * drag);
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            velocity = v;
            float w = 0;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
                w = (angularVelocity + torque * dt / inertia * Mathf.Rad2Deg) / (1f + dt * angularDrag);
            angularVelocity = w;
            transform.position += (Vector3)(v * dt);
            if (w != 0) transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z + w * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 AxisX => transform.rotation * new Vector3(1, 0, 0);
        internal Vector2 AxisY => transform.rotation * new Vector3(0, 1, 0);

        public Bounds bounds
        {
            get
            {
                Vector2 e = Extents();
                return new Bounds(Center, new Vector3(e.x * 2, e.y * 2, 0));
            }
        }

        /// <summary>The point of the collider nearest to the position; the position itself when inside.</summary>
        public Vector2 ClosestPoint(Vector2 position) => Closest(position);

        /// <summary>
        /// This overlap is computed from the current shapes at the moment of the call, whereas
        /// Unity reports contacts found in the last physics step. The layer mask defaults to -1,
        /// which covers all layers.
        /// </summary>
        public bool IsTouchingLayers(int layerMask = -1) =>
            Physics2D.Colliders(layerMask).Any(other => other != this && Physics2D.Overlap(this, other));

        internal abstract Vector2 Extents();
        internal abstract Vector2 Closest(Vector2 p);
        /// <summary>Distance along the unit direction to the shape, zero from inside, negative when missed.</summary>
        internal abstract float Cast(Vector2 origin, Vector2 direction);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 Half
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2);
            }
        }

        internal override Vector2 Extents()
        {
            Vector2 h = Half, ax = AxisX, ay = AxisY;
            return new Vector2(Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y, Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y);
        }

        internal Vector2 ToLocal(Vector2 p)
        {
            Vector2 d = p - Center;
            return new Vector2(Dot(d, AxisX), Dot(d, AxisY));
        }

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 local = ToLocal(p), h = Half;
            local = new Vector2(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y));
            return Center + AxisX * local.x + AxisY * local.y;
        }

        internal override float Cast(Vector2 origin, Vector2 direction)
        {
            Vector2 o = ToLocal(origin), d = new Vector2(Dot(direction, AxisX), Dot(direction, AxisY)), h = Half;
            float near = 0, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, ha = axis == 0 ? h.x : h.y;
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < -ha || oa > ha) return -1;
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return -1;
            }
            return near;
        }

        internal Vector2[] Corners()
        {
            Vector2 h = Half, c = Center, x = AxisX * h.x, y = AxisY * h.y;
            return new[] { c + x + y, c + x - y, c - x + y, c - x - y };
        }

        static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float Radius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
        internal override Vector2 Extents() => new Vector2(Radius, Radius);

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 d = p - Center;
            return d.magnitude <= Radius ? p : Center + d.normalized * Radius;
        }

        internal override float Cast(Vector2 origin, Vector2 direction)
        {
            Vector2 m = origin - Center;
            float c = m.sqrMagnitude - Radius * Radius;
            if (c <= 0) return 0;
            float b = m.x * direction.x + m.y * direction.y, disc = b * b - c;
            if (b > 0 || disc < 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public sealed class Collision2D
    {
        public Collision2D(Collider2D other) { collider = other; }
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static int velocityIterations = 8;

        internal static Collider2D[] Colliders(int layerMask) => Host.Live(typeof(Collider2D)).Cast<Collider2D>()
            .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                float d = c.Cast(origin, dir);
                if (d >= 0 && d <= distance && (hit.collider == null || d < hit.distance))
                    hit = new RaycastHit2D { collider = c, distance = d, point = origin + dir * d };
            }
            return hit;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth) =>
            Colliders(layerMask).FirstOrDefault(c => c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth
                && (c.Closest(point) - point).magnitude <= radius);

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return (b.Closest(ca.Center) - ca.Center).magnitude <= ca.Radius;
            if (b is CircleCollider2D cb) return (a.Closest(cb.Center) - cb.Center).magnitude <= cb.Radius;
            var boxA = (BoxCollider2D)a;
            var boxB = (BoxCollider2D)b;
            Vector2[] pa = boxA.Corners(), pb = boxB.Corners();
            foreach (var axis in new[] { boxA.AxisX, boxA.AxisY, boxB.AxisX, boxB.AxisY })
            {
                float minA = pa.Min(p => p.x * axis.x + p.y * axis.y), maxA = pa.Max(p => p.x * axis.x + p.y * axis.y);
                float minB = pb.Min(p => p.x * axis.x + p.y * axis.y), maxB = pb.Max(p => p.x * axis.x + p.y * axis.y);
                if (maxA < minB || maxB < minA) return false;
            }
            return true;
        }
    }

    public enum JointLimitState2D { Inactive, LowerLimit, UpperLimit, EqualLimits }

    [Serializable]
    public struct JointAngleLimits2D
    {
        public float min, max;
    }

    /// <summary>
    /// Joints here only hold settings and never move or constrain a body, whereas Unity's joints
    /// act on the bodies during the physics step.
    /// </summary>
    public abstract class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public sealed class HingeJoint2D : Joint2D
    {
        public JointAngleLimits2D limits;

        /// <summary>The body's rotation relative to its parent, in degrees between -180 and 180.</summary>
        public float jointAngle
        {
            get
            {
                // Unlike Unity, which measures from the connected body against the reference
                // angle, this reads the transform parent's rotation; connectedBody is not used.
                float parent = transform.parent == null ? 0 : transform.parent.eulerAngles.z;
                float angle = (transform.eulerAngles.z - parent) % 360f;
                return angle > 180 ? angle - 360 : angle <= -180 ? angle + 360 : angle;
            }
        }

        public JointLimitState2D limitState =>
            limits.min == limits.max ? JointLimitState2D.EqualLimits
            : jointAngle <= limits.min ? JointLimitState2D.LowerLimit
            : jointAngle >= limits.max ? JointLimitState2D.UpperLimit
            : JointLimitState2D.Inactive;
    }

    public sealed class SliderJoint2D : Joint2D
    {
        public float angle;
    }

    public class Collider : Component { }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center, size;
    }
}
