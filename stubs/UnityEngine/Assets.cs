// Stand-in for the Unity engine's assets and media components (textures, sprites, bundles, audio, animator,
// renderers). There is no renderer, sound or animation playback: components record what they are told.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        /// <summary>No renderer: the frame read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>A real PNG of the texture's (blank) pixels.</summary>
        public byte[] EncodeToPNG()
        {
            int channels = format == TextureFormat.RGB24 ? 3 : 4;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * channels];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(chunk, 8 + data.Length, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Stand-in member: a named placeholder clip.</summary>
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1;
        /// <summary>Stand-in member: the names of the clips played, in order.</summary>
        public readonly List<string> played = new List<string>();

        /// <summary>
        /// Once set, this stays true until Stop is called, because no clip ever ends here; in Unity
        /// it turns false when the clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() { PlayOneShot(clip); }

        public void PlayOneShot(AudioClip oneShot)
        {
            isPlaying = true;
            played.Add(oneShot == null ? "" : oneShot.name);
        }

        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        /// <summary>Stand-in member: the last trigger set.</summary>
        public string lastTrigger;

        public void SetTrigger(string name) { lastTrigger = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour { }

    /// <summary>Stand-in bundle format: UTF-8 text, one texture a line, "NAME WIDTH HEIGHT"; each line a blank texture.</summary>
    public class AssetBundle : Object
    {
        readonly List<Texture2D> textures = new List<Texture2D>();

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundle bundle = new AssetBundle();
            foreach (string line in Encoding.UTF8.GetString(binary).Split('\n'))
            {
                string[] parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3) bundle.textures.Add(new Texture2D(int.Parse(parts[1]), int.Parse(parts[2])) { name = parts[0] });
            }
            // The request is finished the moment it is returned, while Unity loads the bundle
            // asynchronously over later frames.
            return new AssetBundleCreateRequest { assetBundle = bundle, isDone = true };
        }

        public bool Contains(string name) { return textures.Exists(t => t.name == name); }

        /// <summary>
        /// The type argument is ignored and any texture with that name is returned, while Unity
        /// only returns an asset of the requested type.
        /// </summary>
        public Object LoadAsset(string name, Type type) { return textures.Find(t => t.name == name); }

        public Object[] LoadAllAssets() { return textures.ToArray(); }

        /// <summary>
        /// Nothing is released, while Unity frees the bundle and, when the argument is true,
        /// destroys the assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    /// <summary>Reads a local file: a PNG's width and height become a blank texture.</summary>
    public class WWW : AsyncOperation
    {
        public Texture2D texture { get; private set; }

        public WWW(string url)
        {
            // The request finishes at once and only reads local paths, while Unity's WWW downloads
            // asynchronously and also fetches http addresses.
            isDone = true;
            string file = url.StartsWith("file://") ? url.Substring(7) : url;
            if (!File.Exists(file)) return;
            byte[] b = File.ReadAllBytes(file);
            if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return;
            texture = new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
        }

        /// <summary>Lets go of the request's texture; one already taken from it stays.</summary>
        public void Dispose() { texture = null; }
    }
}
