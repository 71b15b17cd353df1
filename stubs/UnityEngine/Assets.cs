// Stand-in for the Unity engine, which cannot run here: renderers, materials, textures, shader
// globals, text assets, Resources and WWW. Nothing is drawn; the state is kept for the code that
// reads it back.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        [NonSerialized] private bool instanced;

        /// <summary>
        /// The first read replaces the shared material with a copy of this renderer's own.
        /// </summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    instanced = true;
                }
                return sharedMaterial;
            }
        }
    }

    /// <summary>
    /// The property names that the host gives stand in for the shader's.
    /// </summary>
    public class Material : Object
    {
        private readonly HashSet<string> properties;
        private readonly Dictionary<string, object> values;

        public Material(params string[] properties)
        {
            this.properties = new HashSet<string>(properties);
            values = new Dictionary<string, object>();
        }

        public Material(Material source)
        {
            name = source.name;
            properties = source.properties;
            values = new Dictionary<string, object>(source.values);
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string name) { return properties.Contains(name); }

        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }

        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public Color GetColor(string name) { return Get<Color>(name); }

        private T Get<T>(string name)
        {
            return values.TryGetValue(name, out var value) ? (T)value : default(T);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            Load(width, height, new Color[width * height]);
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Uploads the pixels to the graphics card in the engine; here they are already all there is.
        /// </summary>
        public void Apply()
        {
        }

        internal void Load(int width, int height, Color[] colors)
        {
            this.width = width;
            this.height = height;
            pixels = colors;
        }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, float> Globals = new Dictionary<string, float>();

        public static void SetGlobalFloat(string name, float value)
        {
            Globals[name] = value;
        }

        public static float GetGlobalFloat(string name)
        {
            return Globals.TryGetValue(name, out var value) ? value : 0;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    /// <summary>
    /// Finds what the host registered under a name (Host.RegisterAsset).
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Assets.TryGetValue(path, out var asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    /// <summary>
    /// Reads the file behind a file:/// URL when it is made, so it is done at once.
    /// </summary>
    public class WWW : IDisposable
    {
        private const string FileScheme = "file:///";
        private readonly byte[] bytes;

        public WWW(string url)
        {
            try
            {
                if (!url.StartsWith(FileScheme))
                    throw new NotSupportedException("Only " + FileScheme + " URLs are read: " + url);
                bytes = File.ReadAllBytes(url.Substring(FileScheme.Length));
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        public string error { get; private set; }

        /// <summary>
        /// Decodes PNG or JPEG and resizes the texture to the image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            var image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            var colors = new Color[image.Width * image.Height];
            for (var i = 0; i < colors.Length; i++)
                colors[i] = new Color(image.Data[4 * i] / 255f, image.Data[4 * i + 1] / 255f, image.Data[4 * i + 2] / 255f, image.Data[4 * i + 3] / 255f);

            texture.Load(image.Width, image.Height, colors);
        }

        public void Dispose()
        {
        }
    }
}
