// Stand-in for Android.App: activities on the phone's stack, services, dialogs and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher;
        public ScreenOrientation ScreenOrientation;
        public ConfigChanges ConfigurationChanges;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public string[] Actions;
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Service : Context { }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }
        public Window Window { get; } = new Window();
        public View Content { get; private set; }
        /// <summary>
        /// Each access builds a new inflater. The layouts it reads are plain view objects from the
        /// layout XML, so nothing is measured or drawn.
        /// </summary>
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        internal void Create() => OnCreate(null);
        internal void Resume() => OnResume();

        public virtual void OnBackPressed() => Finish();
        public void Finish() => Android.Phone.Post(() => Android.Phone.Remove(this));
        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null, false);
        public T FindViewById<T>(int id) where T : View => (T)Content?.Find(id);

        public void RunOnUiThread(Action action)
        {
            if (Android.Phone.OnUiThread) action();
            else Android.Phone.Post(action);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        internal void PermissionsResult(int code, string[] permissions, Permission[] results) => OnRequestPermissionsResult(code, permissions, results);
    }

    public class AlertDialog
    {
        readonly Builder builder;
        readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
        AlertDialog(Builder builder) { this.builder = builder; }

        /// <summary>
        /// Unlike Android, which puts the dialog in a window, Show draws nothing. It makes this the
        /// phone's open dialog and announces the title, the message and the button labels, ordered
        /// positive, negative, neutral.
        /// </summary>
        public void Show()
        {
            foreach (var which in builder.Handlers.Keys)
                buttons[which] = new Button(builder.Context) { Text = builder.Labels[which] };
            Android.Phone.Dialog = this;
            Android.Phone.Say("dialog: " + builder.Title + " - " + builder.Message + (buttons.Count > 0 ? " [" + string.Join(" | ", buttons.OrderBy(b => -b.Key).Select(b => b.Value.Text)) + "]" : ""));
        }

        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;
        public string Title => builder.Title;
        internal Context Owner => builder.Context;

        public void Dismiss()
        {
            Android.Phone.Close(this);
        }

        /// <summary>A tap on a button: its Click handlers when it has any, else the builder's handler and dismiss.</summary>
        internal void Press(int which)
        {
            var button = buttons[which];
            if (button.HasClick) button.PerformClick();
            else { Dismiss(); builder.Handlers[which](this, new DialogClickEventArgs(which)); }
        }

        public class Builder
        {
            internal readonly Context Context;
            internal string Title, Message;
            internal readonly Dictionary<int, EventHandler<DialogClickEventArgs>> Handlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
            internal readonly Dictionary<int, string> Labels = new Dictionary<int, string>();
            public Builder(Context context) { Context = context; }
            public Builder SetTitle(string title) { Title = title; return this; }
            public Builder SetMessage(string message) { Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-2, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-3, text, handler);
            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler) { Labels[which] = text; Handlers[which] = handler; return this; }
            public AlertDialog Create() => new AlertDialog(this);
        }
    }

    public class Notification
    {
        public string Title, Text;
        public PendingIntent ContentIntent;
    }

    public class NotificationManager
    {
        /// <summary>
        /// Nothing reaches a status bar: the notification is only kept under its id and announced,
        /// and its content intent is never fired.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            Android.Phone.Notifications[id] = notification;
            Android.Phone.Say("notification: " + notification.Title + " - " + notification.Text);
        }
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }
        /// <summary>
        /// The request code and flags are ignored here, while Android uses the flags, for example
        /// to update an existing pending intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, int flags) => new PendingIntent { Intent = intent };
    }
}
