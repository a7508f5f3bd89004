// Stand-in for Android.Views and Android.Widget: plain view objects built from the layout XML, no
// drawing; taps are raised by the phone stand-in as a user's.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum WindowManagerFlags { DrawsSystemBarBackgrounds = int.MinValue }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        /// <summary>
        /// Flags are only recorded; they change nothing shown.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }
    }

    public class View
    {
        EventHandler click;
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup Parent { get; internal set; }
        public event EventHandler Click { add { click += value; } remove { click -= value; } }
        internal bool HasClick => click != null;
        public bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);
        public virtual bool PerformClick() { click?.Invoke(this, EventArgs.Empty); return click != null; }
        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal View Find(int id) => All().FirstOrDefault(v => v.Id == id);
        internal virtual IEnumerable<View> All() { yield return this; }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public void AddView(View child) { child.Parent = this; children.Add(child); }
        internal override IEnumerable<View> All() => base.All().Concat(children.SelectMany(c => c.All()));
    }

    public interface IMenuItem
    {
        string TitleFormatted { get; }
    }

    /// <summary>Builds views from Resources/layout/&lt;name&gt;.xml: element name to view class, id, text and visibility.</summary>
    public class LayoutInflater
    {
        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Resources.Xml("layout", "Layout", resource));
            if (attachToRoot) root.AddView(view);
            return view;
        }

        // Element name to view class, looked up once per name: every list row is inflated again.
        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

        static Type ViewType(string name) =>
            typeof(View).Assembly.GetTypes().FirstOrDefault(t => typeof(View).IsAssignableFrom(t) &&
                (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) || t.FullName == "Android.Widget." + name || t.FullName == "Android.Views." + name))
                ?? throw new InvalidOperationException("unknown view element " + name);

        View Build(XElement element)
        {
            // Only the id, text and visibility attributes are read. Other attributes such as
            // sizes, layout rules and fonts are ignored.
            var view = (View)Activator.CreateInstance(types.GetOrAdd(element.Name.LocalName, ViewType), context);
            var id = (string)element.Attribute(Context.Ns + "id");
            if (id != null) view.Id = Resources.IdOf(id.Substring(id.IndexOf('/') + 1));
            var text = (string)element.Attribute(Context.Ns + "text");
            // The text is taken literally, so a reference such as @string/name is not looked up as
            // Android would do.
            if (text != null && view is Android.Widget.TextView label) label.Text = text;
            var visibility = (string)element.Attribute(Context.Ns + "visibility");
            view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = "";
        public Typeface Typeface { get; private set; }
        /// <summary>
        /// The style is ignored; only the typeface is kept.
        /// </summary>
        public void SetTypeface(Typeface typeface, TypefaceStyle style) { Typeface = typeface; }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set { if (isChecked == value) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
        }

        public override bool PerformClick() { Checked = !Checked; base.PerformClick(); return true; }

        public class CheckedChangeEventArgs : EventArgs
        {
            public bool IsChecked { get; }
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
        }
    }

    public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Bitmap ShownBitmap { get; private set; }
        public int ShownResource { get; private set; }
        /// <summary>
        /// The image is only recorded, not drawn.
        /// </summary>
        public void SetImageBitmap(Bitmap bitmap) { ShownBitmap = bitmap; ShownResource = 0; }
        public void SetImageResource(int resId) { ShownResource = resId; ShownBitmap = null; }
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class ScrollView : ViewGroup { public ScrollView(Context context) : base(context) { } }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }
        public BaseAdapter Adapter { get; set; }

        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; }
            public ItemClickEventArgs(int position) { Position = position; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public int Position { get; }
            public ItemSelectedEventArgs(int position) { Position = position; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        internal void Click(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition { get; private set; }
        public object SelectedItem => Adapter != null && Adapter.Count > SelectedItemPosition ? Adapter.GetItem(SelectedItemPosition) : null;

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public abstract object GetItem(int position);
        /// <summary>
        /// Does nothing here, unlike Android, which tells the attached views to refresh. Rows are
        /// built again from the adapter whenever the screen is read.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override object GetItem(int position) => this[position];
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly IList<T> items;
        /// <summary>
        /// The row layout id is ignored. Each row is a new TextView showing the item's ToString,
        /// and convertView is not reused.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { this.context = context; items = objects; }
        public override T this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position].ToString() };
    }

    public class Toast
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The duration is ignored; Show records and announces the text.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Android.Phone.Toasts.Add(text);
            Android.Phone.Say("toast: " + text);
        }
    }

    public class PopupMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();
        public PopupMenu(Context context, View anchor) { }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) =>
            items.AddRange(Resources.Xml("menu", "Menu", menuRes).Elements("item").Select(e => new MenuItem((string)e.Attribute(Context.Ns + "title"))));

        public void Show()
        {
            Android.Phone.Menu = this;
            Android.Phone.Say("menu: " + string.Join(" | ", items.Select(i => i.TitleFormatted)));
        }

        /// <summary>
        /// A title with no matching item throws InvalidOperationException.
        /// </summary>
        internal void Pick(string title) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(items.First(i => i.TitleFormatted == title)));

        class MenuItem : IMenuItem
        {
            public MenuItem(string title) { TitleFormatted = title; }
            public string TitleFormatted { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public IMenuItem Item { get; }
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }
        }
    }
}
