/*
 * Handles refreshes of the Firebase device token: the new token is logged, stored in preferences
 * as PushToken, and registered with the notification hub under tags chosen from stored
 * preferences. SendRegistrationToServer builds the tag list from per-category toggles and then
 * registers a single template. The registration ID it returns is stored as PushRegId.
 */
using System;
using System.Collections.Generic;
using Android.App;
using MelsaVex.Model;
using Android.Content;
using Android.Media;
using Android.Util;
using WindowsAzure.Messaging;
using Firebase.Iid;

namespace MelsaVex
{
    /// <summary>
    /// The intent filter on the instance ID event is what makes Android deliver token refreshes to
    /// OnTokenRefresh.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        // Reassigned on every SendRegistrationToServer call, so it only holds the client from the
        // latest refresh.
        NotificationHub hub;

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "FCM token: " + refreshedToken);
            SendRegistrationToServer(refreshedToken);
        }


        void SendRegistrationToServer(string token)
        {
            hub = new NotificationHub("TORLELINHub", "Endpoint=sb://pushhubns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>", this);
            List<string> topics = new List<string>();

            var tools = new Tools();

            // The token is saved before any tag checks, so it is stored even when no registration
            // follows.
            tools.SavePreference(this, "PushToken", token);

            // Message, News and Events are opt-out. An empty preference counts as a first run, so
            // "true" is written and the tag added. Convert.ToBoolean accepts "true" or "false" in
            // any case and throws FormatException for other text.
            if (!string.IsNullOrEmpty(tools.LoadPreference(this, "TagMessage")))
            {
                if (Convert.ToBoolean(tools.LoadPreference(this, "TagMessage")))
                {
                    topics.Add("Message");
                }
            }
            else
            {
                tools.SavePreference(this, "TagMessage", "true");
                topics.Add("Message");
            }
            if (!string.IsNullOrEmpty(tools.LoadPreference(this, "TagNews")))
            {
                if(Convert.ToBoolean(tools.LoadPreference(this, "TagNews")))
                {
                    topics.Add("News");
                }
            }
            else
            {
                tools.SavePreference(this, "TagNews", "true");
                topics.Add("News");
            }
            if (!string.IsNullOrEmpty(tools.LoadPreference(this, "TagEvents")))
            {
                if (Convert.ToBoolean(tools.LoadPreference(this, "TagEvents")))
                {
                    topics.Add("Events");
                }
            }
            else
            {
                tools.SavePreference(this, "TagEvents", "true");
                topics.Add("Events");
            }
            // Volunteer and Member are opt-in: no tag is added unless the preference is explicitly
            // true, and nothing is written when it is empty. The tag names differ from the keys,
            // for example TagVolunteer gives "Volunteers".
            if (!string.IsNullOrEmpty(tools.LoadPreference(this, "TagVolunteer")))
            {
                if (Convert.ToBoolean(tools.LoadPreference(this, "TagVolunteer")))
                {
                    topics.Add("Volunteers");
                }
            }
            if (!string.IsNullOrEmpty(tools.LoadPreference(this, "TagMember")))
            {
                if (Convert.ToBoolean(tools.LoadPreference(this, "TagMember")))
                {
                    topics.Add("Members");
                }
            }
            // The tag here is the stored MyState value itself. It is added only when TagState is
            // true and MyState is non-empty.
            if (!string.IsNullOrEmpty(tools.LoadPreference(this, "TagState")))
            {
                if (Convert.ToBoolean(tools.LoadPreference(this, "TagState")))
                {
                    if (!string.IsNullOrEmpty(tools.LoadPreference(this, "MyState")))
                        topics.Add(tools.LoadPreference(this, "MyState"));
                }
            }


            // If every toggle is false the list is empty, registration is skipped and PushRegId
            // keeps its previous value.
            if (topics.Count > 0)
            {
                // The hub substitutes messageParam into this body, so sending "Hi" delivers
                // {"data":{"message":"Hi"}}, a data-only payload.
                var template = "{\"data\":{\"message\":\"$(messageParam)\"}}";
                var regID = hub.RegisterTemplate(token, "messageParam", template, topics.ToArray()).RegistrationId;
                tools.SavePreference(this, "PushRegId", regID);
                Log.Debug(TAG, string.Format("Successful registration of ID {0}", regID));
            }
        }
    }
}
