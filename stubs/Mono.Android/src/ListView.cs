// Stand-in for Android (Mono.Android): ListView, which shows one row per adapter item (built by the
// adapter's GetView) one below the other, builds them anew when the adapter reports a change, and
// reports a tap on a row through ItemClick (PerformItemClick, Android's AdapterView call).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ListView : ViewGroup
    {
        IListAdapter adapter;

        public ListView(Context context) : base(context) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public IListAdapter Adapter
        {
            get { return adapter; }
            set
            {
                var old = adapter as BaseAdapter;
                if (old != null) old.Changed -= Refresh;
                adapter = value;
                var b = value as BaseAdapter;
                if (b != null) b.Changed += Refresh;
                Refresh();
            }
        }

        void Refresh()
        {
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++)
                AddView(adapter.GetView(i, null, this));
        }

        /// <summary>The user taps the row; true when a handler got it.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            var h = ItemClick;
            if (h == null) return false;
            h(this, new AdapterView.ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>Rows follow one another downwards.</summary>
        internal override int ChildOrigin(View child, int offset, int cw, int ch, int w, int h, ref int x, ref int y)
        {
            y += offset;
            return y + ch;
        }
    }
}
