// Stand-in for Unity physics queries (colliders, layer masks, overlap and raycast): box colliders are tested as world-axis bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Unknown names get the next free index here, up to 32 layers, so NameToLayer and GetMask
        /// accept any name. Unity returns -1 for a layer not defined in the project.
        /// </summary>
        private static readonly Dictionary<string, int> Layers = new() { ["Default"] = 0 };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);

        public static int NameToLayer(string layerName) =>
            layerName == null ? -1
            : Layers.TryGetValue(layerName, out int layer) ? layer
            : Layers.Count >= 32 ? -1
            : Layers[layerName] = Layers.Count;
    }

    public enum QueryTriggerInteraction { Collide }

    public enum SimulationMode { FixedUpdate, Script }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public static SimulationMode simulationMode { get; set; }

        /// <summary>
        /// Does nothing here. In Unity it advances the physics simulation by step.
        /// </summary>
        public static void Simulate(float step) { }

        public static void SyncTransforms() { }

        /// <summary>
        /// The query box is widened to its world-axis bounds too, and queryTriggerInteraction is
        /// ignored. Overlaps with rotated boxes can therefore be reported where Unity's oriented
        /// test finds none.
        /// </summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 x = orientation * new Vector3(halfExtents.x, 0f, 0f);
            Vector3 y = orientation * new Vector3(0f, halfExtents.y, 0f);
            Vector3 z = orientation * new Vector3(0f, 0f, halfExtents.z);
            var extent = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            Vector3 min = center - extent, max = center + extent;
            int count = 0;
            foreach (var box in Candidates(layerMask))
            {
                if (count >= results.Length) break;
                Bounds(box, out Vector3 boxMin, out Vector3 boxMax);
                if (min.x <= boxMax.x && max.x >= boxMin.x && min.y <= boxMax.y && max.y >= boxMin.y &&
                    min.z <= boxMax.z && max.z >= boxMin.z)
                    results[count++] = box;
            }

            return count;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            float length = direction.magnitude;
            if (length < 1e-6f || results.Length == 0) return 0;
            Vector3 dir = direction / length;
            var hits = new List<RaycastHit>();
            foreach (var box in Candidates(layerMask))
            {
                Bounds(box, out Vector3 min, out Vector3 max);
                if (Slab(origin, dir, min, max, out float distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + dir * distance, distance = distance });
            }

            // Hits come back nearest first here. Unity does not order the results of
            // RaycastNonAlloc.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        private static IEnumerable<BoxCollider> Candidates(int layerMask)
        {
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy || go.layer < 0 || go.layer > 31 || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var component in go.Components)
                    if (component is BoxCollider box && !box.Destroyed)
                        yield return box;
            }
        }

        private static void Bounds(BoxCollider box, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = -min;
            Vector3 half = box.size * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y,
                    (i & 4) == 0 ? -half.z : half.z);
                Vector3 p = box.transform.TransformPoint(box.center + corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        private static bool Slab(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis), d = Axis(dir, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }

                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                float near = Math.Min(t1, t2);
                if (near > enter) enter = near;
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit) return false;
            }

            if (enter < 0f) return false;
            distance = enter;
            return true;
        }

        private static float Axis(Vector3 vector, int axis) => axis == 0 ? vector.x : axis == 1 ? vector.y : vector.z;
    }
}
