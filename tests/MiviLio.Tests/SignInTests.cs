/*
 * Checks signing in and out. A right password reaches Activities with the full menu and a server
 * session. A stored account survives a relaunch on the same data folder, and refused sign-ins stay
 * on the sign-in page. Logout removes both the server session and the stored account.
 */
using System;
using Android.StandIn;
using MiviLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class SignInTests
    {
        private const string FullMenu = "- Activities\n- Galleries\n- Timeline\n- Messages\n- Guestbook\n- Settings\n- About\n- Logout\n";

        [Fact]
        public void RightPasswordSignsInAndOpensActivitiesWithTheFullMenu()
        {
            var screen = TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            Assert.Contains("# Activities", screen);
            Assert.Contains(FullMenu, TestDevice.Menu());
            // The token the app holds must match a server session of the admin.
            var token = DependencyService.Get<IAuthenticationService>().GetToken();
            Assert.Equal(TestDevice.Admin, TestDevice.Store.FindSession(token).User.Email);
        }

        [Fact]
        public void StoredAccountSurvivesARestart()
        {
            TestDevice.SignIn(TestDevice.Guest, TestDevice.GuestPassword);
            // Relaunching on the same data folder starts signed in, with no sign-in page.
            var screen = TestDevice.Launch("--data", Phone.AppFolder);
            Assert.Contains("# Activities", screen);
            Assert.DoesNotContain("Sign in with Google", screen);
            Assert.Contains(FullMenu, TestDevice.Menu());
        }

        [Theory]
        [InlineData(TestDevice.Admin, "", "toast: The application password is missing.")]
        [InlineData(TestDevice.Admin, "Guest-2024", "! Error: MiviLio.Entities.AuthenticationException: Sign-in failed: The application password is wrong.")]
        [InlineData(null, "Sunflower-42", "! Error: OAuth error = access_denied [OK]")]
        public void RefusedSignInStaysOnTheSignInPage(string account, string password, string message)
        {
            // Without an account option, no account is on the device, and the sign-in flow ends in
            // an access_denied error. An empty password is refused with a toast. The guest's
            // password for the admin account is refused by the server.
            TestDevice.Launch(account == null ? new string[0] : new[] { "--account", account });
            Assert.True(Screen.Type("Application password", password));
            Assert.True(Screen.Tap("Sign in with Google"));
            var screen = TestDevice.WaitFor(s => s.Contains(message));
            Assert.Contains(message, screen);
            // Sign-in may be tried again at once.
            Assert.Contains("[Sign in with Google]" + Environment.NewLine, screen);
            // The not-signed-in toast shows only when a password was given, that is, only after a
            // sign-in attempt actually ran.
            Assert.Equal(password != "", Phone.Toasts.Contains("You are not signed in."));
            Assert.False(DependencyService.Get<IAuthenticationService>().IsAuthenticated);
        }

        [Fact]
        public void LogoutEndsTheSessionAndForgetsTheAccount()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            var token = DependencyService.Get<IAuthenticationService>().GetToken();

            var screen = TestDevice.Open("Logout");
            Assert.Contains("[Sign in with Google]", screen);
            // The server no longer knows the old token, and the menu shrinks to Sign in and About.
            Assert.Null(TestDevice.Store.FindSession(token));
            var menu = TestDevice.Menu();
            Assert.Contains("# Menu\n- Sign in\n- About\n", menu);
            Assert.DoesNotContain("- Logout", menu);

            // No account is left to start signed in with.
            Assert.Contains("[Sign in with Google]", TestDevice.Launch("--data", Phone.AppFolder));
        }
    }
}
