// Stand-in for the Xbox 360 storage device (Microsoft.Xna.Framework.Storage), which MonoGame lacks.
// The device is a folder on this machine: by default the user's local application data folder
// under "Kollectiv", or the folder that the KOLLECTIV_STORAGE environment variable names.
// Each container is a sub-folder, so what the game writes there stays between runs.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("KOLLECTIV_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.Create), "Kollectiv");
            return new StorageContainer(Path.Combine(root, titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }

        public string Path
        {
            get { return path; }
        }

        public void Dispose()
        {
        }
    }
}
