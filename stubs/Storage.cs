// Stand-in for the XNA Framework 3.1 storage (Microsoft.Xna.Framework.Storage): a device from the
// Guide's storage selector keeps each container as a folder under one root folder, "Storage"
// beside the program.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        internal StorageDevice() { }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, "Storage", titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }

        public void Dispose() { }
    }
}
