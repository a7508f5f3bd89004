/*
 * Lists the states from the resource array. When Tools.goContact is "Contacts", tapping a state
 * stores it in Tools.selectedState and opens ContactActivity. For any other goContact value, a tap
 * does nothing.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MelsaVex.Model;

namespace MelsaVex
{
    [Activity(Label = "States", Icon = "@drawable/logo", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class StateActivity : Activity
    {
        private Tools tool;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.State);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            tool = new Tools();

            ImageView imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            imgBack.Click += (s, arg) => { OnBackPressed(); };

            // The same array feeds the adapter and the tap lookup, so e.Position indexes it
            // directly.
            string[] states = Resources.GetStringArray(Resource.Array.states);
            ListView listView = FindViewById<ListView>(Resource.Id.listView);
            listView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, states);
            listView.ItemClick += (s, e) =>
            {
                // goContact tells which screen the chosen state is for.
                if (Tools.goContact == "Contacts")
                {
                    // The state is stored before StartActivity, so it is in place when
                    // ContactActivity starts.
                    Tools.selectedState = states[e.Position];
                    StartActivity(new Intent(this, typeof(ContactActivity)));
                }
            };
        }

        public override void OnBackPressed()
        {
            Finish();
        }
    }
}
