/*
 * Checks how notification preferences become push hub tag registrations. The settings screen
 * writes tag and state preferences, and the home screen registers whenever PushRegId is zero.
 */
using System.Linq;
using Android;
using Firebase.Iid;
using WindowsAzure.Messaging;
using Xunit;

namespace MelsaVex.Tests
{
    public class SettingsTests : AppTest
    {
        [Fact]
        public void SettingsSwitchesSaveAndTheNextHomeScreenRegistersTheNewTags()
        {
            Start();
            Menu("Notification Settings");
            See("swMessage: Messages [on]");
            See("swVolunteer: Volunteers [off]");
            Tap("swMessage");
            Tap("swState");
            Phone.Type("spState", "Kano");
            Assert.Equal("false", Pref("TagMessage"));
            Assert.Equal("true", Pref("TagState"));
            Assert.Equal("Kano", Pref("MyState"));
            // Changing switches leaves PushRegId at 0, so registration waits for the return to
            // home.
            Assert.Equal("0", Pref("PushRegId"));
            Back();
            WaitFor(() => Pref("PushRegId") != "0", "registration");
            // With Messages off and the state switch on, the chosen state name is added to the
            // remaining default tags.
            Assert.Equal(new[] { "News", "Events", "Kano" }, NotificationHub.Registrations.Last());
        }

        [Fact]
        public void StatePromptShowsOncePerHomeScreenAndOpensSettings()
        {
            Start();
            SetPref("MsgCount", "0");
            Start();
            // A zero-count start shows the state prompt. Returning from settings does not show it
            // again.
            Assert.Equal("State Chapter Notification", Phone.Dialog?.Title);
            Press("positive");
            Screen("NotificationActivity");
            Back();
            Screen("MainActivity");
            Assert.Null(Phone.Dialog);
        }

        [Fact]
        public void TokenRefreshRegistersDefaultsAndHomeRegistersAgainOnlyAfterAChange()
        {
            Start();
            Assert.Equal(FirebaseInstanceId.Instance.Token, Pref("PushToken"));
            // The first start stores the token, registers the default tags and keeps a non-zero
            // registration id.
            Assert.Equal(new[] { "Message", "News", "Events" }, NotificationHub.Registrations.Single());
            Assert.NotEqual("0", Pref("PushRegId"));

            SetPref("TagNews", "false");
            SetPref("TagMember", "true");
            SetPref("TagState", "true");
            Start();
            // While PushRegId is set, changed tags alone trigger no registration.
            Assert.Empty(NotificationHub.Registrations);

            SetPref("PushRegId", "0");
            Start();
            WaitFor(() => NotificationHub.Registrations.Count == 1, "registration");
            // News is dropped and Members is added. No state name appears, since none is set in
            // this test.
            Assert.Equal(new[] { "Message", "Events", "Members" }, NotificationHub.Registrations.Single());
        }
    }
}
