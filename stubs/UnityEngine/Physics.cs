// Stand-in for Unity's colliders and Physics.RaycastAll (Unity engine API, not available here): rays hit the axis-aligned boxes of the BoxColliders in the loaded scenes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // The box in world space, turned with nothing: scaled by the transforms above it and moved to the transform's position.
        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
                scale = Vector3.Scale(scale, t.localScale);
            Vector3 c = transform.position + Vector3.Scale(center, scale);
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            min = c - half;
            max = c + half;
        }
    }

    /// <summary>
    /// Holds no contact data, unlike Unity's Collision, which gives the contacts, the other
    /// collider and the relative velocity.
    /// </summary>
    public class Collision { }

    public class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[][] _Paths = new Vector2[0][];
        public int pathCount => _Paths.Length;
        public Vector2[] points { get => GetPath(0); set => SetPath(0, value); }
        public Vector2[] GetPath(int index) => (Vector2[])_Paths[index].Clone();
        public void SetPath(int index, Vector2[] points)
        {
            Vector2[][] p = new Vector2[Math.Max(_Paths.Length, index + 1)][];
            Array.Copy(_Paths, p, _Paths.Length);
            for (int i = _Paths.Length; i < p.Length; ++i)
                p[i] = new Vector2[0];
            p[index] = (Vector2[])points.Clone();
            _Paths = p;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            // Only the scenes counted by sceneCount are searched, so a BoxCollider on an object
            // moved to DontDestroyOnLoad is never hit here, while Unity's raycasts do hit it.
            for (int s = 0; s < SceneManager.sceneCount; ++s)
            {
                Scene scene = SceneManager.GetSceneAt(s);
                if (!scene.isLoaded)
                    continue;
                foreach (GameObject root in scene.GetRootGameObjects())
                {
                    foreach (BoxCollider box in root.GetComponentsInChildren<BoxCollider>())
                    {
                        if (!box.enabled || box.gameObject.layer == IgnoreRaycastLayer)
                            continue;
                        box.WorldBox(out Vector3 min, out Vector3 max);
                        if (Enter(origin, dir, min, max, out float t) && t <= maxDistance)
                            hits.Add(new RaycastHit { point = origin + dir * t, distance = t, collider = box });
                    }
                }
            }
            return hits.ToArray();
        }

        // Slab test; a ray that starts inside the box does not hit it, as in Unity.
        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            tEnter = 0f;
            for (int i = 0; i < 3; ++i)
            {
                float oi = i == 0 ? o.x : (i == 1 ? o.y : o.z);
                float di = i == 0 ? d.x : (i == 1 ? d.y : d.z);
                float lo = i == 0 ? min.x : (i == 1 ? min.y : min.z);
                float hi = i == 0 ? max.x : (i == 1 ? max.y : max.z);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            tEnter = near;
            return near <= far && near >= 0f;
        }
    }
}
