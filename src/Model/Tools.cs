/*
 * Gathers the helpers each screen uses. They store strings in the private "MelsaVex" preferences
 * file, check for an active network, show a plain alert dialog and set the launcher badge. The
 * instance methods keep no state, so each activity simply creates its own Tools. The static fields
 * are shared by all screens and persist only while the process runs, whereas preferences survive
 * restarts. For that reason, values needed later, such as AgentID or the notification tags, go to
 * preferences.
 */
using Android.App;
using Android.Content;
using Android.Net;
using XamarinShortcutBadger;

namespace MelsaVex.Model
{
    /// <summary>
    /// The statics carry the choices from one screen to the next, as no screen gets intent extras.
    /// </summary>
    public class Tools
    {
        public static string nowOffice, nowState, allState, goContact, selectedState, nowProfileID;
        public static string thisText, thisAbout, electionType;
        public static bool thisEdit, newUpdate;
        public static int CNotify;
        public static NgEvent thisEvent;
        public static NgProfile thisProfile;

        public string LoadPreference(Context context, string key)
        {
            // A key that was never saved returns "", which callers treat as unset.
            return context.GetSharedPreferences("MelsaVex", FileCreationMode.Private).GetString(key, "");
        }

        public void SavePreference(Context context, string key, string value)
        {
            var editor = context.GetSharedPreferences("MelsaVex", FileCreationMode.Private).Edit();
            editor.PutString(key, value);
            // Commit writes synchronously before returning.
            editor.Commit();
        }

        public bool CheckInternetConnection()
        {
            var manager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            // True only when an active network is reported as connected, which does not show that
            // the backend itself answers.
            return manager.ActiveNetworkInfo != null && manager.ActiveNetworkInfo.IsConnected;
        }

        public void CreateAndShowDialog(Context context, string message, string title)
        {
            var builder = new AlertDialog.Builder(context);
            builder.SetMessage(message);
            builder.SetTitle(title);
            // The dialog has no buttons, so the user dismisses it by going back or tapping
            // outside.
            builder.Create().Show();
        }

        /// <summary>
        /// Shows CNotify on the launcher icon; 0 removes the badge.
        /// </summary>
        public static void DoBadge(Context context)
        {
            ShortcutBadger.ApplyCount(context, CNotify);
        }
    }
}
