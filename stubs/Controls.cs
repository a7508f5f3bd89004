// Stand-ins for two Android libraries: Refractored.Controls.CircleImageView (a round ImageView) and
// the launcher badge (XamarinShortcutBadger), whose count the phone stand-in keeps.
using Android.Content;
using Android.Widget;

namespace Refractored.Controls
{
    public class CircleImageView : ImageView
    {
        public CircleImageView(Context context) : base(context) { }
    }
}

namespace XamarinShortcutBadger
{
    public static class ShortcutBadger
    {
        public static bool ApplyCount(Context context, int badgeCount)
        {
            Android.Phone.Badge = badgeCount;
            Android.Phone.Say("badge " + badgeCount);
            return true;
        }
    }
}
