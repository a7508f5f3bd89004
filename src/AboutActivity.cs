/*
 * Shows one text page in one of two modes, chosen by the Tools statics that the previous screen
 * set before starting it. If thisEvent is set, the page shows that event's title, date and
 * description. Otherwise it shows thisProfile's name with either the Manifesto or the About text,
 * under a header taken from thisAbout. The screen only reads these statics and never changes them.
 * Back, from the image or from the device, just finishes the activity.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelsaVex.Model;

namespace MelsaVex
{
    /// <summary>
    /// Rotation and screen size changes are listed in ConfigurationChanges, so Android keeps this
    /// activity and its filled views instead of recreating it and running OnCreate again.
    /// </summary>
    [Activity(Label = "About", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class AboutActivity : Activity
    {
        private Tools tool;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.About);
            // The window draws the status and navigation bar backgrounds itself, so the theme's
            // bar colours show.
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => { OnBackPressed(); };

            TextView lblHeader = FindViewById<TextView>(Resource.Id.lbl_Header);
            TextView lblTitle = FindViewById<TextView>(Resource.Id.lblTitle);
            TextView lblDate = FindViewById<TextView>(Resource.Id.lblDate);
            TextView lblText = FindViewById<TextView>(Resource.Id.lblText);

            // EventActivity sets thisEvent; ProfileActivity clears it and sets thisProfile and
            // thisAbout ("About" or "Manifesto").
            NgEvent ev = Tools.thisEvent;
            // When both statics are set, the event wins.
            if (ev != null)
            {
                lblTitle.Text = ev.Title;
                // As EventAdapter: today shows the time, any other day the date.
                lblDate.Text = ev.EventDate.Date == DateTime.Now.Date ? ev.EventDate.ToString("h:mm tt") : ev.EventDate.ToString("dd MMM yyyy");
                lblText.Text = ev.Description;
            }
            else
            {
                // This branch needs thisProfile to be set. A null thisProfile here throws on the
                // next lines.
                NgProfile prof = Tools.thisProfile;
                lblHeader.Text = Tools.thisAbout;
                lblTitle.Text = prof.FirstName + " " + prof.LastName;
                // Any thisAbout other than exactly "Manifesto" selects the About text.
                lblText.Text = Tools.thisAbout == "Manifesto" ? prof.Manifesto : prof.About;
                // Gone, not Invisible, so the empty date row takes no space.
                lblDate.Visibility = ViewStates.Gone;
            }
        }

        public override void OnBackPressed()
        {
            // Finish closes only this screen and returns to the one that started it.
            Finish();
        }
    }
}
