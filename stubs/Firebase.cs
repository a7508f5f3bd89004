// Stand-in for Firebase Cloud Messaging (Firebase.Iid, Firebase.Messaging): the token is made on the
// phone's first start and kept in the device folder; a pushed message goes to the app's service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        static string File => Path.Combine(Android.Phone.Folder, "fcm_token");
        public string Token => System.IO.File.Exists(File) ? System.IO.File.ReadAllText(File) : null;

        /// <summary>On the first start: a new token, then OnTokenRefresh of each INSTANCE_ID_EVENT service.</summary>
        internal static void Boot()
        {
            if (System.IO.File.Exists(File)) return;
            System.IO.File.WriteAllText(File, Guid.NewGuid().ToString("N"));
            foreach (FirebaseInstanceIdService service in Android.Phone.Services("com.google.firebase.INSTANCE_ID_EVENT"))
                Task.Run(service.OnTokenRefresh).Wait();
        }
    }

    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>A data message, as the hub's template sends it, to each MESSAGING_EVENT service.</summary>
        internal static void Deliver(string text)
        {
            foreach (FirebaseMessagingService service in Android.Phone.Services("com.google.firebase.MESSAGING_EVENT"))
                Task.Run(() => service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = text }))).Wait();
        }
    }

    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public string From => "hub";
        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => null;

        public class Notification
        {
            public string Body { get; set; }
        }
    }
}
