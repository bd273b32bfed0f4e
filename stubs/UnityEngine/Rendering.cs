// Stand-in for the Unity engine, written for this project: the camera (orthographic, looking
// along +z) and screen, and the plain parts that only hold values: renderers, materials,
// sprites, textures (PNG through the NuGet package BigGustave), text assets, animation (clips and
// lengths given by the host; Play, Stop and PlayQueued record what plays), audio and particles.
using System.Collections.Generic;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        private float aspectSet;

        public static Camera main => PlayerLoop.cameras.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera");

        public float aspect
        {
            get => aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height;
            set => aspectSet = value;
        }

        private Vector2 half => new Vector2(orthographicSize * aspect, orthographicSize);

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

        /// <summary>
        /// Unlike Unity, this ignores the camera's rotation and projection: the screen is mapped
        /// straight onto an orthographic view centred on the camera's position, and the input z is
        /// added to the camera's z.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var v = ScreenToViewportPoint(p);
            var c = transform.position;
            return new Vector3(c.x + (v.x * 2 - 1) * half.x, c.y + (v.y * 2 - 1) * half.y, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / half.x / 2 + 0.5f, (p.y - c.y) / half.y / 2 + 0.5f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>Row by row from the bottom, as in Unity.</summary>
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length) throw new System.ArgumentException("Array size must be at least width*height");
            pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// An empty body in this stub; in Unity, Apply uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        internal void Resize(int w, int h, Color32[] colors)
        {
            width = w;
            height = h;
            pixels = colors;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var pixels = tex.GetPixels32();
            var builder = PngBuilder.Create(tex.width, tex.height, true);
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    var c = pixels[y * tex.width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, tex.height - 1 - y);
                }
            return builder.Save();
        }

        /// <summary>Takes the image's size; false when the data is not a PNG.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            Png png;
            // Only PNG data is read here, while Unity's LoadImage also accepts JPG.
            try { png = Png.Open(data); }
            catch (System.Exception) { return false; }
            var colors = new Color32[png.Width * png.Height];
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    var p = png.GetPixel(x, png.Height - 1 - y);
                    colors[y * png.Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            tex.Resize(png.Width, png.Height, colors);
            return true;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name) => this.name = name;

        public Material(Material source)
        {
            name = source.name;
            foreach (var t in source.textures) textures[t.Key] = t.Value;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>The bounds of the mesh or sprite, in the object's own space (set by the host).</summary>
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
        [System.NonSerialized] private bool instanced;

        /// <summary>The first read makes this renderer its own "NAME (Instance)" copy, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = true;
            }
        }

        public Bounds bounds => transform.TransformBounds(localBounds.center, localBounds.size);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;
    }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference r) => r != null;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState : TrackedReference
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1, time;
        public float length => clip.length;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        /// <summary>The clips by their names in this animation.</summary>
        public List<AnimationClip> clips = new List<AnimationClip>();
        public List<string> names = new List<string>();
        [System.NonSerialized] private Dictionary<string, AnimationState> states;
        /// <summary>What plays now, and what PlayQueued put after it.</summary>
        [System.NonSerialized] public string playing;
        [System.NonSerialized] public readonly List<string> queued = new List<string>();

        public void AddClip(AnimationClip clip, string newName)
        {
            clips.Add(clip);
            names.Add(newName);
            states = null;
        }

        public AnimationState this[string name]
        {
            get
            {
                if (states == null)
                    states = names.Select((n, i) => new AnimationState { name = n, clip = clips[i] }).ToDictionary(s => s.name);
                return states.TryGetValue(name, out var s) ? s : null;
            }
        }

        public bool isPlaying => playing != null;
        public bool IsPlaying(string name) => playing == name;

        public bool Play() => clip != null && Play(names[clips.IndexOf(clip)]);

        /// <summary>
        /// Nothing in this stub advances time or ends a clip, so playing stays set until Play or
        /// Stop changes it and queued names never start; in Unity a clip that does not loop stops
        /// by itself and queued clips follow.
        /// </summary>
        public bool Play(string animation)
        {
            if (this[animation] == null) return false;
            playing = animation;
            queued.Clear();
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            queued.Add(animation);
            return this[animation];
        }

        public void Stop()
        {
            playing = null;
            queued.Clear();
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [System.NonSerialized] public bool isPlaying;
        /// <summary>
        /// Only records the call: no sound plays and isPlaying never turns false again, whereas in
        /// Unity it does once the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// An empty body here, whereas in Unity it stops the system emitting.
        /// </summary>
        public void Stop() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
