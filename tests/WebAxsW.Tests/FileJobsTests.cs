/*
 * Runs the app's file jobs end to end through Phone's text commands ("tap", "text", "select",
 * "ok", "cancel"). Each test checks both the screen text Phone returns and the real folder that
 * NasFolder serves. xUnit builds a new instance per test, so every test gets its own folder,
 * server and phone, and Dispose tears them down. OpenPhotos must run first. Edit and the ListView
 * indexes assume the photos listing is on screen: 0 zeta, then the files in name order. Shown and
 * other model reads go through Ui, because the view models belong to the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Controls;
using PhoneHost;
using WebAxsW.Models;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using Xunit;

namespace WebAxsW.Tests
{
    // The file jobs as a user does them through the phone, in NasFolder's share photos (0 zeta, 1 beach.jpg, 2 notes.txt):
    // add folder, rename, delete, copy, move, share by mail, refresh thumbnails, and what a logged-out user may do.
    public class FileJobsTests : IDisposable
    {
        readonly NasFolder _nas = new NasFolder();
        readonly Phone _phone = new Phone();

        /// <summary>
        /// The phone goes first, then the NAS. NasFolder.Dispose stops its server, puts
        /// BuffaloNasUrl back and deletes the folder.
        /// </summary>
        public void Dispose()
        {
            _phone.Dispose();
            _nas.Dispose();
        }

        /// <summary>Opens the NAS, logs in (unless told not to) and opens the share photos.</summary>
        string OpenPhotos(bool login = true)
        {
            // Open clears the phone's storage, stores a single entry, starts the phone and selects
            // that entry, which lands on SharedFoldersPage.
            _nas.Open(_phone);
            if (login)
            {
                // These four steps type NasFolder's user and password, the only account the server
                // is started with. Without them, write actions are disabled (see
                // NotLoggedIn_OnlyShareIsOfferedAndTheNasRefusesAWrite).
                _phone.Do("tap LoginMenu");
                _phone.Do("text UserText " + NasFolder.User);
                _phone.Do("text PasswordText " + NasFolder.Password);
                _phone.Do("tap LoginButton");
            }
            // Dot-shares are not listed, so the root shows music and photos and index 1 is photos.
            // The returned screen text is that listing.
            return _phone.Do("select ListView 1");
        }

        /// <summary>Edit mode with the given items of the list selected, then the action panel's button tapped.</summary>
        string Edit(string button, string items)
        {
            // AllListView only takes a multi-selection in edit mode. Items is a space-separated
            // list of indexes, such as "0 2" for zeta and notes.txt.
            _phone.Do("tap EditButton");
            _phone.Do("select AllListView " + items);
            return _phone.Do("tap " + button);
        }

        /// <summary>
        /// Takes the newest listing in CurrentFileInfoList as the folder on screen.
        /// </summary>
        FileInfoListViewModel Shown { get { return _phone.Ui(() => App.Model.CurrentFileInfoList.Last()); } }

        [Fact]
        public void AddFolder_CreatesItAndListsIt()
        {
            OpenPhotos();

            _phone.Do("tap AddFolderMenu");
            _phone.Do("text NameText new one");
            // The screen text after Done is the refreshed listing.
            var screen = _phone.Do("tap DoneButton");

            Assert.IsType<FilesPage>(_phone.Page);
            Assert.True(Directory.Exists(_nas.Local("/photos/new one")));
            // Folders come before files, and "new one" sorts before "zeta", so it takes index 0.
            Assert.Contains("0 new one", screen);
            Assert.Empty(_phone.Errors);
        }

        [Fact]
        public void AddFolder_AnInvalidLeadingSpaceOrExistingNameGetsItsMessageAndNothingIsCreated()
        {
            OpenPhotos();
            _phone.Do("tap AddFolderMenu");
            _phone.Do("text NameText a!b");
            _phone.Do("tap DoneButton");
            Assert.Equal(AppResources.TEXT_INVALIDNAME, _phone.Box.Text);
            _phone.Do("ok");
            // The two spaces are the command's separator plus one leading space in the name, so
            // the name is " lead".
            _phone.Do("text NameText  lead");
            _phone.Do("tap DoneButton");
            Assert.Equal(AppResources.TEXT_HEADSPACE, _phone.Box.Text);
            _phone.Do("ok");
            // Both names are refused on the page itself, before anything reaches the NAS.
            Assert.IsType<InputNamePage>(_phone.Page);

            // ZETA differs from the existing zeta only in case. The request is sent, the page
            // returns to FilesPage, and the NAS's refusal shows as TEXT_FILEALREADYEXISTS.
            _phone.Do("text NameText ZETA");
            _phone.Do("tap DoneButton");
            Assert.IsType<FilesPage>(_phone.Page);
            Assert.Equal(AppResources.TEXT_FILEALREADYEXISTS, _phone.Box.Text);
            _phone.Do("ok");
            Assert.Equal(new[] { "zeta" }, Directory.GetDirectories(_nas.Local("/photos")).Select(Path.GetFileName));
        }

        [Fact]
        public void Rename_AnUnchangedNameIsRefusedANewOneRenames()
        {
            OpenPhotos();

            // Edit returns the screen after RenameButton, with the name box already holding the
            // current name.
            Assert.Contains("text NameText = \"notes.txt\"", Edit("RenameButton", "2"));
            _phone.Do("tap DoneButton");
            Assert.Equal(AppResources.TEXT_NOTCHANGEDNAME, _phone.Box.Text);
            _phone.Do("ok");
            _phone.Do("text NameText memo.txt");
            var screen = _phone.Do("tap DoneButton");

            // The content "hello" written by NasFolder moves with the rename.
            Assert.Equal("hello", File.ReadAllText(_nas.Local("/photos/memo.txt")));
            Assert.False(File.Exists(_nas.Local("/photos/notes.txt")));
            // memo.txt still sorts after beach.jpg among the files, so it keeps index 2.
            Assert.Contains("2 memo.txt", screen);
        }

        [Fact]
        public void Delete_CancelKeepsOkDeletesAllSelected()
        {
            OpenPhotos();

            // Selects zeta (0) and notes.txt (2); the delete asks first.
            Edit("DeleteButton", "0 2");
            Assert.Equal(AppResources.TEXT_DELETEFILE, _phone.Box.Text);
            _phone.Do("cancel");
            Assert.True(Directory.Exists(_nas.Local("/photos/zeta")));
            Assert.Equal(0, _phone.Ui(() => ((ListBox)_phone.FindName("AllListView")).SelectedItems.Count)); // left edit mode: none selected
            Assert.Empty(_phone.Errors);

            // Cancel left edit mode, so Edit enters it again and reselects the same items.
            Edit("DeleteButton", "0 2");
            var screen = _phone.Do("ok");

            Assert.False(Directory.Exists(_nas.Local("/photos/zeta")));
            Assert.False(File.Exists(_nas.Local("/photos/notes.txt")));
            // Only beach.jpg remains because .hidden is never listed.
            Assert.Equal(new[] { "beach.jpg" }, Shown.All.Select(i => i.Name));
            Assert.Contains("0 beach.jpg", screen);
        }

        [Fact]
        public void Copy_PastesIntoTheFolderBrowsedTo()
        {
            OpenPhotos();

            // Copy and Move open SelectFolderPage to browse for a target, starting in photos.
            Edit("CopyButton", "1 2");
            Assert.IsType<SelectFolderPage>(_phone.Page);
            var beach = _phone.Ui(() => App.Model.SelectFileInfo.All.Single(i => i.Name == "beach.jpg").Icon);
            Assert.Same(App.Model.Config.FileTypeList.TypeDictionary[FileTypeItem.FileTypeId.Picture].Icon, beach); // no thumbnails here

            Directory.Delete(_nas.Local("/photos/zeta"));   // gone before it is opened: its listing fails, photos stays current
            // Selecting zeta fails because it was deleted, and the "ok" below dismisses the error
            // box.
            _phone.Do("select ListView 0");
            _phone.Do("ok");
            // Up moves the picker from photos to the root, where index 0 is music.
            _phone.Do("tap UpButton");
            _phone.Do("select ListView 0");   // music
            // Pastes both selected files into the folder the picker is in.
            _phone.Do("tap PasteButton");

            Assert.IsType<FilesPage>(_phone.Page);
            Assert.Equal(NasFolder.Picture, File.ReadAllBytes(_nas.Local("/music/beach.jpg")));
            Assert.Equal("hello", File.ReadAllText(_nas.Local("/music/notes.txt")));
            // A copy leaves the source in place.
            Assert.True(File.Exists(_nas.Local("/photos/notes.txt")));
        }

        [Fact]
        public void Move_AsksBeforeOverwritingThenEmptiesTheSource()
        {
            // Puts an existing notes.txt in zeta before anything is listed, so the move meets a
            // name conflict.
            File.WriteAllText(_nas.Local("/photos/zeta/notes.txt"), "old");
            OpenPhotos();

            Edit("MoveButton", "1 2");
            _phone.Do("select ListView 0");   // zeta
            _phone.Do("tap PasteButton");
            // The prompt names the conflicting file.
            Assert.Equal(string.Format(AppResources.TEXT_OVERWRITEEXISTING, "notes.txt"), _phone.Box.Text);
            _phone.Do("cancel");
            // Cancelling abandons the whole move: beach.jpg, which had no conflict, also stays in
            // photos.
            Assert.True(File.Exists(_nas.Local("/photos/beach.jpg")));

            Edit("MoveButton", "1 2");
            _phone.Do("select ListView 0");
            _phone.Do("tap PasteButton");
            // Ok answers the overwrite prompt; the returned screen is the refreshed listing.
            var screen = _phone.Do("ok");

            // The moved notes.txt replaced the "old" one.
            Assert.Equal("hello", File.ReadAllText(_nas.Local("/photos/zeta/notes.txt")));
            Assert.True(File.Exists(_nas.Local("/photos/zeta/beach.jpg")));
            Assert.Equal(new[] { "zeta" }, Shown.All.Select(i => i.Name));
            Assert.Contains("0 zeta", screen);
        }

        [Fact]
        public void Move_AFolderIntoItselfShowsItsError()
        {
            OpenPhotos();

            // Selects zeta itself as the item to move.
            Edit("MoveButton", "0");
            // Browses into zeta, the selected folder, as the target.
            _phone.Do("select ListView 0");
            _phone.Do("tap PasteButton");

            Assert.Equal(AppResources.ERROR_CANNOTMOVEITSELF, _phone.Box.Text);
            _phone.Do("ok");
            // Zeta is still empty, so nothing was moved.
            Assert.Empty(Directory.GetFileSystemEntries(_nas.Local("/photos/zeta")));
        }

        [Fact]
        public void Share_MailsAUrlThatServesTheFileWithThePathAndExpiry()
        {
            OpenPhotos();

            Edit("ShareButton", "2");
            Assert.IsType<ExpiresPage>(_phone.Page);
            _phone.Do("pick DaysPicker 2");   // 3 days
            _phone.Do("tap DoneButton");

            // Shown records the tasks the app launched; exactly one mail is expected.
            var mail = Assert.Single(_phone.Shown);
            Assert.StartsWith("EmailComposeTask", mail);
            Assert.Contains("/photos/notes.txt", mail);
            // The expiry is today plus the three days picked, in short date format.
            Assert.Contains(DateTime.Now.AddDays(3).ToShortDateString(), mail);
            var url = Regex.Match(mail, "http://\\S+/axs/\\S+").Value;
            Assert.StartsWith(_nas.BaseUrl, url);
            // The URL taken from the mail body must serve notes.txt's content to a plain client
            // with no session.
            using (var client = new HttpClient())
                Assert.Equal("hello", client.GetStringAsync(url).Result);
        }

        [Fact]
        public void RefreshThumb_FetchesThePicturesThumbnailsAgain()
        {
            OpenPhotos();
            // Opening photos already loaded each picture's thumbnail; beach.jpg is the only
            // picture.
            var beach = Shown.Pictures.Single();
            Assert.Equal(NasFolder.Picture, beach.Thumbnail);

            var changed = new byte[] { 0x89, 0x50, 0x4E, 0x47, 9, 9 };
            File.WriteAllBytes(_nas.Local("/photos/beach.jpg"), changed);   // the stand-in's thumbnail is the picture itself
            // Refresh writes new bytes into the same item object, so the beach reference taken
            // above shows the change.
            _phone.Do("tap RefreshThumbMenu");

            Assert.Equal(changed, beach.Thumbnail);
            // A successful refresh leaves no message box.
            Assert.Null(_phone.Box);
        }

        [Fact]
        public void NotLoggedIn_OnlyShareIsOfferedAndTheNasRefusesAWrite()
        {
            // Not logged in, the menus are listed in the screen text as "[Name: label
            // (disabled)]".
            var screen = OpenPhotos(false);
            Assert.Contains("[AddFolderMenu: " + AppResources.MENU_ADDFOLDER + " (disabled)]", screen);
            Assert.Contains("[RefreshThumbMenu: " + AppResources.MENU_REFRESHTHUMB + " (disabled)]", screen);

            _phone.Do("tap EditButton");
            screen = _phone.Do("select AllListView 2");
            // Share carries no "(disabled)" suffix. The "\r" characters are removed so that "\n"
            // matches the line end.
            Assert.Contains("button ShareButton: " + AppResources.BUTTON_SHARE + "\n", screen.Replace("\r", ""));
            foreach (var b in new[] { "CopyButton", "MoveButton", "RenameButton", "DeleteButton" })
                Assert.Matches("button " + b + ": .* \\(disabled\\)", screen);

            // a write sent without a session, on the page's connection: the NAS's refusal and its message
            NasConnectionEventArgs result = null;
            // The page offers no enabled delete here, so the test calls the page's connection
            // directly on the UI thread.
            var done = new ManualResetEventSlim();
            _phone.Ui(() =>
            {
                var command = App.Model.CurrentNasConnection.Delete_GetCommand();
                command.NasConnectionFinished += (s, e) => { result = e; done.Set(); };
                App.Model.CurrentNasConnection.Delete_Execute(command, "/photos/notes.txt");
            });
            // The event fires off the UI thread; the test waits up to 10 seconds.
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(result.Succeeded);
            Assert.Equal(AppResources.ERROR_PERMISSIONDENIED, result.Text);
            Assert.True(File.Exists(_nas.Local("/photos/notes.txt")));
        }
    }
}
