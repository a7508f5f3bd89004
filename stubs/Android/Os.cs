// Stand-in for the smaller Android namespaces (OS, Util, Graphics, Media, Net, Java.IO) and the
// Android support libraries that the app calls. Files live in the phone's device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>Framework resources the app names.</summary>
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 17367043, SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        /// <summary>
        /// Always empty, and GetString always gives null, whatever was meant to be stored.
        /// </summary>
        public ICollection<string> KeySet() => new string[0];
        public string GetString(string key) => null;
    }

    public static class Environment
    {
        public static readonly string DirectoryPictures = "Pictures";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(Android.Phone.Folder, type));
    }
}

namespace Android.Util
{
    public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        /// <summary>
        /// The flags are ignored, and malformed input throws FormatException rather than Android's
        /// IllegalArgumentException.
        /// </summary>
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
    }

    public static class Log
    {
        /// <summary>
        /// Nothing is logged and 0 is returned, where Android writes to the log and returns the
        /// number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) => 0;
        public static int Debug(string tag, string format, params object[] args) => 0;
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0 }

    /// <summary>Holds the image's bytes; nothing is drawn.</summary>
    public class Bitmap : IDisposable
    {
        public byte[] Bytes { get; }
        internal Bitmap(byte[] bytes) { Bytes = bytes; }

        /// <summary>
        /// The format and quality are ignored: the original bytes are written unchanged, where
        /// Android encodes the image again.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }

        public void Dispose() { }

        public class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any existing file gives a bitmap, even one that is not an image. Android gives null when
        /// the data cannot be decoded.
        /// </summary>
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(File.ReadAllBytes(pathName)) : null;
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => new Bitmap(data.Skip(offset).Take(length).ToArray());
    }

    public class Typeface
    {
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            // Only checks that the asset can be opened, so a missing asset throws; no font is
            // loaded.
            mgr.Open(path).Dispose();
            return new Typeface();
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }

    public static class RingtoneManager
    {
        /// <summary>
        /// Always the same address, whatever type is asked for.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        /// <summary>
        /// No parsing is done: the text is kept as given and returned by ToString.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }

    public class NetworkInfo
    {
        public bool IsConnected => true;
    }

    /// <summary>Connected unless the phone stand-in is set offline.</summary>
    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => Android.Phone.Online ? new NetworkInfo() : null;
    }
}

namespace Java.IO
{
    public class File : IDisposable
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        /// <summary>
        /// This gives true even when the directory already existed, while Java's mkdirs gives false
        /// in that case.
        /// </summary>
        public bool Mkdirs() => Directory.CreateDirectory(Path).Exists;
        public void Dispose() { }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Android.Support.V4.App.ActivityCompat.Granted().Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.App
{
    /// <summary>A permission request is answered as a user tapping Allow: what the manifest declares is granted, and kept.</summary>
    public static class ActivityCompat
    {
        static string File => Path.Combine(Android.Phone.Folder, "permissions");
        internal static string[] Granted() => System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File) : new string[0];

        /// <summary>
        /// Always false, so a rationale is never asked for.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var declared = Context.AppManifest.Elements("uses-permission").Select(e => (string)e.Attribute(Context.Ns + "name")).ToList();
            var results = permissions.Select(p => declared.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            System.IO.File.WriteAllLines(File, Granted().Union(permissions.Where(declared.Contains)));
            Android.Phone.Say("permission: " + string.Join(", ", permissions.Select((p, i) => p + " " + results[i])));
            Android.Phone.Post(() => activity.PermissionsResult(requestCode, permissions, results));
        }
    }

    public class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            /// <summary>
            /// Auto-cancel, sound, small icon and actions are all ignored: only title, text and
            /// content intent reach the notification.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder AddAction(int icon, string title, PendingIntent intent) => this;
            public Notification Build() => notification;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity { }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar
    {
        public const int LengthIndefinite = -2;
        readonly string text;
        string actionText;
        Action<Android.Views.View> action;
        Snackbar(string text) { this.text = text; }
        /// <summary>
        /// The view and duration are ignored; Show only records the bar and announces its text and
        /// action label.
        /// </summary>
        public static Snackbar Make(Android.Views.View view, string text, int duration) => new Snackbar(text);
        public Snackbar SetAction(string text, Action<Android.Views.View> clickHandler) { actionText = text; action = clickHandler; return this; }
        internal void Act() => action?.Invoke(null);

        public void Show()
        {
            Android.Phone.Snackbar = this;
            Android.Phone.Say("snackbar: " + text + " [" + actionText + "]");
        }
    }
}

namespace Android.Runtime { }
namespace Android.Text { }
namespace Android.Telephony { }
namespace Android.Graphics.Drawables { }
namespace Android.Support.V4.View { }
namespace Android.Support.V4.Widget { }
namespace Java.Util { }
