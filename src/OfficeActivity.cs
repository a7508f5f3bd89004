/*
 * Lists candidate profiles in one of two modes. If Tools.allState is null, it shows the single
 * office and state chosen by MainActivity. Otherwise it shows all five offices of allState. A
 * background thread runs OnRefresh, which first copies newer profiles from the backend into the
 * local store, office by office, using the NgOfficeSet mark. It then reads the local store and
 * fills the list on the UI thread, so offline the list still shows profiles stored earlier. A tap
 * passes the profile Id through Tools.nowProfileID to ProfileActivity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelsaVex.Model;

namespace MelsaVex
{
    [Activity(Label = "Candidates", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class OfficeActivity : Activity
    {
        private Tools tool;
        private ProfileAdapter adapter;
        private TextView lblNoData;
        /// <summary>
        /// state and offices are fixed in OnCreate for the screen's life, and OnRefresh reads both.
        /// </summary>
        private string state;
        private List<string> offices;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Office);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => { OnBackPressed(); };

            // allState (from ContactActivity) shows that state's candidates; otherwise the office and
            // state set by MainActivity.
            state = Tools.allState ?? Tools.nowState;
            // Single-office mode has a one-entry list, and state mode uses these five offices in
            // this display order.
            offices = Tools.allState == null ? new List<string> { Tools.nowOffice } : new List<string> { "Governor", "Senate", "Rep", "StateHouse", "LGA" };
            FindViewById<TextView>(Resource.Id.lbl_Header).Text = Tools.allState == null ? "Presidential Candidates" : state + " Candidates";

            lblNoData = FindViewById<TextView>(Resource.Id.lblNoData);
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            adapter = new ProfileAdapter(this, Resource.Layout.Profile_Row);
            listView.Adapter = adapter;
            listView.ItemClick += (s, e) =>
            {
                // e.Position indexes the adapter's items directly, because the list shows them in
                // adapter order.
                Tools.nowProfileID = adapter.items[e.Position].Id;
                StartActivity(new Intent(this, typeof(ProfileActivity)));
            };

            // OnRefresh catches all its own exceptions, so none escapes the async lambda on this
            // thread. Its UI changes go through RunOnUiThread.
            new Thread(async () => { await OnRefresh(); }).Start();
        }

        /// <summary>
        /// OnRefresh has two phases with separate catches, so a failed sync still lets the local
        /// rows be shown.
        /// </summary>
        private async Task OnRefresh()
        {
            try
            {
                foreach (string office in offices)
                {
                    // The NgOfficeSet row holds the mark and lets MainActivity.DataUpdate refresh
                    // this office and state at start-up.
                    var sets = await DataTools.OfficeSetTable.Where(x => x.Type == office && x.State == state).ToListAsync();
                    NgOfficeSet set = sets.FirstOrDefault();
                    // On the first visit, a mark of 0 is stored locally even when offline, and
                    // later it fetches every profile with UpdateDate above 0.
                    if (set == null)
                    {
                        set = new NgOfficeSet { Type = office, State = state, UpdateDate = 0 };
                        await DataTools.OfficeSetTable.InsertAsync(set);
                    }
                    // Offline, only the fetch for this office is skipped, and the loop still makes
                    // sure every office has its mark row.
                    if (!tool.CheckInternetConnection()) continue;

                    // Example: with the mark at 5 and backend rows dated 3, 7 and 9, only the rows
                    // dated 7 and 9 are fetched, and the mark becomes 9.
                    long mark = set.UpdateDate;
                    var oList = await DataTools.oProfileTable.Where(item => item.Office == office && item.State == state && item.UpdateDate > mark).ToListAsync();
                    if (oList.Count == 0) continue;
                    foreach (var p in oList)
                    {
                        // The write is an upsert by Id: insert the profile when no local row has
                        // this Id, otherwise update that row.
                        var existing = await DataTools.ProfileTable.Where(x => x.Id == p.Id).ToListAsync();
                        if (existing.Count == 0)
                            await DataTools.ProfileTable.InsertAsync(p);
                        else
                            await DataTools.ProfileTable.UpdateAsync(p);
                    }
                    // The mark moves only after the whole batch is stored.
                    set.UpdateDate = oList.Max(x => x.UpdateDate);
                    // If any store call above throws, the outer catch skips this update and the
                    // rest of the offices. The mark stays where it was, so the next visit fetches
                    // the same batch again, which the upsert handles.
                    await DataTools.OfficeSetTable.UpdateAsync(set);
                }
            }
            catch { }

            try
            {
                var items = await DataTools.ProfileTable.Where(item => item.State == state && offices.Contains(item.Office)).ToListAsync();
                // Grouped in the order of the offices list.
                items = items.OrderBy(x => offices.IndexOf(x.Office)).ToList();
                RunOnUiThread(() =>
                {
                    // Clearing first keeps a second refresh from adding duplicates.
                    adapter.Clear();
                    foreach (NgProfile p in items) adapter.Add(p);
                    // The no-data label shows only when the filtered local list is empty.
                    lblNoData.Visibility = items.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
                });
            }
            catch { }
        }

        public override void OnBackPressed()
        {
            Finish();
        }
    }
}
