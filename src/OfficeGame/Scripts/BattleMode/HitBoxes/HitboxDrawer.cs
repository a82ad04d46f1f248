/*
 * Draws translucent debug boxes that stay visible for a set time. The first draw call lazily
 * creates a unit cube mesh, a material and a property block, then hooks the draw into rendering.
 * Boxes are queued in a static list with an expiry time in unscaled seconds. Each render callback
 * draws the live boxes and removes the expired ones. Scriptable pipelines are served through
 * beginContextRendering and the built-in pipeline through Camera.onPreCull, which draws only when
 * no pipeline asset is set. Clear drops every queued box at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public static class HitboxDrawer
    {
        /// <summary>
        /// One queued box: a matrix that maps the unit cube onto the world-space box, its colour,
        /// and the unscaled time at which it stops being drawn.
        /// </summary>
        private struct ActiveBox
        {
            public Matrix4x4 Matrix;
            public Color Color;
            public float ExpireTime;
        }

        private static readonly List<ActiveBox> _boxes = new (16);
        
        private static Mesh _cubeMesh;
        private static Material _material;
        private static MaterialPropertyBlock _propertyBlock;
        /// <summary>
        /// This is set only after the shader is found and the hooks are attached. If the shader is
        /// missing it stays false, so every later draw call retries the setup and creates a fresh
        /// mesh and property block.
        /// </summary>
        private static bool _initialized;
        
        /// <summary>
        /// The property ID is looked up once and reused for every colour assignment.
        /// </summary>
        private static readonly int BaseColorPropId = Shader.PropertyToID("_BaseColor");

        public static void DrawBox(BoxCollider collider, Color color, float duration = 1f)
        {
            if (collider == null) return;

            var t = collider.transform;
            // The collider center is in local space and becomes a world point here. The size is
            // scaled by lossyScale, so a size of (1,2,1) under a scale of (2,2,2) gives (2,4,2).
            Vector3 center = t.TransformPoint(collider.center);
            Vector3 size = Vector3.Scale(collider.size, t.lossyScale);
            
            DrawBox(center, size, t.rotation, color, duration);
        }

        public static void DrawBox(Vector3 center, Vector3 size, Quaternion rotation, Color color, float duration = 1f)
        {
            EnsureInitialized();
            // Without a material, for example when the shader is missing, the box is dropped
            // instead of queued.
            if (_material == null) return;
            
            _boxes.Add(new ActiveBox
            {
                Matrix = Matrix4x4.TRS(center, rotation, size),
                Color = color,
                ExpireTime = Time.unscaledTime + duration
            });
        }

        public static void Clear()
        {
            _boxes.Clear();
        }

        private static void EnsureInitialized()
        {
            if (_initialized) return;
            
            _cubeMesh = GenerateUnitCubeMesh();
            _propertyBlock = new MaterialPropertyBlock();
            
            var shader = Shader.Find("Custom/HitboxVisualizer");
            if (shader != null)
            {
                _material = new Material(shader)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
            }
            else
            {
                Debug.LogError("[HitboxDrawer] Не найден шейдер 'Custom/HitboxVisualizer'!");
                return;
            }

            // Both hooks are attached once. The built-in hook checks the pipeline itself, so only
            // one of them actually draws each frame.
            RenderPipelineManager.beginContextRendering += OnRender;
            Camera.onPreCull += OnPreCullLegacy;
            
            _initialized = true;
        }

        private static void OnRender(ScriptableRenderContext ctx, List<Camera> cameras) => RenderBoxes();
        
        /// <summary>
        /// onPreCull fires once per camera, so in the built-in pipeline RenderBoxes runs once per
        /// culled camera.
        /// </summary>
        private static void OnPreCullLegacy(Camera cam)
        {
            if (GraphicsSettings.currentRenderPipeline == null)
                RenderBoxes();
        }

        private static void RenderBoxes()
        {
            int count = _boxes.Count;
            if (count == 0) return;

            float now = Time.unscaledTime;

            // The list is walked backward and expired boxes are removed by swap-and-pop. The last
            // element fills the gap, so removal costs O(1) and order is not kept. Because the
            // moved element comes from an index already visited, no surviving box is drawn twice
            // in one pass. For example, with boxes A, B, C where B has expired, C moves into B's
            // slot and is skipped.
            for (int i = count - 1; i >= 0; i--)
            {
                var box = _boxes[i];
                if (now >= box.ExpireTime)
                {
                    _boxes[i] = _boxes[_boxes.Count - 1];
                    _boxes.RemoveAt(_boxes.Count - 1);
                    continue;
                }
                
                // The shared property block gets this box's colour just before its own draw call.
                _propertyBlock.SetColor(BaseColorPropId, box.Color);
                // A null camera draws in every camera. The mesh uses layer 0 and submesh 0, casts
                // and receives no shadows, and uses no light probes.
                Graphics.DrawMesh(_cubeMesh, box.Matrix, _material, 0, null, 0, _propertyBlock, false, false, false);
            }
        }

        private static Mesh GenerateUnitCubeMesh()
        {
            var mesh = new Mesh { name = "Hitbox_UnitCube" };

            // There are 24 vertices, four per face, so each face gets its own UV corners. The cube
            // spans -0.5 to 0.5, which gives edges of length 1 for the TRS scale to stretch.
            Vector3[] vertices =
            {
                new Vector3(-0.5f, -0.5f,  0.5f), new Vector3(0.5f, -0.5f,  0.5f), new Vector3(0.5f, 0.5f,  0.5f), new Vector3(-0.5f, 0.5f,  0.5f),
                new Vector3(0.5f, -0.5f, -0.5f),  new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f),
                new Vector3(0.5f, -0.5f,  0.5f),  new Vector3(0.5f, -0.5f, -0.5f),  new Vector3(0.5f, 0.5f, -0.5f),  new Vector3(0.5f, 0.5f,  0.5f),
                new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, -0.5f,  0.5f), new Vector3(-0.5f, 0.5f,  0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
                new Vector3(-0.5f, 0.5f,  0.5f),  new Vector3(0.5f, 0.5f,  0.5f),  new Vector3(0.5f, 0.5f, -0.5f),  new Vector3(-0.5f, 0.5f, -0.5f),
                new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f,  0.5f), new Vector3(-0.5f, -0.5f,  0.5f)
            };

            Vector2[] uv = new Vector2[24];
            int[] triangles = new int[36];

            // Each face gets UVs from (0,0) to (0,1) and two triangles, (v,v+2,v+1) and
            // (v,v+3,v+2). For face 1, vertices 4–7 fill triangle slots 6–11.
            for (int i = 0; i < 6; i++)
            {
                int v = i * 4;
                uv[v] = new Vector2(0, 0);
                uv[v + 1] = new Vector2(1, 0);
                uv[v + 2] = new Vector2(1, 1);
                uv[v + 3] = new Vector2(0, 1);

                int t = i * 6;
                triangles[t] = v;
                triangles[t + 1] = v + 2;
                triangles[t + 2] = v + 1;
                triangles[t + 3] = v;
                triangles[t + 4] = v + 3;
                triangles[t + 5] = v + 2;
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            // Bounds are recalculated from the vertices so the mesh is culled correctly.
            mesh.RecalculateBounds();
            
            return mesh;
        }
    }
}
