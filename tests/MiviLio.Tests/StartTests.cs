/*
 * Checks that a launch with no signed-in account shows the sign-in page with name, version and
 * password entry, and a menu holding only Sign in and About.
 */
using Android.StandIn;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignedOutStartShowsSignInPageWithItsMenu()
        {
            var screen = TestDevice.Launch();
            Assert.Contains("MiviLio 1.0", screen);
            Assert.Contains("[entry Application password: ]", screen);
            Assert.Contains("[Sign in with Google]", screen);

            var menu = TestDevice.Menu();
            Assert.Contains("- Sign in", menu);
            Assert.Contains("- About", menu);
            Assert.DoesNotContain("- Galleries", menu);

            // The menu closes 100 ms after the new page shows.
            Assert.True(Screen.Tap("About"));
            // Waits because the About page shows only after the tap.
            Assert.Contains("# About", TestDevice.WaitFor(s => s.Contains("# About")));
        }
    }
}
