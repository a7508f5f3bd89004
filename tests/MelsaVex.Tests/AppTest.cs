/*
 * Base class for the app's UI tests. Each test instance gets its own device folder and an
 * eight-character Unique suffix, and the constructor empties the backend's Settings table. Start
 * clears the public statics of Tools and DataTools and the hub's registrations, then boots the
 * phone on that folder. The backend helpers call json-server directly, and each UI helper waits
 * for Phone.Idle so the next check sees a settled screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using Android;
using MelsaVex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelsaVex.Tests
{
    /// <summary>
    /// Each test runs the app on the phone stand-in from a fresh device folder, against json-server
    /// and Azurite as started by stubs/serve.sh, with backend rows that no other test uses.
    /// </summary>
    public abstract class AppTest
    {
        /// <summary>
        /// The trailing slash matters: a relative name such as "Settings" resolves to
        /// /tables/Settings, while without it the segment "tables" would be replaced.
        /// </summary>
        static readonly HttpClient backend = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:3000/tables/") };
        /// <summary>
        /// A new temp folder per instance, and xUnit builds one instance per test, so no device
        /// state carries over between tests.
        /// </summary>
        readonly string device = Path.Combine(Path.GetTempPath(), "melsavex-test-" + Guid.NewGuid().ToString("N"));
        protected readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 8);

        protected AppTest() { Settings(null); }

        /// <summary>A launch of the app as a new process would see it: its statics cleared.</summary>
        protected void Start()
        {
            // Value-type fields get their default through Activator.CreateInstance, so an int goes
            // back to 0; reference fields become null.
            foreach (var type in new[] { typeof(Tools), typeof(DataTools) })
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            WindowsAzure.Messaging.NotificationHub.Registrations.Clear();
            Phone.Start(device);
            Phone.Idle();
        }

        protected static void Post(string table, object row) =>
            backend.PostAsync(table, new StringContent(JsonConvert.SerializeObject(row), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

        protected static List<JObject> Rows(string table) => JArray.Parse(backend.GetStringAsync(table).Result).Cast<JObject>().ToList();

        /// <summary>The app reads the first settings row only: this one becomes the only row.</summary>
        protected static void Settings(object row)
        {
            // Every existing row is deleted by its Id first, so a test sees no settings left by
            // another.
            foreach (var old in Rows("Settings"))
                backend.DeleteAsync("Settings/" + old["Id"]).Result.EnsureSuccessStatusCode();
            if (row != null) Post("Settings", row);
        }

        protected static string Pref(string key) => new Tools().LoadPreference(Android.App.Application.Context, key);
        protected static void SetPref(string key, string value) => new Tools().SavePreference(Android.App.Application.Context, key, value);

        protected static void WaitFor(Func<bool> condition, string what)
        {
            // At most 200 polls 50 ms apart, about ten seconds. The condition is checked once
            // more, so a last-moment success passes and a failure shows the screen.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition(), "timed out waiting for " + what + "\n" + Phone.Screen());
        }

        protected static void See(string text) => WaitFor(() => Phone.Screen().Contains(text), text);
        /// <summary>
        /// Top may be null before any activity shows; ?. then gives null and the wait goes on.
        /// </summary>
        protected static void Screen(string name) => WaitFor(() => Phone.Top?.GetType().Name == name, name);

        protected static void Tap(string id)
        {
            Phone.Tap(id);
            Phone.Idle();
        }

        protected static void Menu(string title)
        {
            Tap("imgMenu");
            Phone.Pick(title);
            Phone.Idle();
        }

        protected static void Press(string which)
        {
            Phone.Press(which);
            Phone.Idle();
        }

        protected static void Back()
        {
            Phone.Back();
            Phone.Idle();
        }
    }
}
