/*
 * A portrait-only screen whose donate image opens an external donation web page in whichever app
 * handles a view intent for that address. Its back arrow calls the inherited back handling, since
 * this class does not override OnBackPressed.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using MelsaVex.Model;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Content.PM;
using Android.Net;

namespace MelsaVex
{
    [Activity(Label = "Donate", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]			
	public class DonateActivity : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.Donate);

			this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);


			ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
			imgBack.Click += (s, arg) => {
				OnBackPressed();
			};

			ImageView imgDonate = FindViewById<ImageView>(Resource.Id.imgDonate);
			imgDonate.Click += (s, arg) => {
				// The address is fixed, and the page is opened by another app, so this activity
				// never loads it itself.
				Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.gofundme.com/campaign2019");
				Intent intent = new Intent(Intent.ActionView, uri);
				// StartActivity throws when no installed app can handle the view intent. The bare
				// catch turns that, and any other failure, into a long toast rather than a crash.
				try
				{
					StartActivity(intent);
				}
				catch
				{
					Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
				}
			};
		}
	}
}
