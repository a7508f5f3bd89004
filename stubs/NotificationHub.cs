// Stand-in for the Azure Notification Hubs Android client (WindowsAzure.Messaging): it records each
// registration's tags and returns a new registration id.
using System;
using System.Collections.Generic;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class NotificationHub
    {
        public static readonly List<string[]> Registrations = new List<string[]>();
        public NotificationHub(string notificationHubPath, string connectionString, Context context) { }

        public Registration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            lock (Registrations) Registrations.Add(tags);
            Android.Phone.Say("push registration: " + string.Join(", ", tags));
            return new Registration { RegistrationId = Guid.NewGuid().ToString("N") };
        }
    }

    public class Registration
    {
        public string RegistrationId { get; set; }
    }
}
