/*
 * Drives MainPage's NAS list jobs, feedback and settings through Phone. Each test asserts on the
 * screen text, on the tasks and message boxes Phone records, and on the list read back from
 * storage with a new NasInfoListViewModel. Start clears storage before every test, so no stored
 * list carries over. List turns the screen into a short string, and Tree walks the visual tree to
 * find an item's image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using PhoneHost;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using Xunit;

namespace WebAxsW.Tests
{
    // The jobs on MainPage's NAS list (register, edit, delete, reorder), feedback and settings, driven through Phone
    // as PhoneHost does; each test lays out the phone's storage first. A restart is a new Start on the same storage.
    public class NasListJobsTests
    {
        /// <summary>A fresh phone whose NAS list holds the given entries (name, BuffaloNAS.com name = name in lower case).</summary>
        static Phone Start(params string[] names)
        {
            // Without this clear, entries stored by an earlier test would still be listed.
            Phone.ClearStorage();
            var list = new NasInfoListViewModel();
            foreach (var name in names)
                list.Collection.Add(new NasInfoItemViewModel { NasName = name, AccessInfo = name.ToLower() });
            // With no names, nothing is written and the app starts with no stored list.
            if (names.Length > 0)
                list.Write();
            var phone = new Phone();
            phone.Start();
            // The caller owns the phone and disposes it with using.
            return phone;
        }

        /// <summary>The NAS list as shown: "name | BuffaloNAS.com name" per item, "*" before a selected one.</summary>
        static string List(Phone phone)
        {
            // Keeps the lines indented by two spaces (the list items) and splits each at its first
            // space into index and text. Trimming digits from the index leaves "*" only for a
            // selected item. For example, "  *0 A | a" becomes "*A | a" and "  1 B | b" becomes "B
            // | b". The parts are joined with "; ".
            return string.Join("; ", phone.Screen.Split('\n').Where(l => l.StartsWith("  ")).Select(l => l.Trim().Split(new[] { ' ' }, 2))
                .Select(w => w[0].TrimEnd("0123456789".ToCharArray()) + w[1]));
        }

        static IEnumerable<DependencyObject> Tree(DependencyObject o)
        {
            // Lists the object itself first, then all its descendants, depth first.
            return new[] { o }.Concat(Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(o)).SelectMany(i => Tree(VisualTreeHelper.GetChild(o, i))));
        }

        [Fact]
        public void RegisterNasListsItWithItsIconAndKeepsItAcrossARestart()
        {
            using (var phone = Start())
            {
                phone.Do("tap NewButton");
                phone.Do("text NasNameText My NAS");
                phone.Do("text AccessInfoText mynas");
                // Picker index 1 is NasTypeList.Collection[1], which is stored as TypeId 2
                // (checked below).
                phone.Do("pick NasIconPicker 1");
                foreach (var s in new[] { "SaveUser", "SavePassword", "AutoLogin" })
                    phone.Do("switch " + s + "Switch on");
                phone.Do("text UserText admin");
                phone.Do("text PasswordText password");
                phone.Do("tap SaveButton");

                Assert.IsType<MainPage>(phone.Page);
                Assert.Equal("My NAS | mynas", List(phone));
                // Single requires exactly one Image in the first item's container.
                var icon = phone.Ui(() => Tree(((ListBox)phone.FindName("NasList")).ItemContainerGenerator.ContainerFromIndex(0)).OfType<Image>().Single().Source);
                Assert.Equal(App.Model.Config.NasTypeList.Collection[1].Url, ((BitmapImage)icon).UriSource.OriginalString);

                // A second Start on the same storage reloads the stored list.
                phone.Start();
                Assert.Equal("My NAS | mynas", List(phone));
                var nas = App.Model.NasInfoList.Collection.Single();
                // The stored values are TypeId, user, password and the three switches, all kept
                // because the switches were on.
                Assert.Equal(new object[] { 2, "admin", "password", true, true, true },
                    new object[] { nas.TypeId, nas.User, nas.Password, nas.SaveUser, nas.SavePassword, nas.AutoLogin });
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void SaveWarnsOfAMissingNameAndDropsCredentialsNotToBeSaved()
        {
            using (var phone = Start())
            {
                phone.Do("tap NewButton");
                // The first save has no name at all; the second has a name but no access name.
                // Each is refused with its own message.
                phone.Do("tap SaveButton");
                Assert.Equal(AppResources.TEXT_NOTINPUTNAME, phone.Box.Text);
                phone.Do("ok");
                phone.Do("text NasNameText My NAS");
                phone.Do("tap SaveButton");
                Assert.Equal(AppResources.TEXT_NOTINPUTBNASNAME, phone.Box.Text);
                phone.Do("ok");
                Assert.IsType<NasInfoPage>(phone.Page);
                // Both refused saves stored nothing.
                Assert.Empty(new NasInfoListViewModel().Read().Collection);

                // A user to keep but none given: nothing is kept, nor the password; a password not to keep is dropped.
                phone.Do("text AccessInfoText mynas");
                phone.Do("switch SaveUserSwitch on");
                phone.Do("switch AutoLoginSwitch on");
                phone.Do("text PasswordText password");
                phone.Do("tap SaveButton");

                var nas = new NasInfoListViewModel().Read().Collection.Single();
                // All three switches read false, and the password not to be kept is stored as "".
                Assert.Equal(new object[] { false, false, false, "" }, new object[] { nas.SaveUser, nas.SavePassword, nas.AutoLogin, nas.Password });
            }
        }

        [Fact]
        public void EditChangesTheSelectedEntryOnSaveAndNothingOnCancel()
        {
            using (var phone = Start("Home", "Office"))
            {
                // Edit mode lets NasList select an item for NasEditButton; index 1 is Office.
                phone.Do("tap EditButton");
                phone.Do("select NasList 1");
                phone.Do("tap NasEditButton");
                Assert.Contains(AppResources.PAGETITLE_EDITNASINFO, phone.Screen);
                phone.Do("text NasNameText Work");
                phone.Do("pick NasIconPicker 1");
                phone.Do("tap SaveButton");
                // Only the name changed; the access name stays "office".
                Assert.Equal("Home | home; Work | office", List(phone));
                Assert.Equal(2, new NasInfoListViewModel().Read().Collection[1].TypeId);

                phone.Do("tap EditButton");
                phone.Do("select NasList 0");
                phone.Do("tap NasEditButton");
                phone.Do("text NasNameText Nope");
                // Cancel drops the typed name.
                phone.Do("tap CancelButton");
                Assert.Equal("Home | home; Work | office", List(phone));
                Assert.Equal("Home", new NasInfoListViewModel().Read().Collection[0].NasName);
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedEntriesOnOkOnly()
        {
            using (var phone = Start("A", "B", "C"))
            {
                phone.Do("tap EditButton");
                // Selects A (0) and C (2); List marks them with "*".
                phone.Do("select NasList 0 2");
                phone.Do("tap NasDeleteButton");
                Assert.Equal(AppResources.TEXT_DELETENASINFO, phone.Box.Text);
                phone.Do("cancel");
                // Cancel keeps the selection, so the next delete needs no new select.
                Assert.Equal("*A | a; B | b; *C | c", List(phone));

                phone.Do("tap NasDeleteButton");
                phone.Do("ok");
                Assert.Equal("B | b", List(phone));
                Assert.Equal("B", new NasInfoListViewModel().Read().Collection.Single().NasName);

                // back leaves edit mode with nothing selected
                phone.Do("tap EditButton");
                phone.Do("select NasList 0");
                phone.Do("back");
                Assert.Equal("B | b", List(phone));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void ASharedUrlEntryOpensNoPageAndTheListStaysUsable()
        {
            Phone.ClearStorage();
            var list = new NasInfoListViewModel();
            // The entry is stored directly as a SharedNasUrl registration.
            list.Collection.Add(new NasInfoItemViewModel { NasName = "Link", AccessInfo = "link", RegistType = NasInfoItemViewModel.NasRegistType.SharedNasUrl });
            list.Write();
            using (var phone = new Phone())
            {
                phone.Start();
                // Selecting it leaves the phone on MainPage.
                phone.Do("select NasList 0");
                Assert.IsType<MainPage>(phone.Page);
                phone.Do("tap NewButton");
                Assert.IsType<NasInfoPage>(phone.Page);
            }
        }

        [Fact]
        public void ReorderedEntryKeepsItsPlaceAcrossARestart()
        {
            using (var phone = Start("A", "B", "C"))
            {
                phone.Do("tap EditButton");
                // Moves C from index 2 to index 0 in edit mode.
                phone.Do("move NasList 2 0");
                phone.Do("back");
                // Back ends edit mode, and the restart below shows that the new order was stored.
                Assert.Equal("C | c; A | a; B | b", List(phone));

                phone.Start();
                Assert.Equal("C | c; A | a; B | b", List(phone));
            }
        }

        [Fact]
        public void FeedbackComposesAMailUnlessConfigDisablesIt()
        {
            using (var phone = Start("A"))
            {
                phone.Do("tap FeedbackMenu");
                // The mail goes to the configured address with the feedback subject.
                Assert.Contains("EmailComposeTask: To=" + App.Model.Config.FeedbackInfo.FeedbackMailTo, phone.Shown.Single());
                Assert.Contains("Subject=" + AppResources.SUBJECT_FEEDBACK, phone.Shown.Single());

                // enabledFeedback false: a MainPage loaded then has no Feedback menu.
                App.Model.Config.FeedbackInfo.EnabledFeedback = false;
                phone.Do("back");
                phone.Ui(() => phone.Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative)));
                // Settle waits for the new page to finish loading before the screen is read.
                phone.Settle();
                Assert.DoesNotContain("FeedbackMenu", phone.Screen);
                Assert.Contains("[SettingsMenu:", phone.Screen);
            }
        }

        [Fact]
        public void SettingsShowAndKeepTheValuesAndOpenHelpAndCopyright()
        {
            using (var phone = Start())
            {
                var screen = phone.Do("tap SettingsMenu");
                var version = typeof(App).Assembly.GetName().Version.ToString();
                var copyright = typeof(App).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
                Assert.Contains("\n" + version + "\n", screen);
                Assert.Contains("\n" + copyright, screen);
                Assert.Contains(": *0 2", screen);                              // interval: 2 s
                Assert.Contains("| *2 20" + AppResources.UNIT_FILESIZELIMIT, screen); // limit: 20 MB

                // Index 2 is stored as a 5 s interval (checked below).
                phone.Do("pick SlideShowIntervalPicker 2");
                phone.Do("switch AutoLockDisableSwitch on");
                phone.Do("switch ShowOriginalImageSwitch on");
                // Index 5 is the no-limit option, stored as -1.
                phone.Do("pick FileSizeLimitPicker 5");

                phone.Do("tap HelpButton");
                Assert.Equal("WebBrowserTask: " + AppResources.URL_HELP, phone.Shown.Single());
                phone.Do("back");
                screen = phone.Do("tap CopyrightButton");
                Assert.IsType<CopyrightPage>(phone.Page);
                Assert.Contains((string)XElement.Load("Config/Copyright.xml"), screen.Replace("\r", ""));

                // After the restart, the pickers still show the stored choices.
                phone.Start();
                screen = phone.Do("tap SettingsMenu");
                Assert.Contains("| *2 5", screen);
                Assert.Contains("| *5 " + AppResources.OPTION_NOLIMIT, screen);
                var s = App.Model.Settings;
                Assert.Equal(new object[] { 5, true, true, -1 }, new object[] { s.SlideShowInterval, s.DisableAutoLock, s.ShowOriginalImage, s.FileSizeLimit });
                Assert.Empty(phone.Errors);
            }
        }
    }
}
