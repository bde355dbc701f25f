// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, LineRenderer:
// state holders with Unity's material-instance rules (material/materials copy the
// shared materials once per renderer) and world bounds from the mesh or points.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        UseProxyVolume = 2
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        BlendProbesAndSkybox = 2,
        Simple = 3
    }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum LineTextureMode
    {
        Stretch = 0,
        Tile = 1
    }

    public class Renderer : Component
    {
        internal bool m_Enabled = true;
        internal Material[] m_Materials = new Material[0];

        internal override bool SelfEnabled { get { return m_Enabled; } }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if ((object)m_GameObject != null) EngineLoop.UpdateActivation(this);
            }
        }

        /// <summary>
        /// These render options are only stored; nothing in this stub draws or casts shadows with
        /// them.
        /// </summary>
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }

        // Inside the frustum of an enabled camera that draws its layer.
        public bool isVisible
        {
            // Worked out on each read from the current camera frusta and culling masks, ignoring
            // occlusion and shadow casting; Unity instead reports whether the renderer was drawn
            // in the last rendering, scene view cameras and shadows included.
            get
            {
                if (!m_On) return false;
                Bounds b = bounds;
                foreach (Camera c in Camera.allCameras)
                {
                    if ((c.cullingMask & (1 << gameObject.layer)) != 0 && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(c), b)) return true;
                }
                return false;
            }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[] { value };
                else m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // The first material, made this renderer's own copy on first access.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null || ReferenceEquals(m.m_Owner, this)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.m_Owner = this;
            m_Materials[i] = copy;
            return copy;
        }

        // World bounds; a renderer without geometry has an empty box at its position.
        public Bounds bounds { get { return LocalToWorld(LocalBounds(), transform.localToWorldMatrix); } }

        internal virtual Bounds LocalBounds() { return new Bounds(); }

        internal static Bounds LocalToWorld(Bounds b, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(b.center), e = b.extents;
            Vector3 x = m.MultiplyVector(new Vector3(e.x, 0f, 0f)), y = m.MultiplyVector(new Vector3(0f, e.y, 0f)), z = m.MultiplyVector(new Vector3(0f, 0f, e.z));
            Vector3 ext = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(c, ext * 2f);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds();
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Bounds m_LocalBounds;
        bool m_HasLocalBounds;

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        /// <summary>
        /// Only stored: the bounds never follow the bones, whereas Unity recomputes the skinned
        /// bounds every frame when this is on.
        /// </summary>
        public bool updateWhenOffscreen { get; set; }

        public Bounds localBounds
        {
            get { return m_HasLocalBounds || sharedMesh == null ? m_LocalBounds : sharedMesh.bounds; }
            set
            {
                m_LocalBounds = value;
                m_HasLocalBounds = true;
            }
        }

        internal override Bounds LocalBounds() { return localBounds; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // This filter's own mesh: a copy of the shared one on first access (a new one if none).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || !ReferenceEquals(m_Mesh.m_Owner, this))
                {
                    m_Mesh = m_Mesh != null ? (Mesh)m_Mesh.CloneAsset() : new Mesh();
                    m_Mesh.m_Owner = this;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null) value.m_Owner = this;
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public LineTextureMode textureMode { get; set; }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        [Obsolete("Use positionCount instead")]
        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        // Sets the first positionCount points (the count does not change).
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        internal override Bounds LocalBounds()
        {
            if (m_Positions.Length == 0) return new Bounds();
            Matrix4x4 toLocal = useWorldSpace ? transform.worldToLocalMatrix : Matrix4x4.identity;
            Bounds b = new Bounds(toLocal.MultiplyPoint3x4(m_Positions[0]), Vector3.zero);
            foreach (Vector3 p in m_Positions) b.Encapsulate(toLocal.MultiplyPoint3x4(p));
            return b;
        }
    }
}
