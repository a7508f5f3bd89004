// Stand-in for the phone itself (not an Android API): it holds the device folder, runs the one UI
// thread and the activity stack, keeps what the screen shows, and does a user's taps for the
// example (the start) and the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Phone
    {
        public static string Folder { get; private set; }
        public static bool Online = true;
        public static int Badge;
        public static Exception Crash;
        public static bool Ended;
        static AlertDialog dialog;
        /// <summary>The open dialog of the activity on top (a dialog stays with its activity).</summary>
        public static AlertDialog Dialog { get => dialog?.Owner == Top ? dialog : null; internal set => dialog = value; }
        internal static void Close(AlertDialog closed) { if (dialog == closed) dialog = null; }
        public static PopupMenu Menu;
        public static Snackbar Snackbar;
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<string> Toasts = new List<string>(), Opened = new List<string>();
        public static readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();
        /// <summary>Each thing the phone shows as it happens (toast, dialog, notification, badge, opened address).</summary>
        public static event Action<string> Said;

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread ui;
        static int pending;

        public static Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;
        public static bool OnUiThread => Thread.CurrentThread == ui;

        internal static void Say(string text)
        {
            lock (queue) Said?.Invoke(text);
        }

        /// <summary>Boots the phone on a device folder and starts the app's launcher activity.</summary>
        public static void Start(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            Stack.Clear(); Toasts.Clear(); Opened.Clear(); Notifications.Clear();
            dialog = null; Menu = null; Snackbar = null; Crash = null; Ended = false; Online = true; Badge = 0;
            if (ui == null)
            {
                ui = new Thread(Loop) { IsBackground = true, Name = "main" };
                ui.Start();
            }
            Application.Context = new Application();
            Firebase.Iid.FirebaseInstanceId.Boot();
            var launcher = typeof(Phone).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => Application.Context.StartActivity(new Intent(Application.Context, launcher)));
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Crash = e; Say("crash: " + e.GetBaseException().Message); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Run(Action action)
        {
            if (OnUiThread) { action(); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } finally { done.Set(); } });
                done.Wait();
            }
        }

        /// <summary>Waits until the UI thread has had nothing to do for quietMs.</summary>
        public static void Idle(int quietMs = 400, int maxMs = 15000)
        {
            var start = Environment.TickCount64;
            var quietSince = start;
            while (Environment.TickCount64 - quietSince < quietMs && Environment.TickCount64 - start < maxMs)
            {
                Thread.Sleep(20);
                if (Volatile.Read(ref pending) > 0) quietSince = Environment.TickCount64;
            }
        }

        internal static IEnumerable<Service> Services(string action) =>
            typeof(Phone).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Service)) && !t.IsAbstract && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                .Select(t => (Service)Activator.CreateInstance(t));

        internal static void Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Stack.Add(activity);
            activity.Create();
            activity.Resume();
        }

        internal static void Remove(Activity activity)
        {
            bool wasTop = Top == activity;
            Stack.Remove(activity);
            if (Stack.Count == 0) { Ended = true; Say("app closed"); }
            else if (wasTop) Top.Resume();
        }

        public static View Find(string id)
        {
            var view = Top?.Content?.Find(Resources.IdOf(id));
            if (view == null || !view.Shown) throw new InvalidOperationException("no view " + id + " on this screen");
            return view;
        }

        public static void Tap(string id)
        {
            var view = Find(id);
            Run(() => view.PerformClick());
        }

        public static void Type(string id, string text)
        {
            var view = Find(id);
            if (view is Spinner spinner)
            {
                int position = Enumerable.Range(0, spinner.Adapter.Count).First(i => spinner.Adapter.GetItem(i).ToString() == text);
                Run(() => spinner.SetSelection(position));
            }
            else Run(() => ((TextView)view).Text = text);
        }

        public static void Item(int position)
        {
            var list = Top.Content.All().OfType<ListView>().First(v => v.Shown);
            if (position >= list.Adapter.Count) throw new InvalidOperationException("no row " + position);
            Run(() => list.Click(position));
        }

        public static void Pick(string title)
        {
            var menu = Menu ?? throw new InvalidOperationException("no menu open");
            Run(() => { Menu = null; menu.Pick(title); });
        }

        public static void Press(string which)
        {
            var dialog = Dialog ?? throw new InvalidOperationException("no dialog open");
            Run(() => dialog.Press(which == "positive" ? -1 : which == "negative" ? -2 : -3));
        }

        public static void SnackbarAction()
        {
            var bar = Snackbar ?? throw new InvalidOperationException("no snackbar");
            Run(() => { Snackbar = null; bar.Act(); });
        }

        public static void Back() => Run(() =>
        {
            if (Dialog != null) Dialog.Dismiss();
            else if (Menu != null) Menu = null;
            else Top?.OnBackPressed();
        });

        public static void Push(string text) => Firebase.Messaging.FirebaseMessagingService.Deliver(text);

        /// <summary>The current screen: each shown text view by id, and list rows.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            Run(() =>
            {
                text.AppendLine("screen " + Top?.GetType().Name);
                foreach (var view in Top?.Content?.All().Where(v => v.Shown) ?? Enumerable.Empty<View>())
                {
                    if (view is ListView list && list.Adapter != null)
                        for (int i = 0; i < list.Adapter.Count; i++)
                            text.AppendLine("  [" + i + "] " + string.Join(" | ", list.Adapter.GetView(i, null, list).All().Where(v => v.Shown).Select(v => Describe(v, true)).Where(s => s != null)));
                    else if (Describe(view, false) is string line) text.AppendLine(line);
                }
            });
            return text.ToString();
        }

        static string Describe(View view, bool inRow)
        {
            if (view.Id == 0 && !inRow) return null;
            string name = view.Id == 0 ? "" : Resources.NameOf("Id", view.Id) + ": ";
            if (view is Spinner spinner) return name + spinner.SelectedItem;
            if (!(view is TextView text)) return null;
            return name + text.Text + (view is CompoundButton c ? (c.Checked ? " [on]" : " [off]") : "");
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
