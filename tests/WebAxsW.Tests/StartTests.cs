using PhoneHost;
using WebAxsW.Resources;
using Xunit;

namespace WebAxsW.Tests
{
    // The start as PhoneHost does it (App, Launching, the manifest's start page), on a phone with no NAS registered.
    public class StartTests
    {
        [Fact]
        public void StartOpensMainPageSayingNoNasIsRegistered()
        {
            // Cleared so no NAS is registered.
            Phone.ClearStorage();
            using (var phone = new Phone())
            {
                var screen = phone.Start();

                Assert.IsType<MainPage>(phone.Page);
                Assert.Contains(AppResources.TEXT_EMPTYNASINFO, screen);
                Assert.Contains("[NewButton: " + AppResources.BUTTON_NEW + "]", screen);
                // Edit is disabled while the list is empty.
                Assert.Contains("[EditButton: " + AppResources.BUTTON_EDIT + " (disabled)]", screen);
                Assert.Empty(phone.Errors);
            }
        }
    }
}
