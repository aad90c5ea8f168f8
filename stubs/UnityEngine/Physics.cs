// Stand-in for the game engine (UnityEngine): box physics, rigidbodies, cameras and lights. Every
// collider is the axis-aligned box of its transform. Written for this project from how src/ uses
// the engine; not the engine itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    /// <summary>
    /// Colliders are axis-aligned boxes sized by the transform's scale. Rigidbodies only land on
    /// the highest box top below them and meet no walls. Raycasts and overlap tests run over the
    /// boxes of live objects, filtered by layer.
    /// </summary>
    public class Collider : Component
    {
        internal Vector3 Min => transform.position - Half;
        internal Vector3 Max => transform.position + Half;
        Vector3 Half { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) / 2; } }

        internal bool AboveOrBelow(Vector3 p) => p.x >= Min.x && p.x <= Max.x && p.z >= Min.z && p.z <= Max.z;
    }

    public class MeshCollider : Collider
    {
        public LayerMask excludeLayers;
        public LayerMask includeLayers;
    }

    public enum ForceMode { Force }

    public class Rigidbody : Component
    {
        internal Vector3 force;
        public Vector3 velocity;
        public float drag;
        public bool useGravity = true;
        public bool freezeRotation;

        /// <summary>
        /// The mode is ignored and no mass divides the force, so it acts like Unity's
        /// ForceMode.Force on a body of mass 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => this.force += force;
    }

    public static class Physics
    {
        const float Gravity = 9.81f, Skin = 1e-3f;

        internal static IEnumerable<Collider> Colliders(int layerMask = ~0) =>
            Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, ~0);

        /// <summary>The nearest box the ray enters within maxDistance; a ray starting on a box's surface hits it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in Colliders(layerMask))
            {
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                Vector3 min = c.Min, max = c.Max;
                bool missed = false;
                foreach ((float o, float dir, float lo, float hi) in new[] { (origin.x, d.x, min.x, max.x), (origin.y, d.y, min.y, max.y), (origin.z, d.z, min.z, max.z) })
                {
                    if (Mathf.Abs(dir) < 1e-8f)
                    {
                        if (o < lo - Skin || o > hi + Skin) missed = true;
                        continue;
                    }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (missed || enter > exit || enter < -Skin || enter > maxDistance || enter >= best) continue;
                best = enter;
                hitInfo = new RaycastHit { collider = c, point = origin + d * Math.Max(enter, 0) };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders().Where(c =>
        {
            Vector3 min = c.Min, max = c.Max;
            var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
            return (closest - position).magnitude <= radius;
        }).ToArray();

        /// <summary>The highest top of a box under p that is not part of the given hierarchy.</summary>
        internal static float? FloorBelow(Vector3 p, float reach, Func<Collider, bool> ignore)
        {
            float? top = null;
            foreach (Collider c in Colliders().Where(c => !ignore(c) && c.AboveOrBelow(p) && c.Min.y <= p.y && c.Max.y <= p.y + reach))
                top = Math.Max(top ?? float.NegativeInfinity, c.Max.y);
            return top;
        }

        /// <summary>Moves rigidbodies by their velocity, then applies forces, gravity and drag; agents walk on.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                Transform root = rb.transform;
                Vector3 before = root.position, p = before + rb.velocity * dt;
                float? floor = FloorBelow(new Vector3(p.x, before.y, p.z), Skin, c => c.transform.root == root.root);
                bool grounded = floor.HasValue && p.y <= floor.Value + Skin;
                if (grounded) p.y = Math.Max(p.y, floor.Value);
                Vector3 v = rb.velocity + rb.force * dt;
                if (rb.useGravity) v.y -= Gravity * dt;
                v /= 1 + rb.drag * dt;
                if (grounded && v.y < 0) v.y = 0;
                rb.velocity = v;
                rb.force = Vector3.zero;
                root.position = p;
            }
            foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>().Where(a => a.IsLive).ToList())
                agent.Walk(dt);
        }
    }

    public class Camera : Behaviour
    {
        internal float fieldOfView = 60;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>A perspective ray through the screen point; the screen centre gives the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((pos.x / Screen.width * 2 - 1) * tan * aspect, (pos.y / Screen.height * 2 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = new Color(1, 1, 1);
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
