/*
 * Shows a full-screen text document read from the app's bundled assets. The shared
 * Model.Tools.thisText value chooses which of two text files is loaded and also completes the
 * header title. The back arrow and the system back button both just finish the activity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Content.PM;

namespace MelsaVex
{
    [Activity (Label = "Constitution", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]			
	public class ConstitutionActivity : Activity
	{
        protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

            SetContentView (Resource.Layout.Constitution_Screen);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => {
                OnBackPressed();
            };
            FindViewById<TextView>(Resource.Id.lbl_Header).Text = "TORLELIN " + Model.Tools.thisText;

            TextView lblManual = FindViewById<TextView>(Resource.Id.lblConstitution);
            Typeface custom_font = Typeface.CreateFromAsset(Assets, "Fonts/verdana.ttf");
            lblManual.SetTypeface(custom_font, TypefaceStyle.Normal);

            string FileName = "Constitution.txt";
            // Any value other than exactly "Manifesto" falls back to Constitution.txt. For
            // example, an empty or null thisText still loads the constitution.
            if (Model.Tools.thisText == "Manifesto")
                FileName = "Manifesto.txt";

            string text;
            // The whole asset is read synchronously on the UI thread. The using block closes the
            // asset stream before the text is assigned to the label.
            using (var sr = new StreamReader(Assets.Open(FileName)))
            {
                text = sr.ReadToEnd();
            }
            lblManual.Text = text;
        }

        public override void OnBackPressed ()
		{
            // Finish ends only this activity and returns to whichever activity started it, with no
            // result set.
            Finish();
		}
	}
}
