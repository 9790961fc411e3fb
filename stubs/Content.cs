// Stand-in for the XNA Framework 3.1 content manager. Load<T>(name) needs the placeholder file
// <RootDirectory>/<name>.xnb beside the program (backslashes read as folder separators) and throws
// ContentLoadException without it. The art is missing, so every asset is blank: a texture of a
// fixed size named after the asset, a font of fixed metrics, a model with no meshes, a song named
// after the asset, a new instance of any other type. Loads are cached until Unload().
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager : IDisposable
    {
        public const int TextureSize = 128;

        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (loaded.TryGetValue(assetName, out asset))
                return (T)asset;

            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory,
                assetName.Replace('\\', Path.DirectorySeparatorChar) + ".xnb");
            if (!File.Exists(path))
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");

            if (typeof(T) == typeof(Texture2D))
                asset = new Texture2D(assetName, TextureSize, TextureSize);
            else if (typeof(T) == typeof(Song))
                asset = new Song(assetName);
            else
                asset = Activator.CreateInstance<T>();

            loaded[assetName] = asset;
            return (T)asset;
        }

        public virtual void Unload() { loaded.Clear(); }

        public void Dispose() { Unload(); }
    }
}
