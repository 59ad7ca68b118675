// Stands in for the game engine's physics (shared/engine.md, part Physics), plainly: forces and
// gravity move rigidbodies, axis-aligned boxes answer raycasts, report triggers and stop bodies.
// No inertia tensors, friction, joints or rotated boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public RigidbodyConstraints constraints;
        Vector3 force, torque;

        public void AddForce(Vector3 f) { force += f; }
        public void AddTorque(Vector3 t) { torque += t; }

        internal void Integrate(float dt)
        {
            // Gravity acts on every body here; Unity applies it only while the body's useGravity
            // is set, and this stub has no such switch.
            velocity += (Physics.gravity + force / mass) * dt;
            angularVelocity += torque / mass * dt;
            velocity *= Math.Max(0f, 1f - drag * dt);
            force = torque = Vector3.zero;
            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
            transform.position = transform.position + velocity * dt;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.gameObject.rigidbody) return t.gameObject.rigidbody;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            min = c - size * 0.5f;
            max = c + size * 0.5f;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : (collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform); } }
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<Tuple<Rigidbody, Collider>> contacts = new HashSet<Tuple<Rigidbody, Collider>>();
        static HashSet<Tuple<Rigidbody, Collider>> touching = new HashSet<Tuple<Rigidbody, Collider>>();

        static IEnumerable<Collider> Colliders()
        {
            return Engine.scene.Where(g => g.active && !g.destroyed).SelectMany(g => g.components).OfType<Collider>().Where(c => !c.destroyed).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            hit.distance = float.MaxValue;
            Vector3 d = direction.normalized;
            foreach (Collider c in Colliders())
            {
                Vector3 min, max;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Bounds(out min, out max)) continue;
                float enter = float.MinValue, exit = float.MaxValue;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                    float v = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
                    float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (Math.Abs(v) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > enter) { enter = t1; axis = i; }
                    exit = Math.Min(exit, t2);
                }
                if (miss || axis < 0 || enter < 0 || enter > exit || enter > distance || enter >= hit.distance) continue;
                hit.distance = enter;
                hit.point = origin + d * enter;
                float sign = -Math.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
                hit.normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                hit.collider = c;
            }
            return hit.collider != null;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 amin, amax, bmin, bmax;
            return a.Bounds(out amin, out amax) && b.Bounds(out bmin, out bmax)
                && amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            Collider[] all = Colliders().ToArray();
            Rigidbody[] bodies = Engine.scene.Where(g => g.active && !g.destroyed).Select(g => g.rigidbody)
                .Where(r => r && !Carried(r)).ToArray();
            HashSet<Tuple<Rigidbody, Collider>> nowTouching = new HashSet<Tuple<Rigidbody, Collider>>();
            HashSet<Tuple<Rigidbody, Collider>> nowContacts = new HashSet<Tuple<Rigidbody, Collider>>();
            foreach (Rigidbody body in bodies)
            {
                Vector3 before = body.velocity;
                body.Integrate(dt);
                Collider[] own = body.gameObject.GetComponentsInChildren<Collider>();
                foreach (Collider other in all)
                {
                    if (own.Contains(other) || other.attachedRigidbody == body) continue;
                    foreach (Collider mine in own)
                    {
                        if (mine.isTrigger || !mine.gameObject.active || !Overlap(mine, other)) continue;
                        Tuple<Rigidbody, Collider> pair = Tuple.Create(body, other);
                        if (other.isTrigger) { nowTouching.Add(pair); continue; }
                        if (mine.gameObject.layer == 11 || other.gameObject.layer == 11) continue;
                        PushOut(body, mine, other);
                        nowContacts.Add(pair);
                        if (!contacts.Contains(pair))
                        {
                            Rigidbody ob = other.attachedRigidbody;
                            Collision col = new Collision { relativeVelocity = before - (ob ? ob.velocity : Vector3.zero) };
                            // Only the moving body's object is told, and only on the first step of
                            // contact; Unity also sends OnCollisionEnter to the other object, and
                            // sends OnCollisionStay and OnCollisionExit, which never happen here.
                            body.gameObject.SendMessage("OnCollisionEnter", col, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
            contacts = nowContacts;
            foreach (Tuple<Rigidbody, Collider> pair in nowTouching)
                Trigger(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (Tuple<Rigidbody, Collider> pair in touching)
                if (!nowTouching.Contains(pair) && pair.Item1 && pair.Item2) Trigger(pair, "OnTriggerExit");
            touching = nowTouching;
        }

        // A rigidbody under another one is carried by it, as a joint would hold it.
        static bool Carried(Rigidbody r)
        {
            // Unity would simulate such a child body on its own, but here a carried body is left
            // out of Step, so it never integrates and only moves with its parent's transform.
            for (Transform t = r.transform.parent; t != null; t = t.parent)
                if (t.gameObject.rigidbody) return true;
            return false;
        }

        static void Trigger(Tuple<Rigidbody, Collider> pair, string message)
        {
            pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            Collider mine = pair.Item1.collider;
            if (pair.Item2) pair.Item2.gameObject.SendMessage(message, mine, SendMessageOptions.DontRequireReceiver);
        }

        // Moves the body out of the box along the axis of least overlap and stops it on that axis.
        static void PushOut(Rigidbody body, Collider mine, Collider other)
        {
            Vector3 amin, amax, bmin, bmax;
            mine.Bounds(out amin, out amax);
            other.Bounds(out bmin, out bmax);
            float[] over = { Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x), Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y), Math.Min(amax.z, bmax.z) - Math.Max(amin.z, bmin.z) };
            int axis = over[0] < over[1] ? (over[0] < over[2] ? 0 : 2) : (over[1] < over[2] ? 1 : 2);
            Vector3 ac = (amin + amax) * 0.5f, bc = (bmin + bmax) * 0.5f;
            float side = Math.Sign(axis == 0 ? ac.x - bc.x : axis == 1 ? ac.y - bc.y : ac.z - bc.z);
            if (side == 0) side = 1;
            Vector3 push = Vector3.zero, v = body.velocity;
            if (axis == 0) { push.x = side * over[0]; if (v.x * side < 0) v.x = 0; }
            if (axis == 1) { push.y = side * over[1]; if (v.y * side < 0) v.y = 0; }
            if (axis == 2) { push.z = side * over[2]; if (v.z * side < 0) v.z = 0; }
            body.velocity = v;
            body.transform.position = body.transform.position + push;
        }
    }
}
