/*
 * Edits the push notification choices: six switches, each stored under its own Tag preference, and
 * a home state stored under MyState. There is no save button, because each change is written the
 * moment it happens. Every real change also sets PushRegId to "0", so registration can run again
 * with the new choices. Nothing here talks to the network.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MelsaVex.Model;

namespace MelsaVex
{
    [Activity(Label = "Notification Settings", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class NotificationActivity : Activity
    {
        private Tools tool;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Notification);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => { OnBackPressed(); };

            // Message, News and Events are on until set, as in the push registration.
            Wire(Resource.Id.swMessage, "TagMessage", true);
            Wire(Resource.Id.swNews, "TagNews", true);
            Wire(Resource.Id.swEvents, "TagEvents", true);
            Wire(Resource.Id.swVolunteer, "TagVolunteer", false);
            Wire(Resource.Id.swMember, "TagMember", false);
            Wire(Resource.Id.swState, "TagState", false);

            // Position 0 is the "Select State" placeholder, so the resource array starts at
            // position 1.
            List<string> states = new List<string> { "Select State" };
            states.AddRange(Resources.GetStringArray(Resource.Array.states));
            Spinner spState = FindViewById<Spinner>(Resource.Id.spState);
            spState.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, states);
            // IndexOf returns -1 when the saved state is not in the list, and Math.Max turns that
            // into the placeholder at 0.
            spState.SetSelection(Math.Max(0, states.IndexOf(tool.LoadPreference(this, "MyState"))));
            spState.ItemSelected += (s, e) =>
            {
                // Choosing the placeholder, or a state that is already saved, writes nothing. A
                // selection event for the restored choice therefore does not reset PushRegId.
                if (e.Position > 0 && states[e.Position] != tool.LoadPreference(this, "MyState"))
                {
                    tool.SavePreference(this, "MyState", states[e.Position]);
                    tool.SavePreference(this, "PushRegId", "0");
                }
            };
        }

        /// <summary>
        /// Shows the saved value (defaultOn when never set) and saves each change as "true"/"false";
        /// PushRegId "0" makes MainActivity.OnResume register again with the new tags.
        /// </summary>
        private void Wire(int id, string key, bool defaultOn)
        {
            Switch sw = FindViewById<Switch>(id);
            string value = tool.LoadPreference(this, key);
            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
            // FormatException on any other saved text.
            sw.Checked = string.IsNullOrEmpty(value) ? defaultOn : Convert.ToBoolean(value);
            // The handler is attached after Checked is restored, so restoring the saved value
            // neither saves it again nor resets PushRegId.
            sw.CheckedChange += (s, e) =>
            {
                tool.SavePreference(this, key, e.IsChecked ? "true" : "false");
                tool.SavePreference(this, "PushRegId", "0");
            };
        }

        public override void OnBackPressed()
        {
            Finish();
        }
    }
}
