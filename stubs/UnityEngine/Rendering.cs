// Stand-in for Unity's rendering types (renderers, materials, textures, sprites, cameras, canvases, Screen): the state scripts set and read; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Bilinear = 1 }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>A fixed portrait phone screen.</summary>
    public sealed class Screen
    {
        /// <summary>
        /// The width and height are fixed in this stub, whereas in Unity they follow the actual
        /// window or device resolution and change with orientation.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        /// <summary>The same id for the same name, for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out var id))
                _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>A copy of the source's shader, color and textures.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (var kv in source._textures)
                _textures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => _textures.TryGetValue(nameID, out var t) ? t : null;
    }

    public class Mesh : Object { }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Nothing reads its pixels back: they are not kept, and nothing is uploaded anywhere.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// The format, mip chain and linear arguments are ignored in this stub, whereas Unity
        /// creates the texture with them, for example reporting the format and mipmap count they
        /// set.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color) { }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Copies from the active render target, where nothing is ever drawn.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
        public static RenderTexture active { get; set; }

        /// <summary>
        /// This stub always builds a new texture and ignores the depth, whereas Unity hands back a
        /// pooled texture released earlier when one matches.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>Local-space box: rect size in units, centred so that the pivot is at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>pivot is normalized (0..1) over rect, as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The texture argument is not kept in this stub, unlike Unity, where the new sprite's
            // texture property returns it.
            return new Sprite
            {
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;
        [SerializeField] Material _sharedMaterial;
        [NonSerialized] Material _ownMaterial;

        public bool enabled { get => _enabled; set => _enabled = value; }

        public Material sharedMaterial { get => _sharedMaterial; set => _sharedMaterial = value; }

        /// <summary>The renderer's own material: the first read copies the shared one and uses the copy from then on.</summary>
        public Material material
        {
            get
            {
                if (_sharedMaterial != null && !ReferenceEquals(_sharedMaterial, _ownMaterial))
                    _sharedMaterial = _ownMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
                return _sharedMaterial;
            }
            set => _sharedMaterial = _ownMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] bool _emitting = true;
        [SerializeField] float _time = 5f;

        public bool emitting { get => _emitting; set => _emitting = value; }
        public float time { get => _time; set => _time = value; }
        /// <summary>Removes the trail's points; there are none to keep.</summary>
        public void Clear() { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh _sharedMesh;
        [NonSerialized] Mesh _ownMesh;

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }

        /// <summary>Like Renderer.material: the first read copies the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh != null && !ReferenceEquals(_sharedMesh, _ownMesh))
                    _sharedMesh = _ownMesh = new Mesh { name = _sharedMesh.name + " Instance" };
                return _sharedMesh;
            }
            set => _sharedMesh = _ownMesh = value;
        }
    }

    /// <summary>An orthographic camera looking along its transform's forward axis.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] float _orthographicSize = 5f;
        [SerializeField] RenderTexture _targetTexture;

        /// <summary>The first enabled camera, on an active object, tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public RenderTexture targetTexture { get => _targetTexture; set => _targetTexture = value; }
        public float aspect => _targetTexture != null ? (float)_targetTexture.width / _targetTexture.height : (float)Screen.width / Screen.height;

        /// <summary>(0,0) bottom-left to (1,1) top-right of the view; z = distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // Only the orthographic case is handled in this stub and the camera's viewport rect is
            // ignored, whereas Unity also projects with perspective and maps into the camera's
            // rect.
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = 2f * _orthographicSize;
            return new Vector3(p.x / (h * aspect) + 0.5f, p.y / h + 0.5f, p.z);
        }

        /// <summary>
        /// Empty in this stub, whereas Unity renders the camera into its target texture or screen
        /// at once.
        /// </summary>
        public void Render() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty in this stub, whereas Unity rebuilds canvas layouts and geometry that are out of
        /// date.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;
        [SerializeField] bool _interactable = true;
        [SerializeField] bool _blocksRaycasts = true;
        [SerializeField] bool _ignoreParentGroups;

        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable { get => _interactable; set => _interactable = value; }
        public bool blocksRaycasts { get => _blocksRaycasts; set => _blocksRaycasts = value; }
        public bool ignoreParentGroups { get => _ignoreParentGroups; set => _ignoreParentGroups = value; }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] string _sortingLayerName = "Default";

        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }
    }
}
