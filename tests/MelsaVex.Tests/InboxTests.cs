/*
 * Checks the inbox screen. Opening it pulls events from the server, filtered by the tags stored in
 * preferences and by the last event mark, then lists them from the local table. Further tests
 * cover opening a single message and how a pushed message updates the count, the badge and the
 * home label.
 */
using System;
using System.Linq;
using Android;
using Android.Views;
using Android.Widget;
using MelsaVex.Model;
using Xunit;

namespace MelsaVex.Tests
{
    public class InboxTests : AppTest
    {
        /// <summary>
        /// Milliseconds since year one (100-nanosecond ticks divided by 10000), well above the
        /// first-start event mark, so every stamp offset counts as newer.
        /// </summary>
        readonly long stamp = DateTime.UtcNow.Ticks / 10000;

        /// <summary>
        /// Builds an event dated yesterday whose Id equals its title, so unique titles also serve
        /// as unique keys.
        /// </summary>
        NgEvent Event(string title, string type, long updateDate, bool deleted = false) =>
            new NgEvent { Id = title, Title = title, Description = "About " + title, Type = type, EventDate = DateTime.Now.AddDays(-1), UpdateDate = updateDate, IsDeleted = deleted };

        [Fact]
        public void InboxPullsNewerFollowedEventsAndListsLocalOnesNewestFirst()
        {
            Start();
            // Only News should appear: Old's date of 5 is below the mark, Volunteers is not
            // followed by default, and Gone is deleted.
            Post("NgEvent", Event("News" + Unique, "Recent News", stamp + 1));
            Post("NgEvent", Event("Old" + Unique, "Recent News", 5));
            Post("NgEvent", Event("Volunteer" + Unique, "Volunteers", stamp + 2));
            Post("NgEvent", Event("Gone" + Unique, "Upcoming Events", stamp + 3, true));
            Tap("imgEvent");
            See("lblTitle: News" + Unique);
            var screen = Phone.Screen();
            Assert.Contains("[0] lblWho: Message from Jordan Smith", screen);
            Assert.Contains("lblWho: TORLELIN News | lblDate: " + DateTime.Now.AddDays(-1).ToString("dd MMM yyyy") + " | lblTitle: News" + Unique, screen);
            Assert.DoesNotContain("Old" + Unique, screen);
            Assert.DoesNotContain("Volunteer" + Unique, screen);
            Assert.DoesNotContain("Gone" + Unique, screen);
            // Opening the inbox resets the count and badge to zero. It also moves the mark to at
            // least stamp + 3, so even the deleted event advances it.
            Assert.Equal("0", Pref("MsgCount"));
            Assert.Equal(0, Phone.Badge);
            Assert.True(long.Parse(Pref("LastEvent")) >= stamp + 3);

            Back();
            // Offline, the inbox warns but still lists the rows already stored locally.
            Phone.Online = false;
            Tap("imgEvent");
            Assert.Contains("No Internet", Phone.Toasts);
            See("lblTitle: News" + Unique);

            Back();
            // Once every local row is marked deleted, nothing is left to list and the empty label
            // shows.
            foreach (var local in DataTools.EventTable.ToListAsync().Result)
            {
                local.IsDeleted = true;
                DataTools.EventTable.UpdateAsync(local).Wait();
            }
            Tap("imgEvent");
            See("lblNoData");
        }

        [Fact]
        public void InboxFollowsTheTagsTheUserChose()
        {
            Start();
            SetPref("TagMessage", "false");
            SetPref("TagVolunteer", "true");
            SetPref("TagState", "true");
            // With messages off and volunteers on, only the volunteer event is listed. The state
            // event is held back while MyState does not match its type.
            Post("NgEvent", Event("Leader" + Unique, "Jordan Smith Message", stamp + 1));
            Post("NgEvent", Event("Volunteer" + Unique, "Volunteers", stamp + 2));
            Post("NgEvent", Event("Chapter" + Unique, "S" + Unique, stamp + 3));
            Tap("imgEvent");
            See("lblTitle: Volunteer" + Unique);
            Assert.DoesNotContain("Leader" + Unique, Phone.Screen());
            Assert.DoesNotContain("Chapter" + Unique, Phone.Screen());

            Back();
            // After the first visit the mark is at least stamp + 2, so the state event at stamp +
            // 3 is still newer. It is pulled once MyState matches its type and is labelled as that
            // state's chapter.
            SetPref("MyState", "S" + Unique);
            Tap("imgEvent");
            See("lblWho: TORLELIN S" + Unique + " State Chapter");
        }

        [Fact]
        public void TappingAnInboxRowShowsTheMessage()
        {
            Start();
            Tap("imgEvent");
            See("lblTitle: TORLELIN Welcomes You");
            var welcome = DataTools.EventTable.ToListAsync().Result.Single(e => e.Title == "TORLELIN Welcomes You");
            // Row 0 is the welcome message, and tapping it shows its title, its time and its full
            // description.
            Phone.Item(0);
            Screen("AboutActivity");
            See("lblTitle: TORLELIN Welcomes You");
            See("lblDate: " + welcome.EventDate.ToString("h:mm tt"));
            Assert.Equal(welcome.Description, Phone.Top.FindViewById<TextView>(Resource.Id.lblText).Text);
        }

        [Fact]
        public void PushedMessageCountsNotifiesAndShowsOnHome()
        {
            Start();
            // A push raises the count from 1 to 2 and the badge with it. The home screen shows the
            // new count after returning from another screen.
            Phone.Push("Rally " + Unique);
            Assert.Equal("2", Pref("MsgCount"));
            Assert.Equal(2, Phone.Badge);
            Assert.Equal("Rally " + Unique, Phone.Notifications[1].Text);
            Assert.Equal(typeof(MainActivity), Phone.Notifications[1].ContentIntent.Intent.Component);
            Tap("llDonate");
            Back();
            See("lblMessage: 2");
        }
    }
}
