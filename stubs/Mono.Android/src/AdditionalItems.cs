// Stand-in for Android (Mono.Android): list adapters (IListAdapter, BaseAdapter) and GridView,
// which shows one cell per adapter item in one column, as ListView does.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() { var h = Changed; if (h != null) h(); }
    }

    /// <summary>Cells in one column, as ListView shows its rows.</summary>
    public class GridView : ListView
    {
        public GridView(Context context) : base(context) { }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public GridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}

namespace Android.Net
{
    /// <summary>A file's address (file://...).</summary>
    public partial class Uri : Java.Lang.Object
    {
        Uri(string path) { Path = path; }

        public string Path { get; private set; }

        public static Uri FromFile(Java.IO.File file) { return new Uri(file.AbsolutePath); }

        public override string ToString() { return "file://" + Path; }
    }
}
