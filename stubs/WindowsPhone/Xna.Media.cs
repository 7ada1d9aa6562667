// Stand-in for the WP8 SDK's Microsoft.Xna.Framework.Media: MediaLibrary.SavePicture into the phone's saved pictures.
using System.IO;
using System.Windows;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>Saved pictures are files in the host's saved-pictures folder (Host.SavedPicturesFolder).</summary>
    public sealed class MediaLibrary
    {
        public void SavePicture(string name, byte[] source)
        {
            Directory.CreateDirectory(Host.SavedPicturesFolder);
            File.WriteAllBytes(Path.Combine(Host.SavedPicturesFolder, Path.GetFileName(name)), source);
        }
    }
}
