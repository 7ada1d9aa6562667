using System;
using System.Collections.Generic;
using System.IO;
using PhoneHost;
using WebAccess;
using WebAxsW.ViewModels;

namespace WebAxsW.Tests
{
    // The stand-in NAS on a free loopback port over a folder laid out here: shares photos (zeta/, beach.jpg, notes.txt,
    // .hidden) and music, and the dot-share .sys; BuffaloNAS.com name mynas, user admin:secret. App.Model's
    // BuffaloNasUrl points at it (again after a phone start, which makes the model anew: see Open).
    public sealed class NasFolder : IDisposable
    {
        public const string Name = "mynas", User = "admin", Password = "secret";
        public static readonly byte[] Picture = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }; // the stand-in renders nothing: any bytes do
        /// <summary>
        /// UTC, so tests compare it with ToLocalTime.
        /// </summary>
        public static readonly DateTime NotesTime = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        /// <summary>
        /// A fresh folder per instance, so tests never see each other's files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "webaxs-nas-" + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        readonly WebAxsServer _server = new WebAxsServer();
        /// <summary>
        /// Kept so Dispose can restore the model's URL.
        /// </summary>
        readonly string _buffaloNasUrl = App.Model.Config.ConnectionInfo.BuffaloNasUrl;

        public NasFolder()
        {
            Directory.CreateDirectory(Path.Combine(Root, "photos", "zeta"));
            Directory.CreateDirectory(Path.Combine(Root, "music"));
            Directory.CreateDirectory(Path.Combine(Root, ".sys"));
            File.WriteAllBytes(Path.Combine(Root, "photos", "beach.jpg"), Picture);
            File.WriteAllText(Path.Combine(Root, "photos", "notes.txt"), "hello");
            File.SetLastWriteTimeUtc(Path.Combine(Root, "photos", "notes.txt"), NotesTime);
            File.WriteAllText(Path.Combine(Root, "photos", ".hidden"), "x");
            // The server serves Root, checks this one user and answers the name service for Name.
            // It returns its base URL.
            BaseUrl = _server.Start(Root, new Dictionary<string, string> { { User, Password } }, Name);
            App.Model.Config.ConnectionInfo.BuffaloNasUrl = BaseUrl;
        }

        /// <summary>The local path of a NAS path ("/photos/notes.txt").</summary>
        public string Local(string path) { return Root + path; }

        public void Stop() { _server.Stop(); }

        public void Dispose()
        {
            _server.Stop();
            App.Model.Config.ConnectionInfo.BuffaloNasUrl = _buffaloNasUrl;
            // Removed only after the server has stopped.
            Directory.Delete(Root, true);
        }

        /// <summary>A NAS entry "Home" by its BuffaloNAS.com name (the NAS's unless given).</summary>
        public static NasInfoItemViewModel Entry(string name = Name) { return new NasInfoItemViewModel { NasName = "Home", AccessInfo = name }; }

        /// <summary>Starts the phone with the entry as the only one in the NAS list (stored as the app stores it), points
        /// BuffaloNasUrl at this NAS and opens the entry from MainPage (SharedFoldersPage); returns the screen.</summary>
        public string Open(Phone phone, NasInfoItemViewModel entry = null)
        {
            // Cleared so the stored list holds this entry only.
            Phone.ClearStorage();
            var list = new NasInfoListViewModel();
            list.Collection.Add(entry ?? Entry());
            // Written before Start, so the app reads it when it starts.
            list.Write();
            phone.Start();
            // Start makes the model anew, so the URL is set again, on the UI queue.
            phone.Ui(() => App.Model.Config.ConnectionInfo.BuffaloNasUrl = BaseUrl);
            // The only entry in the list.
            return phone.Do("select NasList 0");
        }
    }
}
