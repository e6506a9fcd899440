// Stand-in for the Unity engine: camera, sprites, renderers, textures, animators and audio.
// Nothing is drawn or heard: they keep their state, and sounds are printed.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    // Orthographic, looking along +z, no rotation; it sees orthographicSize world units above and
    // below its position and as much sideways as the screen's aspect gives.
    public sealed class Camera : Behaviour
    {
        // The active camera on an object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5;
        public float aspect => (float)Screen.width / Screen.height;
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Does nothing, so targetTexture is never drawn into. In Unity, Render draws the camera's
        /// view into that texture.
        /// </summary>
        public void Render() { }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3((p.x - c.x) / w + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    // Its rect is its size in pixels; 100 pixels make one world unit.
    public sealed class Sprite : Object
    {
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            rect = new Rect(0, 0, width, height);
        }

        public Rect rect { get; }
        /// <summary>
        /// Fixed at 100 for every sprite. In Unity it comes from each sprite's import settings, and
        /// 100 is only the default.
        /// </summary>
        public float pixelsPerUnit => 100;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // The sprite's size in world units, scaled by the transform, centred on its position.
        public Bounds bounds
        {
            get
            {
                Sprite sprite = (this as SpriteRenderer)?.sprite;
                // The bounds are centred on the position and ignore rotation, as if every sprite
                // had a centre pivot. Unity's sprite bounds follow the sprite's pivot and the
                // object's rotation.
                if (sprite == null || transform is null) return new Bounds(transform?.position ?? Vector3.zero, Vector3.zero);
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(
                    Math.Abs(sprite.rect.width / sprite.pixelsPerUnit * scale.x), Math.Abs(sprite.rect.height / sprite.pixelsPerUnit * scale.y), 0));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum TextureFormat { RGB24 }

    public class Texture : Object
    {
        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        public static RenderTexture active { get; set; }
    }

    // With no renderer every pixel stays blank (black); EncodeToPNG writes them as a real PNG.
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }

        /// <summary>
        /// Copies nothing. In Unity, ReadPixels reads these pixels from RenderTexture.active.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] rows = new byte[(width * 3 + 1) * height]; // each row: filter 0, then RGB
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; // bits per channel
            header[9] = 2; // RGB
            Chunk(png, "IHDR", header);
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(rows);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), Crc32(chunk, 4, data.Length + 4));
            png.Write(chunk);
        }

        static uint Crc32(byte[] bytes, int start, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }

    // Keeps its parameters; triggers stay set until reset, as nothing consumes them.
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    // Plays nothing; what it would play is printed as "[sound] <clip name>".
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        /// <summary>
        /// Kept but never acted on, so nothing plays when the object wakes, unlike in Unity.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Stays true after Play until Stop, even for a clip that does not loop. Unity sets it back
        /// to false when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            if (clip != null) Console.WriteLine("[sound] " + clip.name);
        }

        public void PlayOneShot(AudioClip sound)
        {
            if (sound != null) Console.WriteLine("[sound] " + sound.name);
        }

        public void Stop() => isPlaying = false;
    }

    public sealed class AudioListener : Behaviour { }
}
