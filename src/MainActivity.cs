/*
 * Runs the app's home screen. It links each tile, icon and menu entry to another screen or an
 * external page, and on resume keeps local tables in step with remote ones. OnCreate only binds
 * handlers and asks for storage permission. OnResume does the startup work, and for each activity
 * instance it calls LoadSettings once: CheckSettings runs on a background thread and then either
 * the profile and contact sync or, when results were asked for, ViewResult back on the UI thread.
 * CheckSettings fills the pView and isView fields that ViewResult reads. Choices reach other
 * screens through static Tools fields set before StartActivity, and preferences such as MsgCount
 * and PushRegId carry state between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using Android.Content;
using Android.Graphics;

using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Firebase.Iid;
using Firebase.Messaging;
using Android.Gms.Common;
using System.Diagnostics;
using Android.Support.V4.Widget;
using MelsaVex.Model;
using Android.Media;
using MelsaVex.Helper;

namespace MelsaVex
{
    /// <summary>
    /// Launcher activity locked to portrait. Because Orientation and ScreenSize are listed in
    /// ConfigurationChanges, those changes do not recreate the activity, so fields such as
    /// isStarted, noteMe and back keep their values.
    /// </summary>
    [Activity(Label = "TORLELIN TakeItBack", MainLauncher = true, Icon = "@drawable/logo", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Activity
	{
        public const string TAG = nameof(MainActivity);
        LinearLayout llRoot;
        TextView lblMessage;
        /// <summary>
        /// Counts back presses since the last resume. OnResume resets it to 0, and OnBackPressed
        /// closes the screen only on the second press.
        /// </summary>
        int back;

        Tools tool;
        /// <summary>
        /// isStarted is set in OnCreate and cleared on the first OnResume, so the settings sync
        /// runs once per activity instance. isWritten stops AddGarlatroMsg from inserting the
        /// welcome event twice within this instance.
        /// </summary>
        bool isStarted, isWritten;
        /// <summary>
        /// Results page address taken from the first settings row. It stays empty until
        /// CheckSettings succeeds, and ViewResult treats empty as "settings not loaded yet".
        /// </summary>
        string pView;
        /// <summary>
        /// isView gates opening the results page. noteMe makes the state-chapter prompt appear at
        /// most once per activity instance.
        /// </summary>
        bool isView, noteMe;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.activity_main);
            // Lets the window draw the status and navigation bar backgrounds itself, using the
            // theme's bar colours.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            tool = new Tools();
            isStarted = true;
            noteMe = true;

            // Logs every extra on the launching intent as a string. Bundle.GetString returns null
            // for values that are not strings, so those are logged with an empty value.
            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    if (key != null)
                    {
                        var value = Intent.Extras.GetString(key);
                        Android.Util.Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                    }
                }
            }


            ImageView imgMenu = FindViewById<ImageView>(Resource.Id.imgMenu);
            // A new PopupMenu anchored to the icon is built on each tap. Items are handled by
            // their displayed title in Menu_MenuItemClick.
            imgMenu.Click += (s, arg) =>
            {
                PopupMenu menu = new PopupMenu(this, imgMenu);
                menu.Inflate(Resource.Menu.chapter_menu);

                menu.MenuItemClick += Menu_MenuItemClick;
                menu.Show();
            };

            ImageView imgEvent = FindViewById<ImageView>(Resource.Id.imgEvent);
            imgEvent.Click += (s, arg) =>
            {
                Intent intent = new Intent(this, typeof(EventActivity));
                StartActivity(intent);
            };

            lblMessage = FindViewById<TextView>(Resource.Id.lblMessage);
            // The label shows the unread count and opens the same screen as the event icon.
            lblMessage.Click += (s, arg) =>
            {
                Intent intent = new Intent(this, typeof(EventActivity));
                StartActivity(intent);
            };

            llRoot = FindViewById<LinearLayout>(Resource.Id.llRoot);

            LinearLayout llSore = FindViewById<LinearLayout>(Resource.Id.llSore);
            llSore.Click += (s, arg) =>
            {
                // OfficeActivity receives its starting office and state only through these static
                // fields, and allState is cleared. The fields must be set before StartActivity.
                Tools.nowOffice = "President";
                Tools.nowState = "Nigeria";
                Tools.allState = null;
                Intent intent = new Intent(this, typeof(OfficeActivity));
                StartActivity(intent);
            };

            LinearLayout llResult = FindViewById<LinearLayout>(Resource.Id.llResult);
            llResult.Click += (s, arg) =>
            {
                ViewResult();
            };

            LinearLayout llDonate = FindViewById<LinearLayout>(Resource.Id.llDonate);
            llDonate.Click += (s, arg) =>
            {
                Intent intent = new Intent(this, typeof(DonateActivity));
                StartActivity(intent);
            };

            LinearLayout llContact = FindViewById<LinearLayout>(Resource.Id.llContact);
            llContact.Click += (s, arg) =>
            {
                Tools.goContact = "Contacts";
                Intent intent = new Intent(this, typeof(StateActivity));
                StartActivity(intent);
            };

            LinearLayout llMembership = FindViewById<LinearLayout>(Resource.Id.llMembership);
            llMembership.Click += (s, arg) =>
            {
                // Opened with ActionView. If no installed app can handle the intent, StartActivity
                // throws, and any exception ends in the toast instead of a crash.
                var uri = Android.Net.Uri.Parse("https://party.example/members/");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            };

            LinearLayout llReporter = FindViewById<LinearLayout>(Resource.Id.llreporter);
            llReporter.Click += (s, arg) =>
            {
                // Both AgentID and AgentName must be stored for the user to count as registered.
                // If either is missing, the registration screen opens in non-edit mode (thisEdit
                // false).
                if (string.IsNullOrEmpty(tool.LoadPreference(this, "AgentID")) || string.IsNullOrEmpty(tool.LoadPreference(this, "AgentName")))
                {
                    Tools.thisEdit = false;
                    Intent intent = new Intent(this, typeof(RegisterActivity));
                    StartActivity(intent);
                }
                else
                {
                    EditAccount();
                }
            };

            ImageView imgFacebook = FindViewById<ImageView>(Resource.Id.imgFacebook);
            imgFacebook.Click += (s, arg) =>
            {
                var uri = Android.Net.Uri.Parse("https://web.facebook.com/exampleparty/");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            };

            ImageView imgTwitter = FindViewById<ImageView>(Resource.Id.imgTwitter);
            imgTwitter.Click += (s, arg) =>
            {
                var uri = Android.Net.Uri.Parse("https://twitter.com/exampleparty/");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            };

            ImageView imgInsta = FindViewById<ImageView>(Resource.Id.imgInsta);
            imgInsta.Click += (s, arg) =>
            {
                var uri = Android.Net.Uri.Parse("https://www.instagram.com/exampleparty/");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            };

            // The storage permission is requested on every create until it is granted. llRoot is
            // assigned above, which RequestPermission needs for its Snackbar.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                RequestPermission();
            }

        }

        /// <summary>
        /// Works in two phases. With pView empty, it checks connectivity and calls
        /// LoadSettings(true), which calls ViewResult(true) on the UI thread after CheckSettings.
        /// If pView is still empty then, because the table is empty or the read failed, skip makes
        /// the second call return after the toast instead of starting another load.
        /// </summary>
        void ViewResult(bool skip = false)
        {
            if (string.IsNullOrEmpty(pView))
            {
                Toast.MakeText(this, "Connecting. Please wait...", ToastLength.Long).Show();
                if (!tool.CheckInternetConnection())
                {
                    tool.CreateAndShowDialog(this, "Please connect to the Internet", "Internet Required");
                    return;
                }
                if (!skip)
                {
                    LoadSettings(true);
                }
                return;
            }

            // Settings loaded, but the results flag is off: the page is not opened.
            if (!isView)
            {
                Toast.MakeText(this, "Election Result is not Currently Available", ToastLength.Long).Show();
                return;
            }

            var uri = Android.Net.Uri.Parse(pView);
            var intent = new Intent(Intent.ActionView, uri);
            try
            {
                StartActivity(intent);
            }
            catch
            {
                Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
            }

        }

        /// <summary>
        /// GetButton returns the buttons only after Show, so the Click handlers are attached
        /// afterwards. The empty builder listeners exist only so the three buttons are created.
        /// Attaching Click replaces the dialog's own auto-dismiss, which is why each handler calls
        /// Dismiss itself.
        /// </summary>
        void EditAccount()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetMessage("You are already registered to report election result. What do you want to do?");
            builder.SetTitle("Registered Reporter");
            builder.SetPositiveButton("ENTER RESULT", (sender, e) => { });
            builder.SetNegativeButton("EDIT PROFILE", (sender, e) => { });
            builder.SetNeutralButton("CANCEL", (sender, e) => { });

            Android.App.AlertDialog dialog = builder.Create();
            dialog.Show();

            Button okbutton = dialog.GetButton((int)DialogButtonType.Positive);
            Button nobutton = dialog.GetButton((int)DialogButtonType.Negative);
            Button nebutton = dialog.GetButton((int)DialogButtonType.Neutral);

            okbutton.Click += (sender, e) =>
            {
                dialog.Dismiss();

                // thisEdit true marks an already registered reporter for CaptureActivity.
                Tools.thisEdit = true;
                Intent intent = new Intent(this, typeof(CaptureActivity));
                StartActivity(intent);

            };

            nobutton.Click += (sender, e) =>
            {
                dialog.Dismiss();

                // Opens the same registration screen as first-time registration, but with thisEdit
                // true instead of false.
                Tools.thisEdit = true;
                Intent intent = new Intent(this, typeof(RegisterActivity));
                StartActivity(intent);

            };

            nebutton.Click += (sender, e) =>
            {
                dialog.Dismiss();

                // Cancel leaves thisEdit false so later screens do not see a stale edit mode.
                Tools.thisEdit = false;
            };

        }

        /// <summary>
        /// The thread body is an async lambda run as async void, so Start returns at once and the
        /// surrounding try only covers creating and starting the thread. Code after each await may
        /// resume on another thread, which is why ViewResult is sent back through RunOnUiThread.
        /// CheckSettings, DataUpdate and ContactUpdate each catch their own exceptions.
        /// </summary>
        void LoadSettings(bool loadView = false)
        {
            try
            {
                var thread = new Thread(async () =>
                {
                    await CheckSettings();
                    // For results, only the settings are read. Otherwise the profile sync runs
                    // after the settings and the contact sync after that, one at a time.
                    if (loadView)
                    {
                        RunOnUiThread(() => { ViewResult(true); });
                    }
                    else
                    {
                        await DataUpdate();
                        await ContactUpdate();
                    }
                });
                thread.Start();
            }
            catch { }

        }

        /// <summary>
        /// The local store is initialized before anything touches its tables, both the sync started
        /// by LoadSettings and the welcome insert. A null ProfileTable is taken to mean it has not
        /// been initialized yet.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            back = 0;

            if (DataTools.ProfileTable == null)
            {
                await DataTools.Initialize();
            }

            // newUpdate is set by CheckSettings and cleared by either dialog button, so the update
            // prompt returns on each resume until the user answers it.
            if (Tools.newUpdate)
            {
                ShowDialog();
            }

            if (isStarted)
            {
                isStarted = false;
                LoadSettings();
            }


            // No MsgCount means this is the first run. LastEvent is seeded with the current date
            // as eight yyyyMMdd digits plus "0000", twelve characters in all, and then the welcome
            // message is added.
            if (string.IsNullOrEmpty(tool.LoadPreference(this, "MsgCount")))
            {
                string date = (DateTime.Now).ToString("yyyyMMdd") + "0000";
                tool.SavePreference(this, "LastEvent", date);
                await AddGarlatroMsg();
            }
            else if (tool.LoadPreference(this, "MsgCount") == "0")
            {
                lblMessage.Visibility = ViewStates.Gone;
                if (string.IsNullOrEmpty(tool.LoadPreference(this, "MyState")) && noteMe)
                {
                    noteMe = false;
                    OnState();
                }
            }
            else
            {
                // Any other stored count is shown as-is as the badge text.
                lblMessage.Visibility = ViewStates.Visible;
                lblMessage.Text = tool.LoadPreference(this, "MsgCount");
            }

            // Registration is attempted only while PushRegId holds "0". A successful registration
            // stores the hub's registration id there, which ends these attempts. The Firebase
            // token can be null or empty before one has been issued, in which case nothing is
            // sent.
            if (tool.LoadPreference(this, "PushRegId") == "0")
            {
                try
                {
                    //get default app instance
                    var token = FirebaseInstanceId.Instance.Token;
                    if (!string.IsNullOrEmpty(token))
                    {
                        SendRegistrationToServer(token);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Inserts a welcome event into the local event table, sets MsgCount to "1", shows the
        /// badge and posts a notification. Once MsgCount is saved, later resumes take the other
        /// branches, and isWritten covers repeat calls within this instance.
        /// </summary>
        async Task AddGarlatroMsg()
        {
            if(isWritten)
            {
                return;
            }

            string letter =  "Welcome, dear Comrade!\n\nI, Qualanor Garlatro, the presidential candidate under the TORLELIN party platform, gladly welcomes you on board. The time has come for us to take our country back and build a nation we can be proud to call home. The task ahead is enormous and I humbly solicit your support in joining hands to make a difference. Please volunteer, spread the word and together let us move Nigeria forward in the path of positive transformations.\n\nTake It Back - ACTION.";

            NgEvent nEvent = new NgEvent()
            {
                Title = "TORLELIN Welcomes You",
                Description = letter,
                Type = "Jordan Smith Message",
                EventDate = DateTime.Now,
                Image = "Sign",
                IsDeleted = false
            };
            await DataTools.EventTable.InsertAsync(nEvent);
            tool.SavePreference(this, "MsgCount", "1");
            lblMessage.Visibility = ViewStates.Visible;
            lblMessage.Text = "1";
            isWritten = true;

            SendNotification();
        }

        /// <summary>
        /// Sets the static badge count to 1 before updating the badge. ClearTop with SingleTop
        /// makes a tap bring back an existing MainActivity instead of stacking a new one. Posting
        /// with id 1 again replaces the earlier notification, and AutoCancel removes it when
        /// tapped.
        /// </summary>
        private void SendNotification()
        {
            Tools.CNotify = 1;
            Tools.DoBadge(this);

            NotificationManager notificationManager = this.GetSystemService(Context.NotificationService) as NotificationManager;

            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, 0);

            Android.Support.V4.App.NotificationCompat.Builder builder = new Android.Support.V4.App.NotificationCompat.Builder(this);
            builder.SetContentTitle("TORLELIN Welcomes You");
            builder.SetContentText("Welcome message from Qualanor Garlatro");
            builder.SetContentIntent(pendingIntent);
            builder.SetAutoCancel(true);
            builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
            builder.SetSmallIcon(Resource.Drawable.logo);
            builder.AddAction(Resource.Drawable.logo, "TORLELIN Welcomes You", pendingIntent);

            notificationManager.Notify(1, builder.Build());
        }
        /// <summary>
        /// Items are matched by their displayed title text, so these strings must match the menu
        /// resource exactly. A title that matches none of them does nothing.
        /// </summary>
        void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.TitleFormatted.ToString() == "Notification Settings")
            {
                Intent intent = new Intent(this, typeof(NotificationActivity));
                StartActivity(intent);
            }
            else if (e.Item.TitleFormatted.ToString() == "TORLELIN Constitution")
            {
                // Both the constitution and manifesto entries open ConstitutionActivity. The only
                // difference is the value placed in Tools.thisText beforehand.
                Tools.thisText = "Constitution";
                Intent intent = new Intent(this, typeof(ConstitutionActivity));
                StartActivity(intent);
            }
            else if (e.Item.TitleFormatted.ToString() == "TORLELIN Manifesto")
            {
                Tools.thisText = "Manifesto";
                Intent intent = new Intent(this, typeof(ConstitutionActivity));
                StartActivity(intent);
            }
            else if (e.Item.TitleFormatted.ToString() == "Tell a Friend via WhatsApp")
            {
                string webAdd = "TORLELIN Party don get mobile App! Oya downlaod and install the African Action Congress Party app to get all the recent information.\n\n Link: https://play.google.com/store/apps/details?id=com.aacparty\n\nVote Qualanor Garlatro! \nTORLELIN! Action!!!";
                // The whatsapp scheme resolves only when an app handles it. Otherwise
                // StartActivity throws and the toast is shown.
                var uri = Android.Net.Uri.Parse("whatsapp://send?text=" + webAdd);
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            }
            else if (e.Item.TitleFormatted.ToString() == "Send message to TORLELIN")
            {
                // With an empty message, the link carries an empty text parameter.
                string number = "+2340000000000";
                string message = "";
                var uri = Android.Net.Uri.Parse("whatsapp://send?phone=" + number + "&text=" + message);
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            }
            else if (e.Item.TitleFormatted.ToString() == "Visit TORLELIN Website")
            {
                var uri = Android.Net.Uri.Parse("https://party.example/");
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Cannot access page. Check your connection", ToastLength.Long).Show();
                }
            }
            else if (e.Item.TitleFormatted.ToString() == "My Inbox")
            {
                Intent intent = new Intent(this, typeof(EventActivity));
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// Reports Google Play Services status in a toast. Errors the user can resolve show the
        /// library's own error string; other failures show a generic message.
        /// </summary>
        public void IsPlayServicesAvailable()
        {
            string msg;

            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    msg = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }
                else
                {
                    msg = "This device is not supported";
                }
            }
            else
            {
                msg = "Google Play Services is available.";
            }
            Toast.MakeText(this, msg, ToastLength.Long).Show();
        }

        /// <summary>
        /// The rationale check is true after an earlier denial. In that case an indefinite Snackbar
        /// on llRoot explains the reason before asking again. The request code 1 identifies this
        /// request in the permission result.
        /// </summary>
        void RequestPermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage))
            {
                string[] requiredPermissions = new string[]
                {
						Manifest.Permission.WriteExternalStorage
                };

                Snackbar.Make(llRoot, "This is necessary to save and display images", Snackbar.LengthIndefinite).SetAction("OK", obj =>
                 {
                     ActivityCompat.RequestPermissions(this, requiredPermissions, 1);
                 }).Show();
            }
            else
            {
                ActivityCompat.RequestPermissions(this, new String[]
                {
						Manifest.Permission.WriteExternalStorage
                }, 1);
            }
        }

        /// <summary>
        /// For each local office-settings row, fetches remote profiles newer than the row's
        /// UpdateDate and upserts them into ProfileTable by Id. For Governor the state filter is
        /// not applied, so every state's profiles are fetched; other offices are limited to the
        /// row's state. Any exception stops the whole pass, but rows already advanced keep their
        /// new dates.
        /// </summary>
        private async Task DataUpdate()
        {
            try
            {
                var settList = await DataTools.OfficeSetTable.ToListAsync();
                if (settList.Count > 0)
                {
                    foreach (var oSettings in settList)
                    {
                        // The query lambdas read values copied into filter rather than oSettings,
                        // so the filter is built from plain values.
                        var filter = new { office = oSettings.Type, date = oSettings.UpdateDate, state = oSettings.State };

                        List<NgProfile> oList;

                        if (filter.office == "Governor")
                        {
                            oList = await DataTools.oProfileTable
                                .Where(item => item.Office == filter.office && item.UpdateDate > filter.date)
                                .ToListAsync();
                        }
                        else
                        {
                            oList = await DataTools.oProfileTable.Where(
                                item => item.State == filter.state && item.Office == filter.office &&
                                item.UpdateDate > filter.date)
                                .ToListAsync();
                        }

                        if (oList.Count > 0)
                        {
                            foreach (var profile in oList)
                            {

                                var existing = await DataTools.ProfileTable.Where(x => x.Id == profile.Id)
                                    .ToListAsync();
                                if (existing.Count == 0)
                                {
                                    await DataTools.ProfileTable.InsertAsync(profile);
                                }
                                else
                                {
                                    await DataTools.ProfileTable.UpdateAsync(profile);
                                }
                            }

                            // Moves the watermark to the newest fetched date. Example: a row at
                            // date D with profiles at D+1 and D+3 upserts both and stores D+3;
                            // because the query uses strict >, the D+3 profile is not fetched
                            // again. oList is non-empty here, so FirstOrDefault is not null.
                            oSettings.UpdateDate = oList.OrderByDescending(x => x.UpdateDate).FirstOrDefault().UpdateDate;
                            await DataTools.OfficeSetTable.UpdateAsync(oSettings);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Fetches every remote contact on each call, with no date filter, and inserts or updates
        /// each one in ContactTable by Id.
        /// </summary>
        private async Task ContactUpdate()
        {
            try
            {
                var oList = await DataTools.oContactTable.ToListAsync();

                if (oList.Count > 0)
                {
                    foreach (var contact in oList)
                    {

                        var existing = await DataTools.ContactTable.Where(x => x.Id == contact.Id)
                            .ToListAsync();
                        if (existing.Count == 0)
                        {
                            await DataTools.ContactTable.InsertAsync(contact);
                        }
                        else
                        {
                            await DataTools.ContactTable.UpdateAsync(contact);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Saves the token and builds the tag list from preferences. Message, News and Events
        /// default to on: a missing preference is written as "true" and the tag is added.
        /// Volunteers, Members and the state tag are added only when their preference is "true". A
        /// stored value other than "true" or "false" makes Convert.ToBoolean throw, and the outer
        /// catch then skips registration.
        /// </summary>
        private void SendRegistrationToServer(string token)
        {
            try
            {
                var hub = new WindowsAzure.Messaging
                            .NotificationHub("<notification-hub-name>", "Endpoint=sb://<namespace>.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<shared-access-key>", this);

                var tags = new List<string>();

                tool.SavePreference(this, "PushToken", token);

                if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagMessage")))
                {
                    if (Convert.ToBoolean(tool.LoadPreference(this, "TagMessage")))
                    {
                        tags.Add("Message");
                    }
                }
                else
                {
                    tool.SavePreference(this, "TagMessage", "true");
                    tags.Add("Message");
                }

                if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagNews")))
                {
                    if (Convert.ToBoolean(tool.LoadPreference(this, "TagNews")))
                    {
                        tags.Add("News");
                    }
                }
                else
                {
                    tool.SavePreference(this, "TagNews", "true");
                    tags.Add("News");
                }

                if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagEvents")))
                {
                    if (Convert.ToBoolean(tool.LoadPreference(this, "TagEvents")))
                    {
                        tags.Add("Events");
                    }
                }
                else
                {
                    tool.SavePreference(this, "TagEvents", "true");
                    tags.Add("Events");
                }

                if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagVolunteer")))
                {
                    if (Convert.ToBoolean(tool.LoadPreference(this, "TagVolunteer")))
                    {
                        tags.Add("Volunteers");
                    }
                }

                if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagMember")))
                {
                    if (Convert.ToBoolean(tool.LoadPreference(this, "TagMember")))
                    {
                        tags.Add("Members");
                    }
                }

                if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagState")))
                {
                    if (Convert.ToBoolean(tool.LoadPreference(this, "TagState")))
                    {
                        if (!string.IsNullOrEmpty(tool.LoadPreference(this, "MyState")))
                        {
                            // The stored state name itself becomes the tag.
                            tags.Add(tool.LoadPreference(this, "MyState"));
                        }
                    }
                }

                // RegisterTemplate is a blocking call that returns the registration, so it runs on
                // its own thread to keep it off the UI thread.
                var thread = new Thread(() =>
                {
                    try
                    {
                        // The hub replaces $(messageParam) with the value sent under that name, so
                        // the device receives it as data.message.
                        string androidTemplate = "{\"data\":{\"message\":\"$(messageParam)\"}}";
                        var hubRegistration = hub.RegisterTemplate(token, "messageParam", androidTemplate, tags.ToArray());
                        string regId = hubRegistration.RegistrationId;

                        // Once a real id is saved, the "0" check in OnResume stops further
                        // registrations.
                        tool.SavePreference(this, "PushRegId", regId);
                    }
                    catch { }
                });
                thread.Start();
            }
            catch { }
        }

        /// <summary>
        /// Only the first settings row is read. It supplies pView, isView and the static election
        /// type, and its AppVersion is compared with the installed VersionCode; if AppVersion is
        /// greater, newUpdate is set and the update dialog is shown on the UI thread. An empty
        /// table or a failed read leaves pView unchanged.
        /// </summary>
        private async Task CheckSettings()
        {
            try
            {
                var settList = await DataTools.oSettingsTable.ToListAsync();
                if (settList.Count > 0)
                {
                    pView = settList[0].Event;
                    isView = settList[0].Event2;
                    Tools.electionType = settList[0].Caption;

                    long versionCode = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionCode;
                    if (settList[0].AppVersion > versionCode)
                    {
                        Tools.newUpdate = true;
                        this.RunOnUiThread(() =>
                        {
                            try
                            {
                                ShowDialog();
                            }
                            catch { }
                        });
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Uses the same button pattern as EditAccount. The market scheme opens the store listing
        /// for this package, and both buttons clear newUpdate so OnResume stops showing the prompt.
        /// </summary>
        private void ShowDialog()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetMessage("There is a newer version of this App. Would you like to update it?");
            builder.SetTitle("New Version Available");
            builder.SetPositiveButton("UPDATE", (sender, e) => { });
            builder.SetNegativeButton("CANCEL", (sender, e) => { });

            Android.App.AlertDialog dialog = builder.Create();
            dialog.Show();

            Button okbutton = dialog.GetButton((int)DialogButtonType.Positive);
            Button nobutton = dialog.GetButton((int)DialogButtonType.Negative);

            okbutton.Click += (sender, e) =>
            {
                dialog.Dismiss();

                Tools.newUpdate = false;
                var uri = Android.Net.Uri.Parse("market://details?id=" + this.PackageName);
                var intent = new Intent(Intent.ActionView, uri);
                try
                {
                    StartActivity(intent);
                }
                catch
                {
                    Toast.MakeText(this, "Sorry, Unable to open play store!", ToastLength.Short).Show();
                }
            };

            nobutton.Click += (sender, e) =>
            {
                dialog.Dismiss();

                Tools.newUpdate = false;
            };

        }

        /// <summary>
        /// Uses the same pattern as EditAccount. Only "GO TO SETTINGS" opens the notification
        /// screen; cancel just closes the dialog.
        /// </summary>
        void OnState()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            builder.SetMessage("You have not switched on your state chapter notification. Would you like to do it now?");
            builder.SetTitle("State Chapter Notification");
            builder.SetPositiveButton("GO TO SETTINGS", (sender, e) => { });
            builder.SetNegativeButton("CANCEL", (sender, e) => { });

            Android.App.AlertDialog dialog = builder.Create();
            dialog.Show();

            Button okbutton = dialog.GetButton((int)DialogButtonType.Positive);
            Button nobutton = dialog.GetButton((int)DialogButtonType.Negative);

            okbutton.Click += (sender, e) =>
            {
                dialog.Dismiss();

                Intent intent = new Intent(this, typeof(NotificationActivity));
                StartActivity(intent);
            };

            nobutton.Click += (sender, e) =>
            {
                dialog.Dismiss();
            };
        }

        /// <summary>
        /// The first press after a resume only shows a toast, and the second closes the screen.
        /// back is reset only in OnResume, not after a delay, so any later second press counts.
        /// </summary>
        public override void OnBackPressed()
        {
            if (back == 0)
            {
                back = back + 1;
                Toast.MakeText(this, "Please press again to close", ToastLength.Short).Show();
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
