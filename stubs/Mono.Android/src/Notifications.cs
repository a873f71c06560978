// Stand-in for Android (Mono.Android): notifications (Notification, Notification.Builder,
// NotificationManager from GetSystemService("notification")). What is posted is recorded in
// NotificationManager.Posted, newest last; a notification posted under an id that is showing
// replaces it there.
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public int SmallIcon { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }

            public Notification Build() { return notification; }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>The notifications showing, by id, in the order they were posted.</summary>
        public static readonly List<KeyValuePair<int, Notification>> Posted = new List<KeyValuePair<int, Notification>>();

        public void Notify(int id, Notification notification)
        {
            lock (Posted)
            {
                Posted.RemoveAll(p => p.Key == id);
                Posted.Add(new KeyValuePair<int, Notification>(id, notification));
            }
        }
    }
}
