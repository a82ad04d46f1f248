// Stand-in for Unity's rendering (Camera, Graphics, Mesh, Material, Shader, ParticleSystem, Canvas and
// UnityEngine.Rendering): no render pipeline, a plain perspective camera over the Screen size, Graphics.DrawMesh
// records each draw of the frame, Shader.Find finds only the shaders the host registered. Unity is not on these machines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Action<Camera> onPreCull;
        /// <summary>
        /// Matches on the GameObject name "Main Camera", whereas Unity picks the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Array.Find(FindObjectsByType<Camera>(), c => c.enabled && c.gameObject.name == "Main Camera");
        public float fieldOfView { get; set; } = 60f;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = Screen.height * 0.5f / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) *
                          Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float depth = Mathf.Abs(view.z) < 1e-5f ? 1e-5f : view.z;
            return new Vector3(Screen.width * 0.5f + view.x / depth * scale, Screen.height * 0.5f + view.y / depth * scale, view.z);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        /// <summary>
        /// Both do nothing here, while Unity recomputes the mesh's bounds and normals.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> Registered = new();
        private static readonly Dictionary<string, int> Ids = new();

        public static void Register(string shaderName) => Registered[shaderName] = new Shader { name = shaderName };
        public static Shader Find(string shaderName) => Registered.GetValueOrDefault(shaderName);

        public static int PropertyToID(string propertyName) =>
            Ids.TryGetValue(propertyName, out int id) ? id : Ids[propertyName] = Ids.Count + 1;
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> _colors = new();
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
    }

    public static class Graphics
    {
        public static readonly List<(Mesh Mesh, Matrix4x4 Matrix, Material Material)> DrawnThisFrame = new();

        /// <summary>
        /// Only records mesh, matrix and material, ignoring the other arguments, while Unity queues
        /// the mesh for rendering.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera,
            int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows, bool useLightProbes) =>
            DrawnThisFrame.Add((mesh, matrix, material));
    }

    public class ParticleSystem : Component
    {
        public int EmittedCount { get; private set; }
        public void Emit(int count) => EmittedCount += count;
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, List<Camera>> beginContextRendering;
    }

    public static class GraphicsSettings
    {
        /// <summary>
        /// Always null here, which in Unity means the built-in render pipeline.
        /// </summary>
        public static object currentRenderPipeline => null;
    }

    public class Volume : Behaviour
    {
    }
}
