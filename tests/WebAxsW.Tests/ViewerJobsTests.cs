/*
 * Runs the viewer pages end to end. A NasFolder serves a local directory as the NAS, and a
 * PhoneHost Phone runs the app against it. Each test opens a share and taps a file, then checks
 * the page shown, the fetched bytes, request URIs, message boxes or launched tasks. The
 * constructor adds files to the NAS folder and points saved pictures at a temp folder of its own;
 * Dispose closes the phone, then the NAS, then deletes that folder. xUnit builds a new instance
 * for each test, so every test starts from the same files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneHost;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using Xunit;

namespace WebAxsW.Tests
{
    // The viewer jobs through the phone against NasFolder's NAS: pictures, text, video/music, documents, suspend and resume.
    // Added here: photos/cat.png, dog.jpg, eel.gif (four pictures with beach.jpg), u16.txt, "a b#1&ü.pdf"; music/song.mp3, clip.mp4.
    public class ViewerJobsTests : IDisposable
    {
        /// <summary>
        /// The order matches the order of the list, so the pictures show as "1/4" to "4/4" in this
        /// order.
        /// </summary>
        static readonly string[] Pictures = { "beach.jpg", "cat.png", "dog.jpg", "eel.gif" };

        readonly NasFolder _nas = new NasFolder();
        readonly Phone _phone = new Phone();
        /// <summary>
        /// The Guid makes the folder unique to each instance. It is not created here, so it exists
        /// only after a save.
        /// </summary>
        readonly string _saved = Path.Combine(Path.GetTempPath(), "webaxs-saved-" + Guid.NewGuid().ToString("N"));

        public ViewerJobsTests()
        {
            // Skip(1) leaves out beach.jpg, which NasFolder already serves.
            foreach (var name in Pictures.Skip(1))
                File.WriteAllBytes(_nas.Local("/photos/" + name), Bytes(name));
            // 0xFF 0xFE is the UTF-16 little-endian byte order mark, and Encoding.Unicode writes
            // UTF-16 little-endian text after it.
            File.WriteAllBytes(_nas.Local("/photos/u16.txt"), new byte[] { 0xFF, 0xFE }.Concat(Encoding.Unicode.GetBytes("Hi <é>")).ToArray());
            File.WriteAllText(_nas.Local("/photos/a b#1&ü.pdf"), "%PDF");
            File.WriteAllText(_nas.Local("/music/song.mp3"), "mp3");
            File.WriteAllText(_nas.Local("/music/clip.mp4"), "mp4");
            // The host's folder setting is static, so it is set again for each instance.
            Host.SavedPicturesFolder = _saved;
        }

        public void Dispose()
        {
            _phone.Dispose();
            _nas.Dispose();
            if (Directory.Exists(_saved)) Directory.Delete(_saved, true);
        }

        /// <summary>
        /// beach.jpg gets the plain picture bytes. Each other picture appends its own name to them,
        /// so CenterData tells which picture is centered; for example, it equals Bytes("eel.gif")
        /// only while eel.gif is shown.
        /// </summary>
        static byte[] Bytes(string name) { return name == Pictures[0] ? NasFolder.Picture : NasFolder.Picture.Concat(Encoding.ASCII.GetBytes(name)).ToArray(); }

        PicturesViewModel Shown { get { return _phone.Ui(() => App.Model.CurrentPicturesInfo); } }

        /// <summary>
        /// The bytes held in the slot of the centered picture.
        /// </summary>
        byte[] CenterData { get { return _phone.Ui(() => Shown.PictureData[Shown.CenterPictureIndex]); } }

        /// <summary>Opens the share (music 0, photos 1), then the named item of its list; returns the screen.</summary>
        string Open(int share, string name, Action settings = null)
        {
            _nas.Open(_phone);
            if (settings != null) _phone.Ui(settings);
            _phone.Do("select ListView " + share);
            return Select(name);
        }

        /// <summary>Taps the named item of FilesPage's list.</summary>
        string Select(string name)
        {
            // The regex matches a screen line that starts with a newline, two spaces, an index and
            // the exact name, followed by " |" or a line end. Group 1 is that index. With no match
            // the index is empty.
            return _phone.Do("select AllListView " + Regex.Match(_phone.Screen, @"\n  (\d+) " + Regex.Escape(name) + @"( \||\r?\n)").Groups[1].Value);
        }

        [Fact]
        public void Pictures_ShowFlickWrapSlideshowAndSave()
        {
            var screen = Open(1, "beach.jpg");
            Assert.IsType<PicturesPage>(_phone.Page);
            Assert.Contains("1/4", screen);
            Assert.Equal(NasFolder.Picture, CenterData);
            // The first connection slot's request URI shows which RPC fetched the centered
            // picture.
            var uri = _phone.Ui(() => Shown.ConnInfo[0].ConnectionCommand.InnerCommand.RequestUri.AbsoluteUri);
            Assert.Contains("/rpc/thumbnail/photos/beach.jpg?size=4L", uri); // the stand-in NAS is 3.3, which no longer has 3L

            // Flicking left from 1/4 goes to 2/4. Two flicks right then go to 1/4 and wrap round
            // to 4/4.
            Assert.Contains("2/4", _phone.Do("flick left"));
            _phone.Do("flick right");
            Assert.Contains("4/4", _phone.Do("flick right"));
            Assert.Equal(Bytes("eel.gif"), CenterData);

            _phone.Do("tap SlideshowButton");
            Assert.False(_phone.Ui(() => _phone.Page.ApplicationBar.IsVisible));
            // Waiting one slideshow interval plus an 800 ms margin lets the show step once, from
            // 4/4 round to the first picture. Settle then lets the pending UI work finish.
            Thread.Sleep(App.Model.Settings.SlideShowInterval * 1000 + 800);
            _phone.Settle();
            Assert.Equal(0, _phone.Ui(() => Shown.FileInfoIndex[Shown.CenterPictureIndex])); // wrapped to the first
            // Tapping the content stops the slideshow and brings its button back.
            screen = _phone.Do("tap ContentPanel");
            Assert.Contains("[SlideshowButton: " + AppResources.BUTTON_SLIDESHOW + "]", screen);
            Assert.Contains("1/4", screen);

            _phone.Do("tap SaveImageMenu");
            Assert.Equal(AppResources.TEXT_SAVEDIMAGE, _phone.Box.Text);
            _phone.Do("ok");
            // The saved file takes the NAS file's name and holds the bytes that were shown.
            Assert.Equal(NasFolder.Picture, File.ReadAllBytes(Path.Combine(_saved, "beach.jpg")));
            Assert.Empty(_phone.Errors);
        }

        [Fact]
        public void Pictures_OriginalImageSettingFetchesTheFile_AndAPictureNotRetrievedIsNotSaved()
        {
            // The settings action runs after the NAS is opened and before the share is chosen, so
            // the option applies to this view.
            Open(1, "cat.png", () => App.Model.Settings.ShowOriginalImage = true);
            Assert.Equal(Bytes("cat.png"), CenterData);
            Assert.Contains("/rpc/cat/photos/cat.png", _phone.Ui(() => Shown.ConnInfo[1].ConnectionCommand.InnerCommand.RequestUri.AbsoluteUri));

            // eel.gif is deleted after the list was read, so it still appears in the list but
            // fails when flicked to from dog.jpg.
            File.Delete(_nas.Local("/photos/eel.gif"));
            _phone.Do("back");
            Select("dog.jpg");
            _phone.Do("flick left");
            Assert.Equal(AppResources.ERROR_NOSUCHFILEORFOLDER, _phone.Box.Text);
            _phone.Do("ok");
            _phone.Do("tap SaveImageMenu");
            Assert.Equal(AppResources.TEXT_IMAGENOTRETRIEVED, _phone.Box.Text);
            _phone.Do("ok");
            // A failed save leaves no saved-pictures folder behind.
            Assert.False(Directory.Exists(_saved));
        }

        [Fact]
        public void Text_OpensAsEscapedHtmlTitledWithTheName()
        {
            File.WriteAllText(_nas.Local("/photos/notes.txt"), "a<b>&\"'é\nline 2");
            var screen = Open(1, "notes.txt");

            Assert.IsType<TextPage>(_phone.Page);
            Assert.Contains("notes.txt", screen);
            // Each of < > & " ' and é becomes a numeric character reference, and every line, the
            // last one included, ends with <br>.
            Assert.Equal("a&#60;b&#62;&#38;&#34;&#39;&#233;<br>line 2<br>", _phone.Ui(() => ((WebBrowser)_phone.Page.FindName("Browser")).SaveToString()));
        }

        [Fact]
        public void Text_Utf16WithItsByteOrderMarkIsRead_AndAFileOverTheLimitDoesNotOpen()
        {
            Open(1, "u16.txt");
            // Because of its byte order mark, the file decodes as UTF-16 and not as single-byte
            // text.
            Assert.Equal("Hi &#60;&#233;&#62;<br>", _phone.Ui(() => ((WebBrowser)_phone.Page.FindName("Browser")).SaveToString()));

            // 5 * 1024 * 1024 + 1 = 5242881 bytes, one byte over a 5 MB limit.
            using (var big = File.Create(_nas.Local("/photos/big.txt"))) big.SetLength(5 * 1024 * 1024 + 1);
            Open(1, "big.txt", () => App.Model.Settings.FileSizeLimit = 5);
            Assert.Equal(string.Format(AppResources.TEXT_OVERSIZELIMIT, 5), _phone.Box.Text);
            _phone.Do("ok");
            // After the box is dismissed, the app stays on the file list.
            Assert.IsType<FilesPage>(_phone.Page);
        }

        [Fact]
        public void VideoAndMusic_LaunchTheMediaPlayerOnTheResolvedShareUrl()
        {
            Open(0, "song.mp3");
            _phone.Do("back");
            Select("clip.mp4");

            // Shown records each launched task in the order it was launched.
            Assert.Equal(2, _phone.Shown.Count);
            // The media URL is the NAS base, then dl/axs/, a hex token and the file name.
            Assert.Matches("^MediaPlayerLauncher: " + Regex.Escape(_nas.BaseUrl) + "dl/axs/[0-9a-f]+/song.mp3$", _phone.Shown[0]);
            Assert.Matches("^MediaPlayerLauncher: " + Regex.Escape(_nas.BaseUrl) + "dl/axs/[0-9a-f]+/clip.mp4$", _phone.Shown[1]);
        }

        [Fact]
        public void Documents_LaunchTheBrowserOnTheResolvedUrlWithItsNameEscaped()
        {
            Open(1, "a b#1&ü.pdf");

            // The name is escaped in the URL: space to %20, # to %23, & to %26, and ü to its UTF-8
            // bytes %C3%BC.
            Assert.Matches("^WebBrowserTask: " + Regex.Escape(_nas.BaseUrl) + "dl/axs/[0-9a-f]+/a%20b%231%26%C3%BC.pdf$", Assert.Single(_phone.Shown));
        }

        [Fact]
        public void SuspendAndResume_FilesAndPicturesPagesComeBackWorking_ClosingClearsTheState()
        {
            // zeta opens as a list, so deactivating stores that list's state under
            // CurrentFileInfoList.
            Open(1, "zeta");
            _phone.Do("deactivate");
            Assert.True(_phone.Ui(() => PhoneApplicationService.Current.State.ContainsKey("CurrentFileInfoList")));
            _phone.Do("activate");
            // Going back after the resume returns to the photos list, which still lists beach.jpg.
            Assert.Contains("beach.jpg", _phone.Do("back"));
            Select("beach.jpg");

            _phone.Do("deactivate");
            // Resuming restores the picture index and the bytes already fetched.
            Assert.Contains("1/4", _phone.Do("activate"));
            Assert.Equal(NasFolder.Picture, CenterData);
            Assert.Contains("3/4", _phone.Do("flick left") + _phone.Do("flick left"));
            Assert.Equal(Bytes("dog.jpg"), CenterData); // fetched after the resume

            _phone.Do("quit");
            // Quitting, unlike deactivating, clears the stored state.
            Assert.False(_phone.Ui(() => PhoneApplicationService.Current.State.ContainsKey("CurrentFileInfoList")));
            Assert.Empty(_phone.Errors);
        }

        [Fact]
        public void SuspendAndResume_LoginPageStillLogsIn()
        {
            _nas.Open(_phone);
            _phone.Do("tap LoginMenu");
            // The app is suspended and resumed while the login page is open; the fields typed in
            // after that must still log in.
            _phone.Do("deactivate");
            _phone.Do("activate");
            _phone.Do("text UserText " + NasFolder.User);
            _phone.Do("text PasswordText " + NasFolder.Password);

            // After logging in, the login menu reads as logout and the shared folders page is
            // shown.
            Assert.Contains("[LoginMenu: " + AppResources.MENU_LOGOUT + "]", _phone.Do("tap LoginButton"));
            Assert.IsType<SharedFoldersPage>(_phone.Page);
        }
    }
}
