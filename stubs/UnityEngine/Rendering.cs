// Stand-in for Unity's rendering types (UnityEngine): Camera, Light, Material, renderers, Projector,
// LOD, Gradient, QualitySettings, RenderSettings, Gizmos. Plain data except the camera projection
// and material properties by name. Written from the game's callers; not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        // The first enabled Camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.objects)
                    if (!g.destroyed && g.activeInHierarchy && g.tag == "MainCamera")
                        foreach (Component c in g.components)
                            if (c is Camera cam && !c.destroyed && cam.enabled) return cam;
                return null;
            }
        }

        // Perspective projection over the whole screen: x, y in pixels from the bottom-left,
        // z the distance along the camera's forward; fieldOfView is the vertical angle.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            // Uses the whole screen's size and aspect here, whereas Unity projects through the
            // camera's own pixel rect, which can cover only part of the screen.
            float aspect = (float)Screen.width / Screen.height;
            float x = v.x * f / (aspect * v.z), y = v.y * f / v.z;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, v.z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        /// <summary>Host side: an empty material (in Unity one is made from a shader).</summary>
        public Material() { name = "New Material"; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        // A colour the material does not have reads as (0, 0, 0, 0).
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetColor(string property, Color value) => colors[property] = value;

        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 GetTextureOffset(string property) => offsets.TryGetValue(property, out Vector2 o) ? o : Vector2.zero;
        public void SetTextureOffset(string property, Vector2 value) => offsets[property] = value;
    }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
        // The first read copies the shared material into this renderer's own instance.
        public Material material
        {
            get
            {
                if (!instanced && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
        internal override void OnCloned() { instanced = false; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds");
            else positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index >= 0 && index < positions.Length) return positions[index];
            Debug.LogError("LineRenderer.GetPosition index out of bounds");
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Empty here, whereas Unity's Projector projects a material onto nearby surfaces.
    /// </summary>
    public class Projector : Behaviour { }
    /// <summary>
    /// Empty here, with no LOD levels to set or read, unlike Unity's LODGroup.
    /// </summary>
    public class LODGroup : Component { }
    public struct LOD { }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] keys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])keys.Clone();
            set => keys = (GradientColorKey[])value.Clone();
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public static class QualitySettings
    {
        static QualitySettings() { Defaults(); Host.Resets += Defaults; }
        static void Defaults() { shadows = ShadowQuality.All; shadowResolution = ShadowResolution.High; shadowDistance = 150f; masterTextureLimit = 0; }
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static float shadowDistance { get; set; }
        public static int masterTextureLimit { get; set; }
    }

    public static class RenderSettings
    {
        static RenderSettings() { Defaults(); Host.Resets += Defaults; }
        static void Defaults()
        {
            fog = false; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f;
            ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Color ambientSkyColor { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Both draw nothing in this stub, whereas Unity renders them as gizmos in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
