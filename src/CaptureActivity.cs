/*
 * Lets a reporter submit a vote count for the election named in Tools.electionType, which is also
 * shown as the heading. When the device is online, LoadUnit fills the polling unit from the
 * reporter's backend agent row, found by the AgentID preference that RegisterActivity saves.
 * Submitting first checks the vote number and then the connection. It then inserts an NgResult
 * straight into the backend result table, with no local copy. The screen closes only after the
 * insert succeeds.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MelsaVex.Model;

namespace MelsaVex
{
    [Activity(Label = "Capture Result", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CaptureActivity : Activity
    {
        private Tools tool;
        private EditText txtUnit, txtVotes;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Capture);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => { OnBackPressed(); };

            FindViewById<TextView>(Resource.Id.lblElection).Text = Tools.electionType;
            txtUnit = FindViewById<EditText>(Resource.Id.txtUnit);
            txtVotes = FindViewById<EditText>(Resource.Id.txtVotes);
            FindViewById<Button>(Resource.Id.btnSubmit).Click += BtnSubmit_Click;

            // Offline, no lookup is made and the unit field stays as typed.
            if (tool.CheckInternetConnection()) LoadUnit();
        }

        /// <summary>
        /// Fills the polling unit from the reporter's backend row.
        /// </summary>
        private async void LoadUnit()
        {
            try
            {
                string agentId = tool.LoadPreference(this, "AgentID");
                // The filter value is read into a local first, so only the string goes into the
                // query. When no row matches, for example before registering, list[0] throws. The
                // empty catch then leaves the field as it was.
                var list = await DataTools.oAgentTable.Where(a => a.Id == agentId).ToListAsync();
                txtUnit.Text = list[0].PollingUnit;
            }
            catch { }
        }

        private async void BtnSubmit_Click(object sender, EventArgs e)
        {
            int votes;
            // TryParse rejects blank text, non-digits and numbers outside the int range. A signed
            // value such as "-3" passes.
            if (!int.TryParse(txtVotes.Text, out votes))
            {
                Toast.MakeText(this, "Please enter the votes", ToastLength.Short).Show();
                return;
            }
            if (!tool.CheckInternetConnection())
            {
                tool.CreateAndShowDialog(this, "Please connect to the Internet", "Internet Required");
                return;
            }
            try
            {
                // The polling unit is sent as the field currently reads, so the user can change
                // the loaded value before submitting.
                await DataTools.oResultTable.InsertAsync(new NgResult { AgentID = tool.LoadPreference(this, "AgentID"), ElectionType = Tools.electionType, PollingUnit = txtUnit.Text, Votes = votes });
                Toast.MakeText(this, "Result submitted", ToastLength.Short).Show();
                // Finish is reached only after a successful insert. On failure the screen stays
                // open with its entries kept.
                Finish();
            }
            catch
            {
                Toast.MakeText(this, "Could not save, check your connection", ToastLength.Short).Show();
            }
        }

        public override void OnBackPressed()
        {
            Finish();
        }
    }
}
