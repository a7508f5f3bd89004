// Stand-in for Android.Content: contexts, intents, shared preferences, package info from the
// manifest, resources and assets read from the app's Resources/ and Assets/ folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Newtonsoft.Json;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }
    [Flags] public enum ActivityFlags { ClearTop = 0x4000000, SingleTop = 0x20000000 }
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; }
        public DialogClickEventArgs(int which) { Which = which; }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Context
    {
        public const string NotificationService = "notification", ConnectivityService = "connectivity";
        internal static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
        internal static XElement AppManifest => XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));

        public Context ApplicationContext => Application.Context;
        public string PackageName => (string)AppManifest.Attribute("package");
        public PackageManager PackageManager => new PackageManager();
        public AssetManager Assets => new AssetManager();
        public Resources Resources => new Resources();
        public string GetString(int resId) => Resources.GetString(resId);

        public Java.IO.File FilesDir
        {
            get { var dir = new Java.IO.File(Path.Combine(Android.Phone.Folder, "files")); dir.Mkdirs(); return dir; }
        }

        /// <summary>
        /// Only these two names give a service here, each time a new one. Android serves many more
        /// names, and any other name gives null in this stub.
        /// </summary>
        public object GetSystemService(string name) =>
            name == NotificationService ? new NotificationManager() : name == ConnectivityService ? new ConnectivityManager() : (object)null;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new Preferences(name);

        /// <summary>An activity opens on top after the current UI work; a web address opens in the browser; any other address has no app here.</summary>
        public void StartActivity(Intent intent)
        {
            // The intent's flags are not looked at, so ClearTop and SingleTop still put a new
            // instance on top, unlike Android.
            if (intent.Component != null) { Android.Phone.Post(() => Android.Phone.Launch(intent)); return; }
            // The action is not looked at: only the data address decides, and only http and https
            // addresses open.
            var address = intent.Data.ToString();
            if (!address.StartsWith("http://") && !address.StartsWith("https://"))
                throw new ActivityNotFoundException("No Activity found to handle " + address);
            Android.Phone.Opened.Add(address);
            Android.Phone.Say("open " + address);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras => null;
        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        void PutString(string key, string value);
        bool Commit();
    }

    /// <summary>Shared preferences kept as a JSON file in the device folder.</summary>
    class Preferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly object gate = new object();
        readonly string file;
        internal Preferences(string name) { file = Path.Combine(Android.Phone.Folder, "shared_prefs", name + ".json"); }

        Dictionary<string, string> Read() =>
            File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public string GetString(string key, string defValue)
        {
            lock (gate) return Read().TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => this;

        /// <summary>
        /// The value is written to the file at once, while Android keeps editor changes until
        /// Commit or Apply. That is why Commit here just returns true.
        /// </summary>
        public void PutString(string key, string value)
        {
            lock (gate)
            {
                var all = Read();
                all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonConvert.SerializeObject(all));
            }
        }

        public bool Commit() => true;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Portrait = 1 }

    public class PackageInfo
    {
        public int VersionCode { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// The package name and flags are ignored: the version always comes from this app's
        /// manifest. Android throws NameNotFoundException for an unknown package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { VersionCode = (int)Context.AppManifest.Attribute(Context.Ns + "versionCode") };
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    /// <summary>Resource ids come from the app's Resource class; values from Resources/values/*.xml.</summary>
    public class Resources
    {
        static Dictionary<(string, int), string> names;
        static Dictionary<string, int> ids;

        static void Load()
        {
            if (names != null) return;
            var n = new Dictionary<(string, int), string>();
            var i = new Dictionary<string, int>();
            foreach (var kind in typeof(MelsaVex.Resource).GetNestedTypes())
                foreach (var field in kind.GetFields())
                {
                    n[(kind.Name, (int)field.GetValue(null))] = field.Name;
                    if (kind.Name == "Id") i[field.Name] = (int)field.GetValue(null);
                }
            ids = i;
            names = n;
        }

        internal static string NameOf(string kind, int id)
        {
            Load();
            return names.TryGetValue((kind, id), out var name) ? name : throw new Exception("no " + kind + " resource " + id);
        }

        internal static int IdOf(string name)
        {
            Load();
            return ids.TryGetValue(name, out var id) ? id : 0;
        }

        internal static XElement Xml(string folder, string kind, int id) =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", folder, NameOf(kind, id) + ".xml"));

        static IEnumerable<XElement> Values() =>
            Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml").SelectMany(f => XElement.Load(f).Elements());

        /// <summary>
        /// A missing string gives a plain Exception or InvalidOperationException here, where
        /// Android throws Resources.NotFoundException. Like every Values() call, it reads the
        /// values files from disk on each call.
        /// </summary>
        public string GetString(int id) => Values().First(e => e.Name == "string" && (string)e.Attribute("name") == NameOf("String", id)).Value;

        public string[] GetStringArray(int id) =>
            Values().First(e => e.Name == "string-array" && (string)e.Attribute("name") == NameOf("Array", id)).Elements("item").Select(e => e.Value).ToArray();
    }
}
