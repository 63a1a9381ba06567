// Stand-in for the console's storage devices (XNA 4.0 Microsoft.Xna.Framework.Storage): the
// device is a folder on this machine, set by the CYMEVAN_STORAGE environment variable and by
// default CymeVan under the user's data folder; each container is a subfolder of it.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        readonly string m_Folder;

        StorageDevice(string folder)
        {
            m_Folder = folder;
        }

        /// <summary>
        /// Completes at once and ignores the player, where XNA may first show a device selector.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string folder = Environment.GetEnvironmentVariable("CYMEVAN_STORAGE");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CymeVan");
            return Complete(new StorageDevice(folder), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(m_Folder, displayName);
            Directory.CreateDirectory(folder);
            return Complete(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        static IAsyncResult Complete<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            if (callback != null)
                callback(source.Task);
            return source.Task;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string m_Folder;

        internal StorageContainer(string folder)
        {
            m_Folder = folder;
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(m_Folder, file), fileMode);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(m_Folder, file));
        }

        /// <summary>
        /// Empty here; in XNA, disposing a container is what commits its changes.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
