/*
 * Checks the app's fixed rules without driving any page: a Config read from the current directory,
 * lookup of a file type by name, size texts, per-segment path escaping and the command URI
 * builder. Each test calls Config or a static method directly. The size test sets the thread's
 * culture, and the config test changes the working directory and restores it in a finally block.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using WebAxsW.Models;
using WebAxsW.Net;
using WebAxsW.ViewModels;
using Xunit;

namespace WebAxsW.Tests
{
    // The rules the jobs rest on: the app's configuration, file types, size texts and the WebAccess URLs.
    public class RulesTests
    {
        [Fact]
        public void ConfigReadsTheListsAndInfosTheAppUses()
        {
            var config = new Config();

            Assert.Equal(1, config.NasTypeList.Collection[0].Id);
            // Assert.Same shows that TypeDictionary holds the very item objects of Collection,
            // keyed by their Id.
            Assert.Same(config.NasTypeList.Collection[0], config.NasTypeList.TypeDictionary[1]);
            Assert.Equal(FileTypeItem.FileTypeId.Folder, config.FileTypeList.FolderItem.Id);
            Assert.Equal(FileTypeItem.FileTypeId.Other, config.FileTypeList.OtherItem.Id);
            Assert.Contains(2, config.SettingInfo.SlideShowIntervals);
            Assert.Contains(20, config.SettingInfo.FileSizeLimits);
            Assert.True(config.SettingInfo.TileItemsLimit > 0);
            Assert.EndsWith("/", config.ConnectionInfo.BuffaloNasUrl);
            Assert.Contains("(Version: 2.0.0.0;", config.ConnectionInfo.UserAgent);
            // A multiple of 1000 means the timeout is a whole number of seconds, held in
            // milliseconds.
            Assert.Equal(0, config.ConnectionInfo.DisconnectedTimeout % 1000);
            Assert.True(config.ConnectionInfo.SharedUrlLimitMin <= config.ConnectionInfo.SharedUrlLimitMax);
            Assert.False(string.IsNullOrEmpty(config.FeedbackInfo.FeedbackMailTo));

            // no Config.xml where the app runs: the construction fails with the cause, not a Config of nulls
            var dir = Directory.GetCurrentDirectory();
            // A fresh temp subdirectory is empty, so no Config.xml can be found from it.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            try
            {
                // ThrowsAny also passes for subclasses of IOException, such as a file-not-found
                // error.
                Assert.ThrowsAny<IOException>(() => new Config());
            }
            finally
            {
                // Restoring the directory lets later tests that build a Config find its file
                // again.
                Directory.SetCurrentDirectory(dir);
            }
        }

        [Fact]
        public void FileTypeIsFoundByExtensionWhateverItsCaseElseOther()
        {
            var types = new Config().FileTypeList;

            // A name with several dots and an upper-case JPG ending still resolves to Picture.
            Assert.Equal(FileTypeItem.FileTypeId.Picture, types.GetAssociationItem("IMG.0001.JPG").Id);
            Assert.Equal(FileTypeItem.FileTypeId.TextPlain, types.GetAssociationItem("memo.txt").Id);
            Assert.Same(types.OtherItem, types.GetAssociationItem("archive.unknown"));
            // A name with no extension at all also falls back to OtherItem.
            Assert.Same(types.OtherItem, types.GetAssociationItem("README"));
        }

        [Theory]
        [InlineData(0, "0 bytes")]
        [InlineData(999, "999 bytes")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(1048576, "1 MB")]
        public void SizeTextTakesTheUnitUnderAThousand(long size, string text)
        {
            // The invariant culture fixes the decimal point, so the expected "1.5 KB" matches.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Worked numbers: 999 stays in bytes; 1536 / 1024 = 1.5 gives "1.5 KB"; 1048576 / 1024
            // / 1024 = 1 gives "1 MB" with no decimals.
            Assert.Equal(text, FileInfoItemViewModel.ToSizeText(size));
        }

        [Theory]
        [InlineData("/share/a b&c#d%e?.txt", "/share/a%20b%26c%23d%25e%3F.txt")]
        [InlineData("/写真/夏.jpg", "/%E5%86%99%E7%9C%9F/%E5%A4%8F.jpg")]
        [InlineData("/", "/")]
        public void PathsAreEscapedPerSegmentAndBack(string path, string escaped)
        {
            // Slashes are kept, and the text between them is escaped: space to %20, & to %26, # to
            // %23, % to %25, ? to %3F, and non-ASCII letters to their UTF-8 percent bytes. The
            // root "/" is left as it is.
            Assert.Equal(escaped, HttpWebClientBase.EscapePath(path));
            // Unescaping must give back the exact path, so the two methods are inverses on these
            // inputs.
            Assert.Equal(path, HttpWebClientBase.UnescapePath(escaped));
        }

        [Theory]
        [InlineData("http://127.0.0.1:8080/nas/")]
        [InlineData("http://127.0.0.1:8080/nas")]
        public void CommandUriHasOneSlashBeforeRpc(string accessUrl)
        {
            // With or without a trailing slash on the access URL, exactly one slash comes before
            // "rpc". The already escaped path is appended unchanged, so its %20 is not escaped a
            // second time.
            Assert.Equal("http://127.0.0.1:8080/nas/rpc/ls/share/a%20b", WebAxsCommandBase.MakeUri(accessUrl, "ls", "/share/a%20b").AbsoluteUri);
            // A null path leaves only "rpc/" and the command name.
            Assert.Equal("http://127.0.0.1:8080/nas/rpc/user_config", WebAxsCommandBase.MakeUri(accessUrl, "user_config", null).AbsoluteUri);
        }
    }
}
