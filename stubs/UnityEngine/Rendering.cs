// Stand-in for the engine's rendering types (UnityEngine): nothing is drawn. Sprites, textures and
// materials keep their data, renderers their settings and world bounds, the camera maps the screen
// orthographically, particle systems and animators record what was played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        /// <summary>The block's pixels, row by row from the bottom left.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            // The miplevel argument is ignored in this stub, which reads its single pixel array;
            // Unity reads the block from the given mip level.
            var block = new Color[blockWidth * blockHeight];
            for (var row = 0; row < blockHeight; row++)
                for (var column = 0; column < blockWidth; column++)
                    block[row * blockWidth + column] = pixels[(y + row) * width + x + column];
            return block;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        Rect rect;
        public float pixelsPerUnit { get; private set; }
        Vector2 pivot;

        /// <summary>Local bounds: the rect's size in units, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetInt(string name, int value) => properties[name] = value;
        public void SetFloatArray(string name, List<float> values) => properties[name] = values.ToArray();
        public void SetTexture(string name, Texture value) => properties[name] = value;

        public Vector4 GetVector(string name) => properties.TryGetValue(name, out var v) ? (Vector4)v : default;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) ? (float)v : 0f;
        public int GetInt(string name) => properties.TryGetValue(name, out var v) ? (int)v : 0;
        public float[] GetFloatArray(string name) => properties.TryGetValue(name, out var v) ? (float[])v : null;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? (Texture)v : null;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        protected virtual Bounds localBounds => new Bounds();

        /// <summary>The world box around the local bounds' corners.</summary>
        public Bounds bounds
        {
            get
            {
                var local = localBounds;
                Vector3 min = local.min, max = local.max;
                var corners = new[] { min, new Vector3(max.x, min.y), max, new Vector3(min.x, max.y) }
                    .Select(transform.TransformPoint).ToArray();
                var world = new Bounds(corners[0], Vector3.zero);
                foreach (var corner in corners) world.Encapsulate(corner);
                return world;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        protected override Bounds localBounds => sprite != null ? sprite.bounds : new Bounds();
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// These sizes are fixed in this stub, so every screen mapping assumes a 1920 by 1080
        /// screen; Unity reports the camera's actual pixel size.
        /// </summary>
        public const int pixelWidth = 1920, pixelHeight = 1080;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main =>
            Engine.live.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");

        /// <summary>Orthographic: the screen's height spans twice orthographicSize, around the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This stub is always orthographic and ignores the camera's rotation; Unity maps
            // through the camera's full view and projection, so a rotated or perspective camera
            // gives other points there.
            var unitsPerPixel = 2f * orthographicSize / pixelHeight;
            var p = transform.position;
            return new Vector3(p.x + (position.x - pixelWidth / 2f) * unitsPerPixel,
                               p.y + (position.y - pixelHeight / 2f) * unitsPerPixel, p.z + position.z);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only a flag is set and no particles exist; isPlaying stays true until Stop, while in
        /// Unity a non-looping system stops playing once it finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played; the host fires the animation's events.</summary>
        public string state { get; private set; }

        public void Play(string stateName) => state = stateName;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }
}
