// Stand-in for UnityEngine's Camera (projection math from fieldOfView, Screen size and transform; Render draws nothing but sends the render messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> sAll = new List<Camera>();
        internal static Camera lastRendered;
        float mAspect = -1;

        public Camera() { sAll.Add(this); }

        public static Camera current { get; private set; }
        public static Camera main
        {
            get
            {
                sAll.RemoveAll(c => c == null);
                Camera first = null;
                foreach (Camera c in sAll)
                {
                    if (!c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                    if (IsMainTagged(c)) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                sAll.RemoveAll(c => c == null);
                return sAll.FindAll(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy).ToArray();
            }
        }
        public static int allCamerasCount => allCameras.Length;

        static bool IsMainTagged(Camera c) => c.gameObject.tag == "MainCamera";

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        /// <summary>
        /// pixelWidth and pixelHeight cover the whole target texture or screen and ignore rect,
        /// whereas Unity scales them by the camera's viewport rect; aspect, pixelRect and the
        /// screen/viewport conversions all carry this difference.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        public float aspect { get { return mAspect > 0 ? mAspect : pixelWidth / (float)Math.Max(1, pixelHeight); } set { mAspect = value; } }
        public void ResetAspect() { mAspect = -1; }

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        Vector3 ViewportToLocalDir(float vx, float vy)
        {
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3((vx * 2 - 1) * tanHalf * aspect, (vy * 2 - 1) * tanHalf, 1f);
        }

        public Ray ViewportPointToRay(Vector3 p)
        {
            Transform t = transform;
            if (orthographic)
            {
                Vector3 local = new Vector3((p.x * 2 - 1) * orthographicSize * aspect, (p.y * 2 - 1) * orthographicSize, nearClipPlane);
                return new Ray(t.position + t.rotation * local, t.rotation * Vector3.forward);
            }
            Vector3 dir = ViewportToLocalDir(p.x, p.y);
            return new Ray(t.position + t.rotation * (dir * nearClipPlane), t.rotation * dir);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
            if (orthographic) return new Vector3(l.x / (orthographicSize * aspect) * 0.5f + 0.5f, l.y / orthographicSize * 0.5f + 0.5f, l.z);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Math.Abs(l.z) < 1e-9f ? 1e-9f : l.z;
            return new Vector3(l.x / (z * tanHalf * aspect) * 0.5f + 0.5f, l.y / (z * tanHalf) * 0.5f + 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 local = orthographic
                ? new Vector3((p.x * 2 - 1) * orthographicSize * aspect, (p.y * 2 - 1) * orthographicSize, p.z)
                : ViewportToLocalDir(p.x, p.y) * p.z;
            return t.position + t.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));

        /// <summary>
        /// Draws nothing, unlike Unity, which renders the scene. It sends OnPreRender and then
        /// OnPostRender. Then, for each enabled MonoBehaviour, it looks for OnRenderImage starting
        /// at the most derived type and calls the first one found, passing a new blank
        /// RenderTexture with depth 24 and targetTexture. An exception thrown inside that call is
        /// rethrown unwrapped.
        /// </summary>
        public void Render()
        {
            Camera previous = current;
            current = this;
            lastRendered = this;
            try
            {
                GameObject go = gameObject;
                go.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
                var source = new RenderTexture(pixelWidth, pixelHeight, 24);
                object[] args = { source, targetTexture };
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb == null || !mb.enabled) continue;
                    for (Type ty = mb.GetType(); ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
                    {
                        MethodInfo m = ty.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                        if (m != null)
                        {
                            try { m.Invoke(mb, args); }
                            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                            break;
                        }
                    }
                }
            }
            finally { current = previous; }
        }
    }
}
