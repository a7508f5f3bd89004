/*
 * Drives the home screen through the shared test harness. Each test starts the app, acts on views
 * by id or menu caption, and checks the test phone, stored preferences, local tables and server
 * rows. Data is seeded through Post, Settings and SetPref before or between Start calls. Later
 * checks depend on what an earlier Start left behind, so the steps within a test must keep their
 * order.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using Android.Widget;
using MelsaVex.Model;
using Xunit;

namespace MelsaVex.Tests
{
    public class HomeTests : AppTest
    {
        [Fact]
        public void FirstStartWelcomesAndLaterStartsShowTheSavedCount()
        {
            // The first start on a clean install stores one welcome message, so the count label,
            // the badge and the notification all reflect it.
            Start();
            See("lblMessage: 1");
            Assert.Equal(1, Phone.Badge);
            Assert.Equal("TORLELIN Welcomes You", Phone.Notifications[1].Title);
            Assert.Equal(typeof(MainActivity), Phone.Notifications[1].ContentIntent.Intent.Component);
            // The event mark starts as today's date in yyyyMMdd form with four zeros appended, a
            // number far below the millisecond stamps that InboxTests give their events.
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd") + "0000", Pref("LastEvent"));
            Assert.Equal(Android.Content.PM.Permission.Granted, Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Phone.Top, Manifest.Permission.WriteExternalStorage));

            // A later start shows whatever MsgCount holds rather than recounting. The single event
            // row shows that the welcome message is not stored a second time.
            SetPref("MsgCount", "3");
            Start();
            See("lblMessage: 3");
            Assert.Single(DataTools.EventTable.ToListAsync().Result);

            // With a zero count, no message label is rendered. MyState is set here because
            // SettingsTests expect a state prompt dialog on a zero-count start with no state.
            SetPref("MsgCount", "0");
            SetPref("MyState", "Lagos");
            Start();
            Assert.DoesNotContain("lblMessage", Phone.Screen());
        }

        [Fact]
        public void StartupSyncPullsNewerProfilesOfEachOfficeSetAndUpsertsContacts()
        {
            // Each office set keeps the newest profile update date pulled so far, and both marks
            // begin at 10 here.
            Start();
            string state = "S" + Unique, other = "T" + Unique;
            DataTools.OfficeSetTable.InsertAsync(new NgOfficeSet { Type = "Governor", State = state, UpdateDate = 10 }).Wait();
            DataTools.OfficeSetTable.InsertAsync(new NgOfficeSet { Type = "Senate", State = state, UpdateDate = 10 }).Wait();
            DataTools.ContactTable.InsertAsync(new NgContacts { Id = "c" + Unique, State = state, ContactName = "Old" }).Wait();
            // Expected outcomes: g1 (20, other state) is pulled and g2 (5) is not, so governor
            // profiles are chosen by date alone. n1 (30, this state) is pulled and n2 (40, other
            // state) is not, so senate profiles are also limited to the set's state.
            Post("NgProfile", new NgProfile { Id = "g1" + Unique, Office = "Governor", State = other, UpdateDate = 20 });
            Post("NgProfile", new NgProfile { Id = "g2" + Unique, Office = "Governor", State = state, UpdateDate = 5 });
            Post("NgProfile", new NgProfile { Id = "n1" + Unique, Office = "Senate", State = state, UpdateDate = 30 });
            Post("NgProfile", new NgProfile { Id = "n2" + Unique, Office = "Senate", State = other, UpdateDate = 40 });
            Post("NgContacts", new NgContacts { Id = "c" + Unique, State = state, ContactName = "New" });
            Settings(new Helper.Settings { Id = "s", Caption = "Governorship " + Unique });

            Start();
            // The null-conditional covers a contact table that start has not yet created. Waiting
            // for the new name marks the end of the sync.
            WaitFor(() => DataTools.ContactTable?.ToListAsync().Result.Any(c => c.ContactName == "New") == true, "contact sync");
            var ids = DataTools.ProfileTable.ToListAsync().Result.Select(p => p.Id).ToList();
            Assert.Contains("g1" + Unique, ids);
            Assert.Contains("n1" + Unique, ids);
            Assert.DoesNotContain("g2" + Unique, ids);
            Assert.DoesNotContain("n2" + Unique, ids);
            var marks = DataTools.OfficeSetTable.ToListAsync().Result;
            // The senate mark becomes exactly 30 from n1. The governor mark is only bounded below
            // by 20, because any newer governor profile on the server, whatever its state, also
            // counts.
            Assert.Equal(30, marks.Single(m => m.Type == "Senate").UpdateDate);
            Assert.True(marks.Single(m => m.Type == "Governor").UpdateDate >= 20);
            // The server contact shares the local Id, so it replaces the old row instead of adding
            // a second one.
            Assert.Single(DataTools.ContactTable.ToListAsync().Result, c => c.Id == "c" + Unique);
            Assert.Equal("Governorship " + Unique, Tools.electionType);
        }

        [Fact]
        public void NewerAppVersionPromptsUntilAnswered()
        {
            // Version 1 is not treated as newer, so no prompt appears. Waiting on the caption
            // proves the settings were read before the dialog check.
            Settings(new Helper.Settings { Id = "s", AppVersion = 1, Caption = Unique });
            Start();
            WaitFor(() => Tools.electionType == Unique, "settings");
            Phone.Idle();
            Assert.Null(Phone.Dialog);

            // Version 2 prompts. The positive answer tries to open the store, which fails on the
            // test phone with a toast, and newUpdate is cleared.
            Settings(new Helper.Settings { Id = "s", AppVersion = 2 });
            Start();
            WaitFor(() => Phone.Dialog?.Title == "New Version Available", "prompt");
            Press("positive");
            Assert.Contains("Sorry, Unable to open play store!", Phone.Toasts);
            Assert.False(Tools.newUpdate);

            // The next start prompts again because the failed store attempt settled nothing. The
            // negative answer just closes the dialog.
            Start();
            WaitFor(() => Phone.Dialog?.Title == "New Version Available", "prompt");
            Press("negative");
            Assert.Null(Phone.Dialog);
            Assert.False(Tools.newUpdate);
        }

        [Fact]
        public void ResultsOpenTheSettingsAddressAndLoadSettingsWhenMissing()
        {
            Start();
            string url = "https://results.example/" + Unique;
            // Event2 switches the results link on and Event holds its address. These settings are
            // written after start, yet the tap still reaches them.
            Settings(new Helper.Settings { Id = "s", Event = url, Event2 = true });
            // Offline, the tap stops at an Internet Required dialog and opens nothing.
            Phone.Online = false;
            Tap("llResult");
            Assert.Equal("Internet Required", Phone.Dialog?.Title);
            Back();

            Phone.Online = true;
            Tap("llResult");
            WaitFor(() => Phone.Opened.Contains(url), url);
            // One online tap is expected to produce two identical connecting toasts.
            Assert.Equal(new[] { "Connecting. Please wait...", "Connecting. Please wait..." }, Phone.Toasts);

            // With Event2 off, and after a start that has loaded these settings, the tap only
            // reports that results are unavailable.
            Settings(new Helper.Settings { Id = "s", Event = url, Event2 = false, Caption = Unique });
            Start();
            WaitFor(() => Tools.electionType == Unique, "settings");
            Tap("llResult");
            Assert.Equal(new[] { "Election Result is not Currently Available" }, Phone.Toasts);
            Assert.Empty(Phone.Opened);
        }

        [Fact]
        public void DonateOpensTheDonationPage()
        {
            Start();
            Tap("llDonate");
            Screen("DonateActivity");
            Tap("imgDonate");
            Assert.Equal(new[] { "https://www.gofundme.com/campaign2019" }, Phone.Opened);
            Tap("imgBack");
            Screen("MainActivity");
        }

        [Fact]
        public void LinksOpenTheirPages()
        {
            Start();
            foreach (var id in new[] { "llMembership", "imgFacebook", "imgTwitter", "imgInsta" })
                Tap(id);
            // Pages open in the order they were tapped, one per link.
            Assert.Equal(new[] { "https://party.example/members/", "https://web.facebook.com/exampleparty/", "https://twitter.com/exampleparty/", "https://www.instagram.com/exampleparty/" }, Phone.Opened);
        }

        [Fact]
        public void ChapterMenuOpensEachItem()
        {
            Start();
            foreach (var text in new[] { "Constitution", "Manifesto" })
            {
                Menu("TORLELIN " + text);
                See("lbl_Header: TORLELIN " + text);
                // Each chapter screen shows the text of its matching asset file, unchanged.
                Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", text + ".txt")), Phone.Top.FindViewById<TextView>(Resource.Id.lblConstitution).Text);
                Back();
            }
            Menu("Tell a Friend via WhatsApp");
            Menu("Send message to TORLELIN");
            // Sharing and messaging both fail on the test phone with the same connection toast,
            // hence a count of two.
            Assert.Equal(2, Phone.Toasts.Count(t => t == "Cannot access page. Check your connection"));
            Menu("Visit TORLELIN Website");
            Assert.Equal(new[] { "https://party.example/" }, Phone.Opened);
            Menu("Notification Settings");
            Screen("NotificationActivity");
            Back();
            Menu("My Inbox");
            Screen("EventActivity");
        }

        [Fact]
        public void BackOnHomeWarnsThenCloses()
        {
            Start();
            // The first back press only warns; the activity ends on the second press.
            Back();
            Assert.Equal(new[] { "Please press again to close" }, Phone.Toasts);
            Assert.False(Phone.Ended);
            Back();
            Assert.True(Phone.Ended);
        }
    }
}
