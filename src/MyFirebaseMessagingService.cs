/*
 * Receives Firebase push messages and turns each one into a local notification that opens
 * MainActivity. OnMessageReceived takes the text from the notification payload when there is one,
 * and otherwise from the first data value. SendNotification increments a stored message counter,
 * updates the badge through Tools and posts the notification.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using MelsaVex.Model;
using Android.Util;
using Android.Support.V4.App;
using Firebase.Messaging;

namespace MelsaVex
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // https://firebase.google.com/docs/cloud-messaging/concept-options#notifications_and_data_messages
        const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);

            // Template registrations from MyFirebaseIIDService send data-only payloads, which go
            // to the else branch. There, First throws InvalidOperationException if Data is empty.
            if (message.GetNotification() != null)
            {
                //These is how most messages will be received
                Log.Debug(TAG, "Notification Message Body: " + message.GetNotification().Body);
                SendNotification(message.GetNotification().Body);
            }
            else
            {
                //Only used for debugging payloads sent from the Azure portal
                SendNotification(message.Data.Values.First());
            }

        }

        void SendNotification(string messageBody)
        {
            var tools = new Tools();

            int iNotes=0;
            // TryParse leaves iNotes at 0 when MsgCount is missing or not a number, so the count
            // restarts at 1. A stored "4" becomes 5.
            int.TryParse(tools.LoadPreference(this, "MsgCount"), out iNotes);
            iNotes += 1;
            tools.SavePreference(this, "MsgCount", iNotes.ToString());
            Tools.CNotify = iNotes;
            Tools.DoBadge(this);

            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop with SingleTop brings an existing MainActivity forward with this intent
            // instead of stacking a new instance.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);

            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, 0);

            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this)
                .SetContentTitle("TORLELIN Notification")
                .SetContentText(messageBody)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                .SetSmallIcon(Resource.Drawable.TORLELINNotesIcon)
                .AddAction(Resource.Drawable.TORLELINNotesIcon, "TORLELIN Notification", pendingIntent);

            // The fixed id 1 means each new message replaces the previous notification, so only
            // MsgCount keeps the running total.
            notificationManager.Notify(1, notificationBuilder.Build());
        }
    }
}
