/*
 * Shows a list of events the user follows, after copying new or changed rows from
 * DataTools.oEventTable into DataTools.EventTable. OnCreate resets the unread counters, attaches
 * an EventAdapter, shows the progress layout and starts OnRefresh on a new thread. OnRefresh
 * fetches rows whose Type is one of the tags from GetTags and whose UpdateDate is newer than the
 * "LastEvent" preference, inserts or updates them locally, and saves the highest UpdateDate seen.
 * It then reloads every non-deleted local row, newest EventDate first. Tapping a row puts that
 * event in a static field on Tools and opens AboutActivity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Java.IO;
using Android.Graphics;
using System.Threading;
using MelsaVex.Model;
using Java.Util;

namespace MelsaVex
{
    /// <summary>
    /// Orientation and screen size changes are listed here, so rotating does not recreate the
    /// activity or start another refresh thread.
    /// </summary>
    [Activity(Label = "Events", Theme = "@style/MyTheme", Icon = "@drawable/logo", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class EventActivity : Activity
    {
        private EventAdapter adapter;
        private ListView lvEvents;
        private TextView lblNoData;
        private Tools tool;
        private LinearLayout llPB;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.Events);
            this.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            var back = FindViewById<ImageView>(Resource.Id.imgBack);
            back.Click += delegate
            {
                this.OnBackPressed();
            };

            lblNoData = FindViewById<TextView>(Resource.Id.lblNoData);
            llPB = FindViewById<LinearLayout>(Resource.Id.llPB);

            // Both the stored "MsgCount" preference and the static counter are set to zero before
            // DoBadge runs.
            tool.SavePreference(this, "MsgCount", "0");
            Tools.CNotify = 0;
            Tools.DoBadge(this);

            lvEvents = FindViewById<ListView>(Resource.Id.listView);
            adapter = new EventAdapter(this, Resource.Layout.Event_Row);
            lvEvents.Adapter = adapter;
            lvEvents.ItemClick += LvEvents_ItemClick;
            
            // The progress layout is shown before the thread starts and is hidden in OnRefresh's
            // finally block, so it also goes away when the refresh fails.
            llPB.Visibility = ViewStates.Visible;
            // The thread body is an async lambda, so the code after an await may continue on
            // another thread. OnRefresh therefore makes every view change through RunOnUiThread.
            new Thread(async () =>
            {
                await OnRefresh();
            }).Start();
        }

        private void LvEvents_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes items directly because the list shows the adapter's items in
            // order. The selection is passed through static fields rather than the Intent, and
            // thisProfile is cleared so only the event is set.
            Tools.thisEvent = adapter.items[e.Position];
            Tools.thisProfile = null;
            Intent intent = new Intent(this, typeof(AboutActivity));
            StartActivity(intent);
        }

        private async Task OnRefresh()
        {
            try
            {
                // If "LastEvent" is missing or not a number, TryParse leaves dat at 0, so the
                // first sync fetches every matching row with a positive UpdateDate.
                var dat = 0L;
                long.TryParse(tool.LoadPreference(this, "LastEvent"), out dat);
                try
                {
                    // When offline, only the toast is shown and the sync is skipped. The list is
                    // still rebuilt below from the rows already stored.
                    if (!tool.CheckInternetConnection())
                    {
                        RunOnUiThread(() => { Android.Widget.Toast.MakeText(this, "No Internet", ToastLength.Short).Show(); });
                    }
                    else
                    {
                        List<string> tags = GetTags();
                        // Only rows whose Type is in tags are fetched, so an empty tag list
                        // fetches nothing. For example, with LastEvent 100, rows updated at 150
                        // and 120 are fetched, and dat ends as 150.
                        var updatedEvents = await DataTools.oEventTable.Where(item => tags.Contains(item.Type) && item.UpdateDate > dat).ToListAsync();
                        if (updatedEvents.Count > 0)
                        {
                            foreach (NgEvent current in updatedEvents)
                            {
                                if (current.UpdateDate > dat) dat = current.UpdateDate;

                                // This acts as an upsert by Id: a row not yet stored is inserted,
                                // and an existing one is overwritten.
                                var checkexist = await DataTools.EventTable.Where(x => x.Id == current.Id).ToListAsync();

                                if (checkexist.Count == 0)
                                    await DataTools.EventTable.InsertAsync(current);
                                else
                                    await DataTools.EventTable.UpdateAsync(current);
                            }

                            // The saved value changes only after the whole loop succeeds. If a
                            // write throws, the catch below swallows it and LastEvent keeps its
                            // old value, so the next run fetches those rows again and the upsert
                            // absorbs the repeats.
                            tool.SavePreference(this, "LastEvent", dat.ToString());
                        }
                    }
                }
                catch { }

                // The list is cleared before the rows are added again, so a refresh replaces the
                // items instead of appending to them.
                RunOnUiThread(() =>
                {
                    if (adapter == null) adapter = new EventAdapter(this, Resource.Layout.Event_Row);

                    adapter.Clear();
                    lblNoData.Visibility = ViewStates.Gone;
                });

                // The local table is read without the tag filter. Rows stored under tags that have
                // since been switched off are still shown unless IsDeleted is set.
                List<NgEvent> items = await DataTools.EventTable.Where(item => !item.IsDeleted).OrderByDescending(x => x.EventDate).ToListAsync();

                if (items.Count > 0)
                {
                    // Since C# 5, each foreach iteration captures its own current, so each posted
                    // action adds a different event. Each Add also notifies the list on its own.
                    foreach (NgEvent current in items)
                        RunOnUiThread(() => { adapter.Add(current); });
                }
                else RunOnUiThread(() => { lblNoData.Visibility = ViewStates.Visible; });
            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block hides the progress layout on success, on failure and when
                // offline alike.
                RunOnUiThread(() =>
                {
                    llPB.Visibility = ViewStates.Gone;
                });
            }
        }

        public override void OnBackPressed()
        {
            this.Finish();
        }

        /// <summary>
        /// A tag counts only when its preference is non-empty and parses as true. Convert.ToBoolean
        /// throws on any other text, and OnRefresh's inner catch then skips the whole sync.
        /// </summary>
        private List<string> GetTags()
        {
            List<string> lstTags = new List<string>();

            if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagMessage")) && Convert.ToBoolean(tool.LoadPreference(this, "TagMessage")))
            {
                lstTags.Add("Jordan Smith Message");
            }
            if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagNews")) && Convert.ToBoolean(tool.LoadPreference(this, "TagNews")))
            {
                lstTags.Add("Recent News");
            }
            if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagEvents")) && Convert.ToBoolean(tool.LoadPreference(this, "TagEvents")))
            {
                lstTags.Add("Upcoming Events");
            }
            if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagVolunteer")) && Convert.ToBoolean(tool.LoadPreference(this, "TagVolunteer")))
            {
                lstTags.Add("Volunteers");
            }
            if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagMember")) && Convert.ToBoolean(tool.LoadPreference(this, "TagMember")))
            {
                lstTags.Add("TORLELIN Members");
            }
            // The state tag is the stored state name itself. The adapter's fallback branch turns
            // such a Type into a chapter caption.
            if (!string.IsNullOrEmpty(tool.LoadPreference(this, "TagState")) && Convert.ToBoolean(tool.LoadPreference(this, "TagState")) && !string.IsNullOrEmpty(tool.LoadPreference(this, "MyState")))
            {
                lstTags.Add(tool.LoadPreference(this, "MyState"));
            }

            return lstTags;
        }
    }

    /// <summary>
    /// The adapter keeps events in display order in items. Add, Clear and Remove each notify the
    /// list, so they must run on the UI thread.
    /// </summary>
    public class EventAdapter : BaseAdapter<NgEvent>
    {
        private Java.IO.File MyDir;

        /// <summary>
        /// This list is public because the activity indexes it directly when a row is tapped.
        /// </summary>
        public List<NgEvent> items = new List<NgEvent>();
        Android.App.Activity context;
        int layoutResourceId;
        Tools tool = new Tools();

        public EventAdapter(Android.App.Activity context, int layoutResourceId)
        {
            this.context = context;
            this.layoutResourceId = layoutResourceId;

            // Cached pictures are looked up in a "DrateBex" folder under the public Pictures
            // directory, by the file name held in ImageUrl.
            MyDir = new Java.IO.File(
                                    Android.OS.Environment.GetExternalStoragePublicDirectory(
                                        Android.OS.Environment.DirectoryPictures), "DrateBex");
        }

        /// <summary>
        /// The id is the row position, not the event's Id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override NgEvent this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Rows are reused through convertView, so every view this method touches is set again on
        /// each call, including hiding the picture.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            NgEvent ev = items[position];

            View row = convertView;
            if (row == null)
            {
                row = context.LayoutInflater.Inflate(layoutResourceId, parent, false);
            }

            string type = ev.Type;
            string who = ""; 
            // A null or empty Type gets the same caption as the first tag type. Any Type not
            // listed falls through to the state chapter caption.
            if(type == "Jordan Smith Message" || string.IsNullOrEmpty(type))
                who = "Message from Jordan Smith";
            else if(type == "Recent News")
                who = "TORLELIN News";
            else if(type == "Upcoming Events")
                who = "Upcoming Event";
            else if(type == "Volunteers")
                who = "Message to Volunteers";
            else if(type == "TORLELIN Members")
                who = "Message to TORLELIN Members";
            else
            {
                // "FCT" is shown without the " State" suffix, so "Lagos" becomes "TORLELIN Lagos
                // State Chapter" and "FCT" becomes "TORLELIN FCT Chapter".
                string state = type == "FCT" ? "FCT" : type + " State";
                who = "TORLELIN " + state + " Chapter";
            }

            row.FindViewById<TextView>(Resource.Id.lblTitle).Text = ev.Title;
            row.FindViewById<TextView>(Resource.Id.lblWho).Text = who;
            row.FindViewById<TextView>(Resource.Id.lblDesc).Text = ev.Description;

            var date = "";
            // An event dated today shows only its time, for example 2:05 PM where the culture uses
            // AM/PM. Events on any other day show the day, the short month name and the year.
            if (ev.EventDate.Date != DateTime.Now.Date)
            {
                date = ev.EventDate.ToString("dd MMM yyyy");
            }
            else
            {
                date = ev.EventDate.ToString("h:mm tt");
            }
            row.FindViewById<TextView>(Resource.Id.lblDate).Text = date;

            var imgV = row.FindViewById<ImageView>(Resource.Id.imgEvent);
            // The picture is hidden first so that a reused row does not keep the previous event's
            // image when this event has none or its file is missing.
            imgV.Visibility = ViewStates.Gone;
            if (!string.IsNullOrEmpty(ev.ImageUrl))
            {
                try
                {
                    // ImageUrl is used only as a file name inside MyDir. Nothing is downloaded
                    // here; an image appears only if the file already exists there.
                    string fileName = ev.ImageUrl;
                    using (Java.IO.File file = new Java.IO.File(MyDir, fileName))
                    {
                        if (file.Exists())
                        {
                            using (Bitmap b = BitmapFactory.DecodeFile(file.Path))
                            {
                                imgV.Visibility = ViewStates.Visible;
                                imgV.SetImageBitmap(b);
                            }
                        }
                    }
                }
                catch { }
                finally { GC.Collect(); }
            }

            return row;
        }

        /// <summary>
        /// Each call triggers a full list refresh, so adding n items redraws the list n times.
        /// </summary>
        public void Add(NgEvent item)
        {
            items.Add(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public void Remove(NgEvent item)
        {
            items.Remove(item);
            NotifyDataSetChanged();
        }
    }
}
