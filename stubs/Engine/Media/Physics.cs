// Stand-in for UnityEngine's Renderer, MeshRenderer, MeshFilter, Collider, BoxCollider, RaycastHit and Physics.Raycast (ray against oriented boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mShared = new Material[0];
        int mInstancedFor;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// In Unity, isVisible means some camera currently renders the object; this stub only
        /// checks enabled and that the object is active in the hierarchy, and no culling takes
        /// place.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return mShared.Length > 0 ? mShared[0] : null; }
            set { var m = mShared.Length == 0 ? new Material[1] : (Material[])mShared.Clone(); m[0] = value; mShared = m; mInstancedFor = 0; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])mShared.Clone(); }
            set { mShared = value != null ? (Material[])value.Clone() : new Material[0]; mInstancedFor = 0; }
        }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        void Instance()
        {
            if (mInstancedFor == m_InstanceID) return;
            var m = new Material[mShared.Length];
            for (int i = 0; i < m.Length; i++)
                m[i] = mShared[i] != null ? new Material(mShared[i]) { name = mShared[i].name + " (Instance)" } : null;
            mShared = m;
            mInstancedFor = m_InstanceID;
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBounds(transform, local.center, local.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's mesh getter instantiates a copy of the shared mesh on first access; this stub
        /// hands back the shared mesh itself, so edits made through mesh reach every user of that
        /// mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Collider : Component
    {
        static readonly List<Collider> sAll = new List<Collider>();
        static readonly HashSet<object> sKnown = new HashSet<object>(ReferenceEqualityComparer.Instance);
        static int sSyncedFrame = -1;
        public Collider() { Track(this); }

        static void Track(Collider c) { if (sKnown.Add(c)) sAll.Add(c); }

        internal static Collider[] All()
        {
            if (sSyncedFrame != Time.frameCount)
            {
                sSyncedFrame = Time.frameCount;
                foreach (Collider c in FindObjectsOfType<Collider>()) Track(c);
            }
            sAll.RemoveAll(c => { if (c != null) return false; sKnown.Remove(c); return true; });
            return sAll.ToArray();
        }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// The base collider reports a zero-size box at the transform position here, whereas
        /// Unity's bounds enclose the collider's actual shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// A collider class that does not override this is never hit by raycasts in this stub,
        /// whereas Unity tests every collider shape.
        /// </summary>
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Intersect(ray, maxDistance, out hitInfo);
        public Vector3 ClosestPointOnBounds(Vector3 p) { Bounds b = bounds; return Vector3.Min(Vector3.Max(p, b.min), b.max); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Physics.WorldBounds(transform, center, size);

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Transform t = transform;
            Vector3 s = t.lossyScale;
            if (Math.Abs(s.x) < 1e-9f || Math.Abs(s.y) < 1e-9f || Math.Abs(s.z) < 1e-9f) return false;
            Quaternion inv = Quaternion.Inverse(t.rotation);
            Vector3 o = inv * (ray.origin - t.position), d = inv * ray.direction;
            o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z);
            d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            Vector3 mn = center - size * 0.5f, mx = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                float sg = -1;
                if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; sg = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || axis < 0 || tmin > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            n = (t.rotation * new Vector3(n.x / s.x, n.y / s.y, n.z / s.z)).normalized;
            hit = new RaycastHit(ray.GetPoint(tmin), n, tmin, this);
            return true;
        }
    }

    public struct RaycastHit
    {
        Collider mCollider;
        public RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider) { this.point = point; this.normal = normal; this.distance = distance; mCollider = collider; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => mCollider;
        public Transform transform => mCollider != null ? mCollider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            Vector3 c = t.position + r * Vector3.Scale(center, s);
            Vector3 e = Vector3.Scale(size * 0.5f, s);
            Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }

        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, bool all)
        {
            var hits = new List<RaycastHit>();
            RaycastHit best = new RaycastHit();
            bool found = false;
            foreach (Collider c in Collider.All())
            {
                if (c == null || !c.enabled || (c.isTrigger && !queriesHitTriggers)) continue;
                GameObject go = c.gameObject;
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                RaycastHit h;
                if (!c.Intersect(ray, maxDistance, out h)) continue;
                if (all) hits.Add(h);
                else if (!found || h.distance < best.distance) { best = h; found = true; }
            }
            if (found) hits.Add(best);
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var h = Cast(ray, maxDistance, layerMask, false);
            hitInfo = h.Count > 0 ? h[0] : new RaycastHit();
            return h.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), maxDistance, layerMask);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var h = Cast(ray, maxDistance, layerMask, true);
            // Unity does not guarantee the order of RaycastAll results, but this stub always sorts
            // them nearest first.
            h.Sort((a, b) => a.distance.CompareTo(b.distance));
            return h.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
    }
}
