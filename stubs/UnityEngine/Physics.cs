// Stand-in for the Unity engine: Physics.RaycastAll as a real ray test against the axis-aligned boxes of
// the enabled BoxColliders of active objects (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics
    {
        // Hits sorted by distance; a box that contains the origin is not hit (as in Unity).
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len == 0f)
                return hits.ToArray();
            Vector3 dir = direction / len;

            foreach (GameObject go in EngineHost.s_objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_components)
                {
                    BoxCollider box = c as BoxCollider;
                    if (box == null || !box.enabled || !box.IsAlive)
                        continue;
                    Vector3 scale = box.transform.lossyScale;
                    Vector3 center = box.transform.position + Vector3.Scale(box.center, scale);
                    Vector3 half = new Vector3(Math.Abs(scale.x * box.size.x), Math.Abs(scale.y * box.size.y), Math.Abs(scale.z * box.size.z)) * 0.5f;
                    float t;
                    if (Intersect(origin - center, dir, half, out t))
                        hits.Add(new RaycastHit { collider = box, distance = t, point = origin + dir * t });
                }
            }
            // The hits are sorted nearest first here, whereas Unity gives RaycastAll results in no
            // guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test of the half-line p + t d (t >= 0) against the box [-h, h], p relative to the box centre.
        private static bool Intersect(Vector3 p, Vector3 d, Vector3 h, out float hit)
        {
            hit = 0f;
            if (Math.Abs(p.x) <= h.x && Math.Abs(p.y) <= h.y && Math.Abs(p.z) <= h.z)
                return false;
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? p.x : axis == 1 ? p.y : p.z;
                float v = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float e = axis == 0 ? h.x : axis == 1 ? h.y : h.z;
                if (Math.Abs(v) < 1e-9f)
                {
                    if (o < -e || o > e)
                        return false;
                    continue;
                }
                float t1 = (-e - o) / v;
                float t2 = (e - o) / v;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                    return false;
            }
            hit = tMin;
            return true;
        }
    }
}
