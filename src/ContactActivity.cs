/*
 * Shows the contact names, phone numbers and address of one state chapter, using the state held in
 * Tools.selectedState when the activity is created. OnCreate caches the label and layout views in
 * fields, then starts a background thread that runs OnRefresh. OnRefresh queries
 * DataTools.ContactTable for non-deleted rows of that state and pushes the first match onto the UI
 * thread. The branch link hands the same state on to OfficeActivity through the static
 * Tools.allState.
 */
using System;

using Android.App;
using Android.OS;
using System.Threading;
using Android.Widget;
using MelsaVex.Model;
using Android.Graphics;
using System.Linq;
using Android.Views;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Text;
using System.Threading.Tasks;
using Android.Telephony;

using Android.Content;
using Microsoft.WindowsAzure.MobileServices;
using System.Net.Http;
using Android.Content.PM;

namespace MelsaVex
{
    [Activity(Label = "Contacts", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]			
	public class ContactActivity : Activity
	{
		private Tools tool;

		/// <summary>
		/// Captured once in OnCreate, and both the query and the branch link use this copy. Later
		/// changes to Tools.selectedState therefore do not affect this screen.
		/// </summary>
		private string state;
		private TextView lblContact1, lblContact2, lblContact3, lblPhone1, lblPhone2, lblPhone3, lblAddress;
		private LinearLayout llChairman3, llAddress;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.Contacts);

			this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);

			tool = new Tools ();

			ImageView imgBack = FindViewById<ImageView> (Resource.Id.imgBack);
			imgBack.Click += (s, arg) => {
				OnBackPressed();
			};

			state = Tools.selectedState;

			var txtBranch = FindViewById<TextView> (Resource.Id.txtBranch);
			txtBranch.Click += (s, e) => {
				// The intent carries no extras, so the state is passed by setting the static
				// Tools.allState before the activity starts.
				Tools.allState = state;
				Intent intent = new Intent (this, typeof(OfficeActivity));
				this.StartActivity (intent);
			};

			var lbl_State = FindViewById<TextView> (Resource.Id.lbl_Header);
			lbl_State.Text = state + " State Chapter";

			lblContact1 = FindViewById<TextView> (Resource.Id.lblContact1);
			lblContact2 = FindViewById<TextView> (Resource.Id.lblContact2);
			lblContact3 = FindViewById<TextView> (Resource.Id.lblContact3);

			lblPhone1 = FindViewById<TextView> (Resource.Id.lblPhone1);
			lblPhone2 = FindViewById<TextView> (Resource.Id.lblPhone2);
			lblPhone3 = FindViewById<TextView> (Resource.Id.lblPhone3);

			lblAddress = FindViewById<TextView>(Resource.Id.lblAddress);

			llChairman3 = FindViewById<LinearLayout>(Resource.Id.llChairman3);
			llAddress = FindViewById<LinearLayout>(Resource.Id.llAddress);

			// The async delegate runs as async void: the new thread's own work ends at the first
			// await, and exceptions are caught inside OnRefresh rather than here.
			ThreadStart loadContacts = async delegate {
				await OnRefresh();
			};
			new Thread(loadContacts).Start();
		}
		async Task OnRefresh()
		{
			try
			{
				// When several rows match, only the first is shown. When none match, the labels
				// keep their layout defaults and no message appears.
				List<NgContacts> list = await DataTools.ContactTable.Where(item => item.State == state && !item.IsDeleted).ToListAsync();
				if (list.Count > 0)
				{
					// The view updates are marshalled to the UI thread because this code runs off
					// it.
					this.RunOnUiThread(() =>
					{
						NgContacts contact = list[0];
						lblContact1.Text = string.IsNullOrEmpty(contact.ContactName) ? "-" : contact.ContactName;
						lblContact2.Text = string.IsNullOrEmpty(contact.ContactName2) ? "-" : contact.ContactName2;
						lblContact3.Text = string.IsNullOrEmpty(contact.ContactName3) ? "-" : contact.ContactName3;

						lblPhone1.Text = string.IsNullOrEmpty(contact.Phone1) ? "-" : contact.Phone1;
						lblPhone2.Text = string.IsNullOrEmpty(contact.Phone2) ? "-" : contact.Phone2;
						lblPhone3.Text = string.IsNullOrEmpty(contact.Phone3) ? "-" : contact.Phone3;

						lblAddress.Text = string.IsNullOrEmpty(contact.ContactAddress) ? "-" : contact.ContactAddress;
						// The third contact row and the address row are only ever made visible
						// here, never hidden. For example, a row with Phone3 set but no
						// ContactName3 shows the third row with "-" as the name.
						if (!string.IsNullOrEmpty(contact.ContactName3) || !string.IsNullOrEmpty(contact.Phone3))
							llChairman3.Visibility = ViewStates.Visible;

						if (!string.IsNullOrEmpty(contact.ContactAddress))
							llAddress.Visibility = ViewStates.Visible;
					});
				}
			}
			catch (Exception)
			{
				// Any failure of the query, whatever its cause, becomes a short toast instead of
				// an unhandled exception.
				this.RunOnUiThread(() => Toast.MakeText(this, "Could not load contacts, check your connection", ToastLength.Short).Show());
			}
		}

	    public override void OnBackPressed ()
		{
			Finish();
		}
	}
}
