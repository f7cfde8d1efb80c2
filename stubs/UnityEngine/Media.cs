// Stand-in for the Unity engine's assets and renderers: art and sound are plain records (a sprite has a rect, a source remembers its clip and whether it plays).

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private bool playing;
        private float stopsAt;

        /// <summary>A one-shot clip plays for its length in engine time; a looped one until stopped.</summary>
        public bool isPlaying { get { return playing && (loop || Time.time < stopsAt); } }
        public void Play()
        {
            playing = clip != null;
            stopsAt = Time.time + (clip != null ? clip.length : 0f);
        }
        public void Stop() { playing = false; }
        internal override void GoToSleep() { playing = false; }
    }

    public enum TextureFormat { RGB24, ARGB32, RGBA32, Alpha8 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>Reads the size from a PNG header; other data leaves the size as it is.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    /// <summary>A blank sprite: its rect and bounds, nothing drawn.</summary>
    public class Sprite : Object
    {
        public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture != null ? texture.name : "sprite" };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = Create(texture, rect, pivot);
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }
        /// <summary>A named blank sprite of the given size, for placeholders.</summary>
        public static Sprite Blank(string name, float width = 100f, float height = 100f)
        {
            return new Sprite { name = name, rect = new Rect(0, 0, width, height) };
        }
    }

    public class Material : Object { }


    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Nothing is drawn.</summary>
    public class LineRenderer : Renderer
    {
        public void SetWidth(float start, float end) { }
        public void SetVertexCount(int count) { }
        public void SetPosition(int index, Vector3 position) { }
    }

    public class Camera : Behaviour { }


    public class Canvas : Behaviour { }



    public class Animation : Behaviour
    {
        public bool Play() { return true; }
        public bool Play(string name) { return true; }
        public void Stop() { }
    }

}
