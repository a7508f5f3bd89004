/*
 * Creates or edits the reporter's agent row directly on the backend. Tools.thisEdit chooses the
 * mode: it sets the header and decides whether LoadAgent fills the fields from the row named by
 * the AgentID preference. Saving needs a name, a phone number and a connection. It then updates
 * the row in edit mode or inserts a new one otherwise. Only after the backend call succeeds are
 * AgentID and AgentName written to preferences. CaptureActivity later reads AgentID to find this
 * row.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MelsaVex.Model;

namespace MelsaVex
{
    [Activity(Label = "Register", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RegisterActivity : Activity
    {
        private Tools tool;
        private EditText txtName, txtPhone, txtUnit;
        private Spinner spState;
        /// <summary>
        /// The spinner shows this array, so a spinner position is also its index, both when
        /// preselecting and when reading the choice.
        /// </summary>
        private string[] states;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Register);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => { OnBackPressed(); };

            FindViewById<TextView>(Resource.Id.lbl_Header).Text = Tools.thisEdit ? "Edit Profile" : "Reporter Registration";
            txtName = FindViewById<EditText>(Resource.Id.txtName);
            txtPhone = FindViewById<EditText>(Resource.Id.txtPhone);
            txtUnit = FindViewById<EditText>(Resource.Id.txtUnit);
            spState = FindViewById<Spinner>(Resource.Id.spState);
            states = Resources.GetStringArray(Resource.Array.states);
            spState.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, states);

            FindViewById<Button>(Resource.Id.btnSave).Click += BtnSave_Click;

            // A new registration starts with empty fields and the first state selected.
            if (Tools.thisEdit) LoadAgent();
        }

        /// <summary>
        /// Edit mode: fills the fields from the reporter's backend row.
        /// </summary>
        private async void LoadAgent()
        {
            try
            {
                string agentId = tool.LoadPreference(this, "AgentID");
                // When no row matches, list[0] throws, and the catch leaves the fields empty.
                var list = await DataTools.oAgentTable.Where(a => a.Id == agentId).ToListAsync();
                NgAgent agent = list[0];
                txtName.Text = agent.Name;
                txtPhone.Text = agent.Phone;
                txtUnit.Text = agent.PollingUnit;
                // Array.IndexOf gives -1 for a state that is not in the array, and Math.Max maps
                // that to the first entry.
                spState.SetSelection(Math.Max(0, Array.IndexOf(states, agent.State)));
            }
            catch { }
        }

        private async void BtnSave_Click(object sender, EventArgs e)
        {
            // Only the name and phone are required, so the polling unit may be left blank.
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(txtPhone.Text))
            {
                Toast.MakeText(this, "Please enter your name and phone number", ToastLength.Short).Show();
                return;
            }
            if (!tool.CheckInternetConnection())
            {
                tool.CreateAndShowDialog(this, "Please connect to the Internet", "Internet Required");
                return;
            }

            // The object is built from the form alone, so in edit mode every field, a blank one
            // included, goes to the backend as shown.
            NgAgent agent = new NgAgent { Name = txtName.Text, Phone = txtPhone.Text, State = states[spState.SelectedItemPosition], PollingUnit = txtUnit.Text };
            try
            {
                if (Tools.thisEdit)
                {
                    // The saved AgentID identifies the row to update.
                    agent.Id = tool.LoadPreference(this, "AgentID");
                    await DataTools.oAgentTable.UpdateAsync(agent);
                }
                else
                {
                    // InsertAsync sets the new row's Id on agent.
                    await DataTools.oAgentTable.InsertAsync(agent);
                }
                // These lines run only after a successful backend call, so a failed save leaves
                // the stored AgentID unchanged.
                tool.SavePreference(this, "AgentID", agent.Id);
                tool.SavePreference(this, "AgentName", agent.Name);
                Toast.MakeText(this, "Saved", ToastLength.Short).Show();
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
