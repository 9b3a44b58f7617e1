/*
 * Checks the guestbook on the test device. It covers writing an entry that reaches the server in
 * the UI language, validation toasts, the discard prompt on Cancel and Back, the offline state of
 * Save, and how a reload merges server entries into the list. The editor is reached through
 * OpenEditor, which signs in as admin with any extra launch options, opens the guestbook, waits
 * for at least one entry and taps Add New. A Save button followed directly by a line end is
 * enabled; one followed by "(disabled)" is not.
 */
using System;
using System.Linq;
using Android.StandIn;
using MiviLio.ViewModels;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class GuestbookTests
    {
        private const string Editor = "Write in the guestbook";
        private const string InternetRequired = "toast: An internet connection is required.";

        /// <summary>
        /// The discard prompt's lines, picked from the screen text by its "! Are you sure?" prefix.
        /// </summary>
        private static string[] Prompts(string screen) => TimelineTests.Lines(screen, "! Are you sure?");

        private static string OpenEditor(params string[] options)
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword, options);
            TestDevice.Open("Guestbook");
            // Waits for at least one listed entry, so that Add New is tapped on a loaded list.
            TestDevice.WaitFor(screen => TimelineTests.Lines(screen, "- ").Length > 0);
            Assert.True(Screen.Tap("Add New"));
            return TestDevice.WaitFor(screen => screen.Contains(Editor));
        }

        [Fact]
        public void WrittenEntryGoesToTheServerInTheChosenLanguageAndShowsFirst()
        {
            // Under the de-DE locale, the editor opens with a name already filled in.
            Assert.Contains("[editor Name: Anna]", OpenEditor("--locale", "de-DE"));
            // A new GUID makes the message unique, so Single below finds exactly this entry even
            // though the server's store is shared with other tests.
            var message = "Hello " + Guid.NewGuid().ToString("N");
            Assert.True(Screen.Type("Name", "Anna B."));
            Assert.True(Screen.Type("Message", message));
            Assert.True(Screen.Tap("Save"));
            var screen = TestDevice.WaitFor(s => !s.Contains(Editor));
            Assert.Contains("# Guestbook", screen);
            Assert.Contains("toast: The entry is saved; it shows in a moment.", screen);
            var stored = TestDevice.Store.Guestbook.Single(entry => entry.Message == message);
            Assert.Equal("Anna B.", stored.Name);
            // The server records an activity for the new entry, and its language comes from the
            // launch locale.
            Assert.Equal("de", TestDevice.Store.Activities.Single(a => a.Type == NotificationTypes.Guestbook && a.Ref == stored.ID).Language);

            Assert.True(Screen.Tap("Add New"));
            // A second editor opens with the name typed last.
            Assert.Contains("[editor Name: Anna B.]", TestDevice.WaitFor(s => s.Contains(Editor)));

            // The app caches the server's change list for a minute ("it shows in a moment"); a new start lists it first.
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            TestDevice.Open("Guestbook");
            Assert.StartsWith("- Anna B. | " + message, TimelineTests.Lines(TestDevice.WaitFor(s => s.Contains(message)), "- ")[0]);
        }

        [Theory]
        [InlineData("", "A fine message", "Please enter your name.")]
        [InlineData("Anna", "ok", "Please write a message of at least 3 characters.")]
        [InlineData("Anna", "   ", "Please write a message of at least 3 characters.")]
        public void SaveWithoutNameOrMessageToastsAndKeepsTheEditor(string name, string message, string toast)
        {
            OpenEditor();
            // The entry count taken before Save must be unchanged afterwards, so a refused Save
            // writes nothing to the server.
            var count = TestDevice.Store.Guestbook.Count;
            Assert.True(Screen.Type("Name", name));
            Assert.True(Screen.Type("Message", message));
            Assert.True(Screen.Tap("Save"));
            var screen = TestDevice.WaitFor(s => s.Contains("toast: "));
            Assert.Contains("toast: " + toast, screen);
            Assert.Contains(Editor, screen);
            // The button line ending right after "[Save]" shows that Save stays enabled after the
            // refusal.
            Assert.Contains("[Save]" + Environment.NewLine, screen);
            Assert.Equal(count, TestDevice.Store.Guestbook.Count);
        }

        [Fact]
        public void CancelAndBackCloseOnlyWhenTheUserConfirms()
        {
            OpenEditor();
            Assert.True(Screen.Tap("Cancel"));
            TestDevice.WaitFor(s => !s.Contains(Editor));
            Assert.True(Screen.Tap("Add New"));
            TestDevice.WaitFor(s => s.Contains(Editor));
            Assert.True(Screen.Type("Message", "Something typed"));
            Assert.True(Screen.Tap("Cancel"));
            var screen = Screen.Show();
            // Cancel closes the editor at once while it is empty. Once text has been typed, Cancel
            // asks first.
            Assert.Equal(new[] { "! Are you sure?: Discard the text you typed? [Yes] [No]" }, Prompts(screen));
            TimelineTests.DismissSocketErrors();
            Assert.True(Screen.Answer("No"));
            // No keeps the editor and its text, and the prompt is gone.
            Assert.Contains("[editor Message: Something typed]", screen = Screen.Show());
            Assert.Empty(Prompts(screen));

            TimelineTests.DismissSocketErrors();
            Screen.Back();
            // Back raises the same single prompt, and Yes closes the editor and returns to the
            // list.
            Assert.Single(Prompts(Screen.Show()));
            TimelineTests.DismissSocketErrors();
            Assert.True(Screen.Answer("Yes"));
            screen = TestDevice.WaitFor(s => !s.Contains(Editor));
            Assert.Contains("# Guestbook", screen);
            Assert.Empty(Prompts(screen));
        }

        [Fact]
        public void OfflineDisablesSaveWithTheInternetRequiredToast()
        {
            OpenEditor();
            // Going offline while the editor is open shows the toast and disables Save. Going
            // online enables it again.
            Screen.Offline();
            var screen = TestDevice.WaitFor(s => s.Contains(InternetRequired));
            Assert.Contains("[Save] (disabled)", screen);
            Screen.Online();
            Assert.Contains("[Save]" + Environment.NewLine, TestDevice.WaitFor(s => !s.Contains("(disabled)")));

            // A closed editor says nothing more; one opened offline starts disabled.
            Assert.True(Screen.Tap("Cancel"));
            Screen.Offline();
            // The toast must not show on the list page, which checks that the closed editor no
            // longer reacts to connectivity.
            Assert.DoesNotContain(InternetRequired, TestDevice.WaitFor(s => s.Contains("# Guestbook")));
            Assert.True(Screen.Tap("Add New"));
            screen = TestDevice.WaitFor(s => s.Contains(Editor));
            Assert.Contains(InternetRequired, screen);
            Assert.Contains("[Save] (disabled)", screen);
        }

        [Fact]
        public void ReloadInsertsEntriesByDateAndNeverTwice()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            var server = TestDevice.Store.GetGuestbookEntries();
            var shown = Phone.Main.Invoke(() =>
            {
                // The model is built on the main thread with two items already listed: a made-up
                // entry dated tomorrow with ID -1, and the server's last entry, which the reload
                // also returns.
                var model = new GuestbookViewModel(null);
                model.Items.Add(new GuestbookEntry { ID = -1, Date = DateTime.Now.AddDays(1) });
                model.Items.Add(server.Last());
                model.LoadItemsCommand.Execute(null);
                return model;
            });
            // Waits on the main loop, for at most 20 seconds, until the load finishes.
            Assert.True(Phone.Main.WaitFor(() => !shown.IsBusy, TimeSpan.FromSeconds(20)));
            var items = Phone.Main.Invoke(() => shown.Items.ToList());
            // No ID appears twice, so the preloaded server entry is not added again.
            Assert.Equal(items.Select(i => i.ID).Distinct(), items.Select(i => i.ID));
            // The order must equal a newest-first sort by date, so tomorrow's entry stays on top.
            Assert.Equal(items.OrderByDescending(i => i.Date).Select(i => i.ID), items.Select(i => i.ID));
            // Every listed ID is a server ID or the made-up -1.
            Assert.Subset(server.Select(i => i.ID).Append(-1).ToHashSet(), items.Select(i => i.ID).ToHashSet());
        }
    }
}
