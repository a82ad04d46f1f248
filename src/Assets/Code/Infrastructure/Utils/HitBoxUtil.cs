/*
 * Draws temporary boxes through a shared static list that expires each box by unscaled time.
 * Before the first scene loads, Initialize builds a unit cube mesh once and hooks both the
 * scriptable pipeline's per-frame callback and the built-in camera pre-cull callback. DrawBox and
 * DrawBoxCollider queue a transform matrix, a material and an expiry time. On every render
 * callback, RenderHitboxes removes expired boxes and submits the rest with Graphics.DrawMesh,
 * which lasts a single frame, so each box is submitted again every frame until it expires. Clear
 * drops every queued box at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Code.Infrastructure.Utils
{
    using Camera = UnityEngine.Camera;

    public static class HitBoxUtil
    {
        private static Mesh _unitCubeMesh;
        private static bool _isInitialized;
        
        private struct ActiveHitbox
        {
            public Matrix4x4 Matrix;
            public Material Material;
            public float ExpireTime;
        }
        /// <summary>
        /// Queue shared by every caller; entries leave only by expiring during rendering or through
        /// Clear.
        /// </summary>
        private static readonly List<ActiveHitbox> _activeBoxes = new();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            // Guards against hooking the render callbacks twice, which would draw every box twice.
            if (_isInitialized) return;

            _unitCubeMesh = CreateUnitCubeMesh();
            
            // Register to both URP/HDRP context rendering and standard legacy camera culling
            RenderPipelineManager.beginContextRendering += OnBeginContextRendering;
            Camera.onPreCull += OnPreCullLegacy;
            
            _isInitialized = true;
        }

        public static void DrawBox(Vector3 center, Vector3 size, Quaternion rotation, Material material, float duration = 1f)
        {
            if (material == null || _unitCubeMesh == null) return;

            // The cube spans -0.5 to 0.5, so the scale component is the full box size: size (2, 1,
            // 1) gives a box 2 units wide.
            Matrix4x4 matrix = Matrix4x4.TRS(center, rotation, size);
            
            _activeBoxes.Add(new ActiveHitbox
            {
                Matrix = matrix,
                Material = material,
                ExpireTime = Time.unscaledTime + duration
            });
        }

        public static void DrawBoxCollider(BoxCollider box, Material material, float duration = 1f)
        {
            if (box == null) return;

            Transform tr = box.transform;
            // The center is moved through the full transform, and the size is multiplied per axis
            // by the world scale: size (1, 1, 1) on scale (2, 3, 1) gives (2, 3, 1).
            Vector3 center = tr.TransformPoint(box.center);
            Vector3 size = Vector3.Scale(box.size, tr.lossyScale);

            DrawBox(center, size, tr.rotation, material, duration);
        }

        public static void Clear()
        {
            _activeBoxes.Clear();
        }

        private static void OnBeginContextRendering(ScriptableRenderContext context, List<Camera> cameras)
        {
            RenderHitboxes();
        }

        private static void OnPreCullLegacy(Camera cam)
        {
            // Draws here only when no scriptable pipeline is active; otherwise the context
            // callback already drew the boxes this frame.
            if (GraphicsSettings.currentRenderPipeline == null)
            {
                RenderHitboxes();
            }
        }

        private static void RenderHitboxes()
        {
            if (_activeBoxes.Count == 0) return;

            float currentTime = Time.unscaledTime;
            
            // Iterate in reverse to safely remove expired entries
            for (int i = _activeBoxes.Count - 1; i >= 0; i--)
            {
                ActiveHitbox hb = _activeBoxes[i];

                // Each box is removed on the first frame at or after its expiry, so a duration of
                // 0 or less is never drawn.
                if (currentTime >= hb.ExpireTime)
                {
                    _activeBoxes.RemoveAt(i);
                    continue;
                }

                // Default layer 0, cast shadows false, receive shadows false, null camera draws to all cameras
                Graphics.DrawMesh(_unitCubeMesh, hb.Matrix, hb.Material, 0, null, 0, null, false, false, false);
            }
        }

        private static Mesh CreateUnitCubeMesh()
        {
            var mesh = new Mesh { name = "Procedural_Unit_Cube" };
            
            Vector3[] vertices = new Vector3[]
            {
                new Vector3(-0.5f, -0.5f, -0.5f),
                new Vector3( 0.5f, -0.5f, -0.5f),
                new Vector3( 0.5f,  0.5f, -0.5f),
                new Vector3(-0.5f,  0.5f, -0.5f),
                new Vector3(-0.5f, -0.5f,  0.5f),
                new Vector3( 0.5f, -0.5f,  0.5f),
                new Vector3( 0.5f,  0.5f,  0.5f),
                new Vector3(-0.5f,  0.5f,  0.5f)
            };

            // Two triangles per face, each wound so its normal points out of the cube;
            // RecalculateNormals depends on this order.
            int[] indices = new int[]
            {
                0, 2, 1, 0, 3, 2, // Front
                4, 5, 6, 4, 6, 7, // Back
                0, 7, 3, 0, 4, 7, // Left
                1, 2, 6, 1, 6, 5, // Right
                0, 1, 5, 0, 5, 4, // Bottom
                3, 6, 2, 3, 7, 6  // Top
            };

            mesh.vertices = vertices;
            mesh.triangles = indices;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            return mesh;
        }
    }
}
