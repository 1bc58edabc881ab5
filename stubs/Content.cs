// A stand-in for the XNA Framework 3.1's content pipeline (see README.md). An asset is the file
// of that name, with any extension, under RootDirectory. Textures are PNG files; models,
// effects, fonts and sound effects are blank placeholders; any other type is a text file, a
// value a line, read by the ContentTypeReader that the game's assemblies hold for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerIgnoreAttribute : Attribute
    {
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public abstract class ContentTypeReader<T>
    {
        protected abstract T Read(ContentReader input, T existingInstance);

        internal T read(ContentReader input) { return Read(input, default(T)); }
    }

    public sealed class ContentReader
    {
        IEnumerator<string> lines;

        internal ContentReader(IEnumerable<string> values) { lines = values.GetEnumerator(); }

        /// <summary>
        /// A string, int or double is the next line; anything else is read by its own reader.
        /// </summary>
        public T ReadObject<T>()
        {
            if (typeof(T) != typeof(string) && typeof(T) != typeof(int) && typeof(T) != typeof(double))
                return ContentManager.readerFor<T>().read(this);
            if (!lines.MoveNext())
                throw new ContentLoadException("The asset ends before its " + typeof(T).Name + ".");
            return (T)Convert.ChangeType(lines.Current, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ContentManager
    {
        Dictionary<string, object> loaded = new Dictionary<string, object>();

        public string RootDirectory { get; set; }

        /// <summary>
        /// The service provider is not kept here, while XNA's ContentManager stores it and uses it
        /// to reach the graphics device.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider) { RootDirectory = ""; }

        public virtual T Load<T>(string assetName)
        {
            lock (loaded)
            {
                if (!loaded.ContainsKey(assetName))
                    loaded[assetName] = read<T>(assetName);
                return (T)loaded[assetName];
            }
        }

        object read<T>(string assetName)
        {
            string path = Path.GetFullPath(Path.Combine(RootDirectory, assetName.Replace('\\', '/')));
            string folder = Path.GetDirectoryName(path), name = Path.GetFileName(path);
            // XNA looks only for the asset name plus .xnb. This stub takes the first file in the
            // folder whose name matches with or without its extension, so of two files that differ
            // only in extension, the one listed first wins.
            string file = !Directory.Exists(folder) ? null : Directory.EnumerateFiles(folder)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name);
            if (file == null)
                throw new ContentLoadException("File not found: " + path);
            if (typeof(T) == typeof(Texture2D))
            {
                ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
                Color[] pixels = new Color[image.Width * image.Height];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]);
                return new Texture2D(image.Width, image.Height, pixels, assetName);
            }
            if (typeof(T) == typeof(Model))
                return new Model();
            if (typeof(T) == typeof(Effect))
                return new Effect();
            if (typeof(T) == typeof(SpriteFont))
                return new SpriteFont();
            if (typeof(T) == typeof(SoundEffect))
                return new SoundEffect();
            return new ContentReader(File.ReadAllLines(file)).ReadObject<T>();
        }

        /// <summary>
        /// The ContentTypeReader for T among the loaded assemblies.
        /// </summary>
        internal static ContentTypeReader<T> readerFor<T>()
        {
            Type reader = AppDomain.CurrentDomain.GetAssemblies().SelectMany(typesOf)
                .FirstOrDefault(t => !t.IsAbstract && typeof(ContentTypeReader<T>).IsAssignableFrom(t));
            if (reader == null)
                throw new ContentLoadException("No ContentTypeReader for " + typeof(T).FullName + ".");
            return (ContentTypeReader<T>)Activator.CreateInstance(reader);
        }

        static IEnumerable<Type> typesOf(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
