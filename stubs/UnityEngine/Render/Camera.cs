// Stand-in for UnityEngine.Camera: projection state and the real point/ray conversions (OpenGL
// conventions, as Unity). Render draws nothing: it clears the target texture (or the screen buffer
// ReadPixels reads) to the background colour between the render callbacks, the last of them the
// camera's scripts' OnPostRender.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        static readonly List<Camera> s_Enabled = new List<Camera>();
        static Camera s_Current;

        float m_FieldOfView = 60f;
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        float m_Near = 0.3f;
        float m_Far = 1000f;
        float m_Aspect = -1f;           // < 0: from the pixel rect
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        float m_Depth;
        /// <summary>
        /// Stored and returned but never read: Render culls nothing by layer, while Unity uses this
        /// mask to choose which layers a camera draws.
        /// </summary>
        int m_CullingMask = -1;
        CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        RenderTexture m_TargetTexture;

        void OnEnable() { s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
        public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }

        // The viewport rect in pixels of the target (the target texture or the screen).
        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                Rect r = m_Rect;
                float x0 = Mathf.Clamp01(r.xMin), x1 = Mathf.Clamp01(r.xMax), y0 = Mathf.Clamp01(r.yMin), y1 = Mathf.Clamp01(r.yMax);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
            set
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        // First enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_Enabled)
                {
                    if (c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera current { get { return s_Current; } }
        public static Camera[] allCameras { get { return s_Enabled.ToArray(); } }
        public static int allCamerasCount { get { return s_Enabled.Count; } }

        // View space looks down -Z; the transform's scale is ignored.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Transform t = transform;
                Matrix4x4 camToWorld = Matrix4x4.TRS(t.position, t.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * camToWorld.inverse;
            }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (!m_Orthographic) return Matrix4x4.Perspective(m_FieldOfView, aspect, m_Near, m_Far);
                float h = m_OrthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, m_Near, m_Far);
            }
        }

        // x, y in 0..1 over the viewport; z: the distance in front of the camera in world units.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = Mathf.Abs(clip.w) > 1e-7f ? clip.w : 1e-7f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, d = position.z;
            Vector3 v;
            if (m_Orthographic)
            {
                v = new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, -d);
            }
            else
            {
                float th = Mathf.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
                v = new Vector3(nx * th * aspect * d, ny * th * d, -d);
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(v);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        // From the near plane through the point (perspective: away from the camera; orthographic: forward).
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_Near));
            Vector3 dir = m_Orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        public void Render()
        {
            s_Current = this;
            try
            {
                if (onPreCull != null) onPreCull(this);
                if (onPreRender != null) onPreRender(this);
                // Skybox clears to the background colour exactly as SolidColor does, where Unity
                // draws the sky material instead. Depth and Nothing leave the target's colours
                // unchanged.
                if (m_ClearFlags == CameraClearFlags.Skybox || m_ClearFlags == CameraClearFlags.SolidColor)
                {
                    if (m_TargetTexture != null) m_TargetTexture.Fill(m_BackgroundColor);
                    else RenderTexture.ClearScreen(m_BackgroundColor);
                }
                if (onPostRender != null) onPostRender(this);
                // Only OnPostRender is sent to the camera's scripts. Unity also calls their
                // OnPreCull and OnPreRender, which this stub never sends.
                gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
            }
            finally
            {
                s_Current = null;
            }
        }

        // The frame's rendering (EngineLoop, after LateUpdate): the enabled cameras by depth.
        internal static void RenderAll()
        {
            List<Camera> cams = new List<Camera>(s_Enabled);
            cams.Sort((a, b) => a.m_Depth.CompareTo(b.m_Depth));
            foreach (Camera c in cams)
            {
                if (c.m_On && !c.m_Destroyed) c.Render();
            }
        }
    }
}
