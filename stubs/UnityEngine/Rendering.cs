// Stand-in for Unity's renderers, sprites, materials, cameras, canvases and particle systems (Unity engine API, not available here): nothing is drawn, they keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out Shader s))
                Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        readonly Dictionary<string, float> _Floats = new Dictionary<string, float>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            _Floats = new Dictionary<string, float>(source._Floats);
        }
        public void SetFloat(string name, float value) => _Floats[name] = value;
        public float GetFloat(string name) => _Floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        Material _Material;
        bool _OwnMaterial;

        public Material sharedMaterial
        {
            get => _Material;
            set { _Material = value; _OwnMaterial = false; }
        }

        // The first read gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!_OwnMaterial)
                {
                    _Material = _Material != null ? new Material(_Material) : new Material(Shader.Find("Sprites/Default"));
                    _OwnMaterial = true;
                }
                return _Material;
            }
            set { _Material = value; _OwnMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _Positions = new Vector3[2];
        public int positionCount => _Positions.Length;
        public void SetPosition(int index, Vector3 position)
        {
            Vector3[] p = (Vector3[])_Positions.Clone();
            p[index] = position;
            _Positions = p;
        }
        public Vector3 GetPosition(int index) => _Positions[index];
    }

    public class TrailRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        // No particles are simulated, so there are none to remove.
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public float nearClipPlane = 0.3f;

        // Orthographic: viewport (0..1, 0..1) spans 2 * orthographicSize high and the screen's aspect wide, around the camera, turned with it.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        // Layout is not computed ahead here (Text line counts are read from the text), so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        // Gizmos are drawn only in the editor's scene view.
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
    }
}
