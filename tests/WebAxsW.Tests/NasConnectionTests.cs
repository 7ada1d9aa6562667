/*
 * Calls NasConnection the way the pages call it, with no pages, against the server a new NasFolder
 * starts for each test. Connect must run first. It creates the connection and runs the
 * confirmation through the name service, after which commands go to the NAS's own URL. Login
 * stores the session cookie on the entry, which the write commands rely on. Every call goes
 * through Run, and Dispose waits for the connection to disconnect before it disposes the
 * connection and the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using WebAxsW.Models;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using Xunit;

namespace WebAxsW.Tests
{
    // NasConnection called as the pages call it (X_GetCommand, NasConnectionFinished, X_Execute, Command_Finished)
    // against the stand-in NAS of NasFolder, started per test.
    public class NasConnectionTests : IDisposable
    {
        /// <summary>
        /// These are shorthands for NasFolder's fixed values: its name, the picture bytes and the
        /// notes.txt write time.
        /// </summary>
        const string Name = NasFolder.Name;
        static readonly byte[] Picture = NasFolder.Picture;
        static readonly DateTime NotesTime = NasFolder.NotesTime;

        readonly NasFolder _nasFolder = new NasFolder();
        readonly string _baseUrl;
        /// <summary>
        /// _nas and _conn are set only by Connect.
        /// </summary>
        NasInfoItemViewModel _nas;
        NasConnection _conn;

        public NasConnectionTests()
        {
            _baseUrl = _nasFolder.BaseUrl;
        }

        public void Dispose()
        {
            // The null check is needed because _conn only exists once Connect has run.
            if (_conn != null)
            {
                _conn.WaitDisconnected();   // as the pages do: the last handler removes its command after NasConnectionFinished
                _conn.Dispose();
            }
            _nasFolder.Dispose();
        }

        string Local(string path) { return _nasFolder.Local(path); }

        /// <summary>Gets a command, subscribes, executes, waits for NasConnectionFinished, then Command_Finished.</summary>
        NasConnectionEventArgs Run(Func<NasConnectionCommand> get, Action<NasConnectionCommand> execute)
        {
            NasConnectionEventArgs result = null;
            var command = get();
            // The wait handle is disposed once the event has fired or the wait has timed out.
            using (var done = new ManualResetEventSlim())
            {
                // The handler is attached before Execute, so a command that finishes at once is
                // not missed.
                command.NasConnectionFinished += (sender, e) => { result = e; done.Set(); };
                execute(command);
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "NasConnectionFinished not raised");
            }
            // Command_Finished comes only after NasConnectionFinished, in the order the pages use.
            _conn.Command_Finished(command);
            return result;
        }

        /// <summary>The NAS entry by its BuffaloNAS.com name, and its confirmation (user_config) through the name service.</summary>
        NasConnectionEventArgs Connect(string name = Name)
        {
            // AccessInfo carries the name that the name service resolves. An unknown name such as
            // "nobody" fails the confirmation.
            _nas = NasFolder.Entry(name);
            _conn = new NasConnection(_nas);
            // The two method groups become Run's get and execute.
            return Run(_conn.Confirmation_GetCommand, _conn.Confirmation_Execute);
        }

        /// <summary>Logs in and keeps the session cookie as SharedFoldersPage.Login_Finished does.</summary>
        NasConnectionEventArgs Login(string password)
        {
            // The command is captured so its response cookies can be read after Run.
            NasConnectionCommand command = null;
            var e = Run(() => command = _conn.Login_GetCommand(), c => _conn.Login_Execute(c, NasFolder.User, password));
            // The cookie is kept only on success when the response has cookies, so a wrong
            // password leaves SessionCookie null.
            if (e.Succeeded && command.InnerCommand.Cookies != null)
                _nas.SessionCookie = command.InnerCommand.Cookies["webaxs_session"];
            return e;
        }

        NasConnectionEventArgs Ls(string path, out NasConnectionCommand command)
        {
            NasConnectionCommand cmd = null;
            var e = Run(() => cmd = _conn.FileInfoList_GetCommand(), c => _conn.FileInfoList_Execute(c, path, false, false));
            // C# lambdas cannot assign an out parameter, so the command goes through the local cmd
            // first.
            command = cmd;
            return e;
        }

        /// <summary>
        /// Name is the text after the last '/'. For "/photos/notes.txt", LastIndexOf gives 7 and
        /// Substring(8) gives "notes.txt". A path with no '/' gives -1 + 1 = 0, so the whole
        /// string.
        /// </summary>
        static FileInfoItemViewModel Item(string path) { return new FileInfoItemViewModel { Path = path, Name = path.Substring(path.LastIndexOf('/') + 1) }; }

        [Fact]
        public void Confirmation_FollowsTheNameRedirectAndLaterCommandsGoToTheNas()
        {
            var e = Connect();
            Assert.True(e.Succeeded, e.Text);
            // The version comes from the confirmation's reply.
            Assert.Equal(3.3m, _conn.Version);

            NasConnectionCommand ls;
            e = Ls("/", out ls);
            Assert.True(e.Succeeded, e.Text);
            // After confirmation, the listing goes to the NAS base URL, not to the name service.
            Assert.Equal(_baseUrl + "rpc/ls/", ls.InnerCommand.RequestUri.AbsoluteUri);
            // The dot-share .sys is not listed.
            Assert.Equal(new[] { "music", "photos" }, e.FileInfoList.All.Select(i => i.Name));
        }

        [Fact]
        public void Confirmation_WithAnUnknownNameGivesTheNameError()
        {
            var e = Connect("nobody");

            Assert.False(e.Succeeded);
            Assert.Equal(AppResources.ERROR_BUFFALONASNAME, e.Text);
        }

        [Fact]
        public void LoginKeepsTheSessionCookieAndAWrongPasswordFails()
        {
            Connect();

            var e = Login("wrong");
            Assert.False(e.Succeeded);
            Assert.Equal(AppResources.ERROR_LOGINFAILED, e.Text);
            Assert.Null(_nas.SessionCookie);

            e = Login("secret");
            Assert.True(e.Succeeded, e.Text);
            Assert.Equal("webaxs_session", _nas.SessionCookie.Name);
            Assert.False(string.IsNullOrEmpty(_nas.SessionCookie.Value));
        }

        [Fact]
        public void LsOfAFolderPutsFoldersFirstHidesDotFilesAndTypesItems()
        {
            Connect();

            NasConnectionCommand ls;
            var e = Ls("/photos", out ls);

            Assert.True(e.Succeeded, e.Text);
            var items = e.FileInfoList.All;
            // Folders come first, then the files in name order; .hidden is left out.
            Assert.Equal(new[] { "zeta", "beach.jpg", "notes.txt" }, items.Select(i => i.Name));
            Assert.Equal(new[] { "/photos/zeta", "/photos/beach.jpg", "/photos/notes.txt" }, items.Select(i => i.Path));
            Assert.Equal(new[] { FileTypeItem.FileTypeId.Folder, FileTypeItem.FileTypeId.Picture, FileTypeItem.FileTypeId.TextPlain }, items.Select(i => i.TypeId));
            Assert.True(items[0].IsDirectory);
            // A folder has no size text.
            Assert.Equal("", items[0].SizeText);
            // The size is 5 because notes.txt holds "hello".
            Assert.Equal(5m, items[2].Size);
            Assert.Equal("5 bytes", items[2].SizeText);
            // NotesTime is UTC, and the item shows it in local time.
            Assert.Equal(NotesTime.ToLocalTime(), items[2].ModifyTime);
            Assert.Equal(new[] { "beach.jpg" }, e.FileInfoList.Pictures.Select(i => i.Name));
        }

        [Fact]
        public void File_CatFillsTheStreamAndThumbnailGetsThePicture()
        {
            Connect();

            // File_Execute writes the file's content into the given stream.
            var stream = new MemoryStream();
            var e = Run(_conn.File_GetCommand, c => _conn.File_Execute(c, Item("/photos/notes.txt"), stream));
            Assert.True(e.Succeeded, e.Text);
            Assert.Equal("hello", System.Text.Encoding.UTF8.GetString(stream.ToArray()));

            e = Run(_conn.Thumbnail_GetCommand, c => _conn.Thumbnail_Execute(c, Item("/photos/beach.jpg")));
            Assert.True(e.Succeeded, e.Text);
            // The thumbnail has the same bytes as the picture file.
            Assert.Equal(Picture, e.FileInfoItem.Thumbnail);
        }

        [Fact]
        public void SharedUrl_ThenLocation_GivesAUrlThatServesTheFile()
        {
            Connect();
            var item = Item("/photos/notes.txt");

            // The time to live comes from the app's config.
            var e = Run(_conn.SharedUrl_GetCommand, c => _conn.SharedUrl_Execute(c, item, App.Model.Config.ConnectionInfo.SharedUrlTtl));
            Assert.True(e.Succeeded, e.Text);
            Assert.StartsWith(_baseUrl + "axs/", e.Text);
            // Location resolves item.Url, so the URL must be set first.
            item.Url = e.Text;

            e = Run(_conn.Location_GetCommand, c => _conn.Location_Execute(c, item));
            Assert.True(e.Succeeded, e.Text);
            // Location gives a different URL from the shared one, and that URL serves the file.
            Assert.NotEqual(item.Url, e.Text);
            using (var client = new HttpClient())
                Assert.Equal("hello", client.GetStringAsync(e.Text).Result);
        }

        [Fact]
        public void WritesChangeTheFolder()
        {
            Connect();
            // The writes below need the session cookie that Login stores on _nas.
            Login("secret");

            Assert.True(Run(_conn.AddFolder_GetCommand, c => _conn.AddFolder_Execute(c, "/photos/new")).Succeeded);
            Assert.True(Directory.Exists(Local("/photos/new")));

            Assert.True(Run(_conn.Copy_GetCommand, c => _conn.Copy_Execute(c, new List<string> { "/photos/notes.txt" }, "/photos/new")).Succeeded);
            Assert.Equal("hello", File.ReadAllText(Local("/photos/new/notes.txt")));
            Assert.True(File.Exists(Local("/photos/notes.txt")));

            Assert.True(Run(_conn.Move_GetCommand, c => _conn.Move_Execute(c, new List<string> { "/photos/beach.jpg" }, "/photos/new")).Succeeded);
            Assert.Equal(Picture, File.ReadAllBytes(Local("/photos/new/beach.jpg")));
            Assert.False(File.Exists(Local("/photos/beach.jpg")));

            Assert.True(Run(_conn.Delete_GetCommand, c => _conn.Delete_Execute(c, "/photos/zeta")).Succeeded);
            Assert.False(Directory.Exists(Local("/photos/zeta")));

            // Only success is checked for RefreshThumb; it leaves no file to inspect.
            Assert.True(Run(_conn.RefreshThumb_GetCommand, c => _conn.RefreshThumb_Execute(c, "/photos")).Succeeded);
        }

        [Fact]
        public void AddFolderOfAnExistingNameGivesFileExists()
        {
            Connect();
            Login("secret");

            // zeta already exists in photos.
            var e = Run(_conn.AddFolder_GetCommand, c => _conn.AddFolder_Execute(c, "/photos/zeta"));

            Assert.False(e.Succeeded);
            Assert.Equal(AppResources.ERROR_FILEEXISTS, e.Text);
        }

        [Fact]
        public void LogoutEndsTheSessionSoItsCookieTimesOutAndIsCleared()
        {
            Connect();
            Login("secret");

            // the page drops the cookie after a logout; kept here, it is a stale session's
            Assert.True(Run(_conn.Logout_GetCommand, _conn.Logout_Execute).Succeeded);

            NasConnectionCommand command = null;
            // The command is captured to read IsSessionTimedOut after Run.
            var e = Run(() => command = _conn.AddFolder_GetCommand(), c => _conn.AddFolder_Execute(c, "/photos/new"));
            Assert.False(e.Succeeded);
            Assert.Equal(AppResources.ERROR_SESSIONTIMEDOUT, e.Text);
            Assert.True(command.IsSessionTimedOut);
            // On the timeout, the connection cleared the entry's cookie.
            Assert.Null(_nas.SessionCookie);
            Assert.False(Directory.Exists(Local("/photos/new")));
        }
    }
}
