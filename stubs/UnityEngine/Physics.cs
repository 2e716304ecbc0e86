// Stand-in for the Unity engine: colliders as boxes along the world axes, bodies that fall and are pushed out
// of solid colliders, trigger and collision messages, and a navigation agent that walks straight to its goal.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics with world-aligned boxes: Step moves agents and falling bodies,
    /// pushes bodies out of solid colliders, then sends trigger and collision messages by comparing
    /// overlapping pairs with the last step.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider other;
        public ContactPoint[] contacts;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Extents => Vector3.zero;

        // From the object's position and scale; its rotation is left out.
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds
                {
                    center = transform.position + Vector3.Scale(s, Center),
                    extents = Vector3.Scale(new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)), Extents)
                };
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Extents => size / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 Extents => new Vector3(radius, radius, radius);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool freezeRotation;
        internal Vector3 angularVelocity;

        /// <summary>
        /// Force mode always scales by 0.02, Unity's default fixed time step, rather than by the
        /// current step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += force / mass * (mode == ForceMode.Force ? 0.02f : 1);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += torque / mass * (mode == ForceMode.Force ? 0.02f : 1);
        public void AddTorque(float x, float y, float z, ForceMode mode) => AddTorque(new Vector3(x, y, z), mode);
    }

    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination, nextPosition;
        public float speed = 3.5f, stoppingDistance;
        public bool autoBraking = true, updateRotation = true, updatePosition = true;

        // Straight at the destination along the ground, at full speed, until within the stopping distance.
        public Vector3 desiredVelocity
        {
            get
            {
                Vector3 d = destination - (updatePosition ? transform.position : nextPosition);
                d.y = 0;
                return enabled && d.magnitude > stoppingDistance ? d.normalized * speed : Vector3.zero;
            }
        }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching.Clear();

        static List<Collider> Colliders() => Engine.Scene().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static Rigidbody Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() is Rigidbody body)
                    return body;
            return null;
        }

        // How deep a lies in b, and the way out for a along the axis where that is least.
        static (float depth, Vector3 normal) Penetration(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            float x = e.x - Mathf.Abs(d.x), y = e.y - Mathf.Abs(d.y), z = e.z - Mathf.Abs(d.z);
            if (x <= y && x <= z)
                return (x, new Vector3(d.x < 0 ? -1 : 1, 0, 0));
            return y <= z ? (y, new Vector3(0, d.y < 0 ? -1 : 1, 0)) : (z, new Vector3(0, 0, d.z < 0 ? -1 : 1));
        }

        static Vector3 Closest(Bounds b, Vector3 p) => new Vector3(
            System.Math.Clamp(p.x, b.min.x, b.max.x), System.Math.Clamp(p.y, b.min.y, b.max.y), System.Math.Clamp(p.z, b.min.z, b.max.z));

        // Layer 2, Ignore Raycast, is left out as by the engine's default layer mask.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius) => Colliders().Any(c => c.gameObject.layer != 2 &&
            Enumerable.Range(0, 11).Any(i => Vector3.Distance(Vector3.Lerp(start, end, i / 10f), Closest(c.bounds, Vector3.Lerp(start, end, i / 10f))) <= radius));

        static void Tell(Collider to, string message, Collider other)
        {
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Send(b, message, other);
        }

        static void Collide(Collider to, Collider other, Vector3 normal)
        {
            ContactPoint contact = new ContactPoint { point = Closest(other.bounds, to.bounds.center), normal = normal };
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Send(b, "OnCollisionEnter", new Collision { other = other, contacts = new[] { contact } });
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            List<GameObject> scene = Engine.Scene();
            foreach (NavMeshAgent agent in scene.SelectMany(g => g.components.OfType<NavMeshAgent>()).Where(a => a.enabled && a.updatePosition).ToList())
                agent.transform.position += agent.desiredVelocity * dt;

            List<Collider> colliders = Colliders();
            foreach (Rigidbody body in scene.SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                body.velocity += new Vector3(0, -9.81f, 0) * dt;
                body.transform.position += body.velocity * dt;
                if (!body.freezeRotation)
                    body.transform.rotation = Quaternion.Euler(body.angularVelocity * (dt * 57.29578f)) * body.transform.rotation;
                foreach (Collider own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                    foreach (Collider other in colliders.Where(c => !c.isTrigger && Body(c) != body))
                    {
                        var (depth, normal) = Penetration(own.bounds, other.bounds);
                        if (depth <= 0)
                            continue;
                        body.transform.position += normal * depth;
                        float into = Vector3.Dot(body.velocity, normal);
                        if (into < 0)
                            body.velocity -= normal * into;
                        // Standing on it slows the body with the friction of the engine's default material, 0.6.
                        Vector3 slide = new Vector3(body.velocity.x, 0, body.velocity.z);
                        if (normal.y > 0)
                            body.velocity -= slide.magnitude > 0.6f * 9.81f * dt ? slide.normalized * (0.6f * 9.81f * dt) : slide;
                    }
            }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = Body(a), bodyB = Body(b);
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Trigger pairs pass here even when neither side has a Rigidbody, whereas
                    // Unity sends trigger messages only when one side has a body.
                    if ((bodyA != null && bodyA == bodyB) || (!trigger && bodyA == null && bodyB == null))
                        continue;
                    var (depth, normal) = Penetration(a.bounds, b.bounds);
                    if (depth <= (trigger ? 0 : -0.01f))
                        continue;
                    now.Add((a, b));
                    bool was = touching.Contains((a, b));
                    if (trigger)
                    {
                        Tell(a, was ? "OnTriggerStay" : "OnTriggerEnter", b);
                        Tell(b, was ? "OnTriggerStay" : "OnTriggerEnter", a);
                    }
                    else if (!was)
                    {
                        // Only OnCollisionEnter is sent; Unity also sends OnCollisionStay and
                        // OnCollisionExit, which never arrive here.
                        Collide(a, b, normal);
                        Collide(b, a, -normal);
                    }
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
            {
                Tell(a, "OnTriggerExit", b);
                Tell(b, "OnTriggerExit", a);
            }
            touching = now;
        }
    }
}
