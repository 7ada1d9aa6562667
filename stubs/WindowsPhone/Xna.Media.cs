// Stand-in for the WP8 SDK's Microsoft.Xna.Framework.Media: MediaLibrary.SavePicture into the phone's saved pictures.
using System;
using System.IO;
using System.Windows;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        internal Picture(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>Saved pictures are files in the host's saved-pictures folder (Host.SavedPicturesFolder).</summary>
    public sealed class MediaLibrary : IDisposable
    {
        public Picture SavePicture(string name, byte[] source)
        {
            Directory.CreateDirectory(Host.SavedPicturesFolder);
            File.WriteAllBytes(Path.Combine(Host.SavedPicturesFolder, Path.GetFileName(name)), source);
            return new Picture(name);
        }

        public void Dispose() { }
    }
}
