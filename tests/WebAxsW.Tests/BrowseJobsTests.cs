/*
 * These tests drive the app as a user would, through a simulated phone talking to a local NAS
 * folder, and check the text the phone reports for the screen after each command. _phone.Do
 * returns that screen text; _phone.Box holds the open message box, or null when none is open;
 * _phone.Errors collects errors raised during the test; and _phone.Ui runs a read on the UI side.
 * xUnit creates a new instance of the class for each test, so every test starts with its own phone
 * and NAS and disposes both at the end.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using PhoneHost;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using Xunit;

namespace WebAxsW.Tests
{
    // The browsing jobs as a user does them through the phone, against NasFolder's NAS: connect, log in and out, browse.
    public class BrowseJobsTests : IDisposable
    {
        /// <summary>
        /// A menu item appears in the screen text as "[Name: label]". The same LoginMenu item shows
        /// the login label while logged out and the logout label while logged in, which is why the
        /// logout test taps LoginMenu again.
        /// </summary>
        static readonly string LoginMenu = "[LoginMenu: " + AppResources.MENU_LOGIN + "]";
        static readonly string LogoutMenu = "[LoginMenu: " + AppResources.MENU_LOGOUT + "]";

        readonly NasFolder _nas = new NasFolder();
        readonly Phone _phone = new Phone();

        public void Dispose()
        {
            // The phone is disposed before the NAS it was talking to.
            _phone.Dispose();
            _nas.Dispose();
        }

        /// <summary>
        /// This reads the model again on every access, through the UI side, so each assertion sees
        /// the current NAS entry.
        /// </summary>
        NasInfoItemViewModel Current { get { return _phone.Ui(() => App.Model.CurrentNasInfoItem); } }

        [Fact]
        public void Connect_ListsTheShares()
        {
            var screen = _nas.Open(_phone);

            Assert.IsType<SharedFoldersPage>(_phone.Page);
            // Carriage returns are stripped so that the expected "\n" layout matches on any
            // platform. The share ".sys" must not appear in the list.
            Assert.Contains("list ListView:\n  0 music\n  1 photos\n", screen.Replace("\r", ""));
            Assert.DoesNotContain(".sys", screen);
            Assert.Contains(LoginMenu, screen);
            Assert.Empty(_phone.Errors);
        }

        [Fact]
        public void Connect_AnUnregisteredNameOrAStoppedNasShowsItsErrorAndThePageStaysUsable()
        {
            // After the error box is dismissed with "ok", the page must still respond: ViewButton
            // switches the list to the icon view.
            _nas.Open(_phone, NasFolder.Entry("nobody"));
            Assert.Equal(AppResources.ERROR_BUFFALONASNAME, _phone.Box.Text);
            _phone.Do("ok");
            Assert.Contains("list IconView:", _phone.Do("tap ViewButton"));

            // With the NAS stopped, the error differs, and LoginMenu still leads to the login
            // page.
            _nas.Stop();
            _nas.Open(_phone);
            Assert.Equal(AppResources.ERROR_NASNOTFOUND, _phone.Box.Text);
            Assert.Contains(LoginMenu, _phone.Do("ok"));
            _phone.Do("tap LoginMenu");
            Assert.IsType<LoginPage>(_phone.Page);
        }

        [Fact]
        public void LoginKeepsTheSessionAndLogoutClearsIt()
        {
            _nas.Open(_phone);

            _phone.Do("tap LoginMenu");
            _phone.Do("text UserText " + NasFolder.User);
            _phone.Do("text PasswordText " + NasFolder.Password);
            var screen = _phone.Do("tap LoginButton");
            Assert.IsType<SharedFoldersPage>(_phone.Page);
            Assert.Contains(LogoutMenu, screen);
            Assert.Equal("webaxs_session", Current.SessionCookie.Name);

            screen = _phone.Do("tap LoginMenu");
            Assert.Contains(LoginMenu, screen);
            Assert.Contains("1 photos", screen);
            Assert.Null(Current.SessionCookie);
            Assert.Empty(_phone.Errors);
        }

        [Fact]
        public void Login_EmptyFieldsAndAWrongPasswordShowTheirMessages()
        {
            _nas.Open(_phone);
            _phone.Do("tap LoginMenu");

            // Validation runs in this order: the user name first, then the password, then the
            // server's answer. Each box has to be dismissed with "ok" before the next tap.
            _phone.Do("tap LoginButton");
            Assert.Equal(AppResources.TEXT_NOTINPUTUSER, _phone.Box.Text);
            _phone.Do("ok");
            _phone.Do("text UserText " + NasFolder.User);
            _phone.Do("tap LoginButton");
            Assert.Equal(AppResources.TEXT_NOTINPUTPASSWORD, _phone.Box.Text);
            _phone.Do("ok");
            _phone.Do("text PasswordText wrong");
            _phone.Do("tap LoginButton");
            Assert.Equal(AppResources.ERROR_LOGINFAILED, _phone.Box.Text);
            _phone.Do("ok");

            Assert.IsType<LoginPage>(_phone.Page);
            Assert.Null(Current.SessionCookie);
        }

        [Fact]
        public void AnEntrySavedWithAutoLoginLogsInWhenOpened()
        {
            var entry = NasFolder.Entry();
            entry.SaveUser = entry.SavePassword = entry.AutoLogin = true;
            entry.User = NasFolder.User;
            entry.Password = NasFolder.Password;

            var screen = _nas.Open(_phone, entry);

            // Box being null means no message box appeared, so the login happened without a
            // prompt.
            Assert.Null(_phone.Box);
            Assert.Contains(LogoutMenu, screen);
            Assert.NotNull(Current.SessionCookie);
        }

        [Fact]
        public void Browse_ShareSubfolderPivotsAndView()
        {
            _nas.Open(_phone);

            var screen = _phone.Do("select ListView 1");
            Assert.IsType<FilesPage>(_phone.Page);
            Assert.Contains("list AllListView:\n  0 zeta\n  1 beach.jpg | 7 bytes\n  2 notes.txt | 5 bytes\n", screen.Replace("\r", ""));
            Assert.DoesNotContain(".hidden", screen);
            var photos = _phone.Page;

            // Index 0 is the subfolder "zeta", which opens a new FilesPage. Going back must return
            // the very same page instance, not a new copy.
            Assert.Contains("list AllListView: (empty)", _phone.Do("select AllListView 0"));
            Assert.NotSame(photos, _phone.Page);
            _phone.Do("back");
            Assert.Same(photos, _phone.Page);

            // Pivot 1 lists pictures only, and pivot 2 lists videos. The picture's thumbnail bytes
            // are expected to equal the file's bytes.
            Assert.Contains("list PicturesList:\n  0 beach.jpg\n", _phone.Do("pick FilePivot 1").Replace("\r", ""));
            var picture = _phone.Ui(() => ((ListBox)_phone.Page.FindName("PicturesList")).Items.Cast<FileInfoItemViewModel>().Single());
            Assert.Equal(NasFolder.Picture, picture.Thumbnail);
            Assert.Contains("list VideosList: (empty)", _phone.Do("pick FilePivot 2"));

            _phone.Do("pick FilePivot 0");
            Assert.Contains("list AllIconView:", _phone.Do("tap ViewButton"));
            // The view choice is stored in the application settings under "IconView".
            Assert.Equal(true, IsolatedStorageSettings.ApplicationSettings["IconView"]);
            Assert.Contains("list IconView:", _phone.Do("tap UpButton"));
            Assert.IsType<SharedFoldersPage>(_phone.Page);
            Assert.Empty(_phone.Errors);
        }

        [Fact]
        public void Browse_OverTheTileLimitTheIconViewNoticeShowsOnce()
        {
            var limit = App.Model.Config.SettingInfo.TileItemsLimit;
            Directory.CreateDirectory(_nas.Local("/music/many"));
            // The loop runs limit + 1 times (i goes from 0 to limit). For example, a limit of 100
            // writes 101 pictures, one over the limit.
            for (var i = 0; i <= limit; i++)
                File.WriteAllBytes(_nas.Local("/music/many/p" + i + ".jpg"), NasFolder.Picture);
            _nas.Open(_phone);
            _phone.Do("tap ViewButton");
            _phone.Do("select IconView 0");

            // Opening the over-limit folder in icon view shows the notice box, and "ok" falls back
            // to the list view.
            _phone.Do("select AllIconView 0");
            Assert.Equal(string.Format(AppResources.TEXT_CHANGELISTVIEW, limit), _phone.Box.Text);
            Assert.Contains("list AllListView:", _phone.Do("ok"));

            // On the pictures pivot, the limit notice appears in the screen text itself rather
            // than as a message box.
            _phone.Do("pick FilePivot 1");
            Assert.Null(_phone.Box);
            Assert.Contains(string.Format(AppResources.NOTICE_OVERLIMITPICTURES, limit), _phone.Screen);
        }
    }
}
