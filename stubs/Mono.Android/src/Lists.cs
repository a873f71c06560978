// Stand-in for Android (Mono.Android): expandable lists (ExpandableListView, BaseExpandableListAdapter)
// and long clicks on views, work posted to the main loop from a view.
//
// The list's children are the rows its adapter gives: each group's view, followed by its children's
// views while the group is expanded (a row's index among them is its flat list position). The user's
// tap on a row is PerformItemClick(view, position, id) (Android's AdapterView call), a long press on
// a row is PerformItemLongClick(view, position, id) (stand-in). Rows are built again when the
// adapter notifies a change and when a group is expanded or collapsed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    public partial class View
    {
        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>Calls the LongClick handlers; true when one handled it.</summary>
        public bool PerformLongClick()
        {
            var h = LongClick;
            if (h == null) return false;
            var e = new LongClickEventArgs(true);
            h(this, e);
            return e.Handled;
        }

        /// <summary>Runs the action on the host's main loop (Host.RunPending); the delay is not waited for.</summary>
        public void PostOnAnimationDelayed(Java.Lang.IRunnable action, long delayMillis)
        {
            Android.App.Host.Post(action.Run);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }
    }
}

namespace Android.Widget
{
    public enum PackedPositionType { Group = 0, Child = 1, Null = 2 }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;

        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void NotifyDataSetChanged() { var h = Changed; if (h != null) h(); }

        /// <summary>
        /// Invalidation rebuilds the rows exactly as a change does, whereas Android reports it to
        /// observers through a separate invalidated callback.
        /// </summary>
        public void NotifyDataSetInvalidated() { var h = Changed; if (h != null) h(); }
    }

    public partial class AdapterView
    {
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, ViewGroup parent, View view, int position, long id)
            {
                Handled = handled; Parent = parent; View = view; Position = position; Id = id;
            }

            public bool Handled { get; set; }
            public ViewGroup Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }
    }

    public class ExpandableListView : ViewGroup
    {
        IExpandableListAdapter adapter;
        readonly HashSet<int> expanded = new HashSet<int>();
        // Flat position -> packed (group, child) of the rows shown.
        readonly List<long> rows = new List<long>();

        public ExpandableListView(Context context) : base(context) { }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public event EventHandler<GroupClickEventArgs> GroupClick;
        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<AdapterView.ItemLongClickEventArgs> ItemLongClick;

        public IExpandableListAdapter ExpandableListAdapter { get { return adapter; } }

        /// <summary>The flat position SetSelectionFromTop scrolled to the top, at Y offset SelectionTop.</summary>
        public int FirstVisiblePosition { get; private set; }
        public int SelectionTop { get; private set; }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            var old = this.adapter as BaseExpandableListAdapter;
            if (old != null) old.Changed -= Refresh;
            this.adapter = adapter;
            expanded.Clear();
            var b = adapter as BaseExpandableListAdapter;
            if (b != null) b.Changed += Refresh;
            Refresh();
        }

        public bool ExpandGroup(int groupPos)
        {
            bool added = expanded.Add(groupPos);
            Refresh();
            return added;
        }

        public bool CollapseGroup(int groupPos)
        {
            bool removed = expanded.Remove(groupPos);
            Refresh();
            return removed;
        }

        public bool IsGroupExpanded(int groupPosition) { return expanded.Contains(groupPosition); }

        /// <summary>
        /// Only records the two values and no row moves, unlike Android, where the list scrolls so
        /// the row at this flat position sits y pixels below the top and FirstVisiblePosition then
        /// follows the actual scroll.
        /// </summary>
        public void SetSelectionFromTop(int position, int y)
        {
            FirstVisiblePosition = position;
            SelectionTop = y;
        }

        public long GetExpandableListPosition(int flatListPosition)
        {
            return flatListPosition >= 0 && flatListPosition < rows.Count ? rows[flatListPosition] : PackedPositionValueNull;
        }

        public const long PackedPositionValueNull = 0x00000000FFFFFFFFL;

        public static long GetPackedPositionForGroup(int groupPosition) { return ((long)groupPosition & 0x7FFFFFFF) << 32; }

        public static long GetPackedPositionForChild(int groupPosition, int childPosition)
        {
            return unchecked((long)0x8000000000000000UL) | (((long)groupPosition & 0x7FFFFFFF) << 32) | ((long)childPosition & 0xFFFFFFFF);
        }

        public static PackedPositionType GetPackedPositionType(long packedPosition)
        {
            if (packedPosition == PackedPositionValueNull) return PackedPositionType.Null;
            return packedPosition < 0 ? PackedPositionType.Child : PackedPositionType.Group;
        }

        public static int GetPackedPositionGroup(long packedPosition)
        {
            return packedPosition == PackedPositionValueNull ? -1 : (int)((packedPosition & 0x7FFFFFFF00000000L) >> 32);
        }

        public static int GetPackedPositionChild(long packedPosition)
        {
            return packedPosition == PackedPositionValueNull || packedPosition >= 0 ? -1 : (int)(packedPosition & 0xFFFFFFFF);
        }

        /// <summary>The user taps a row: a group toggles unless GroupClick handled it; a child raises ChildClick.</summary>
        public bool PerformItemClick(View v, int position, long id)
        {
            long packed = GetExpandableListPosition(position);
            int group = GetPackedPositionGroup(packed);
            if (GetPackedPositionType(packed) == PackedPositionType.Child)
            {
                var h = ChildClick;
                if (h == null) return false;
                var e = new ChildClickEventArgs(true, this, v, group, GetPackedPositionChild(packed), id);
                h(this, e);
                return e.Handled;
            }
            var g = GroupClick;
            if (g != null)
            {
                var e = new GroupClickEventArgs(true, this, v, group, id);
                g(this, e);
                if (e.Handled) return true;
            }
            if (IsGroupExpanded(group)) CollapseGroup(group); else ExpandGroup(group);
            return true;
        }

        /// <summary>Stand-in: the user long-presses a row; true when an ItemLongClick handler handled it.</summary>
        public bool PerformItemLongClick(View v, int position, long id)
        {
            var h = ItemLongClick;
            if (h == null) return false;
            var e = new AdapterView.ItemLongClickEventArgs(true, this, v, position, id);
            h(this, e);
            return e.Handled;
        }

        void Refresh()
        {
            RemoveAllViews();
            rows.Clear();
            if (adapter == null) return;
            int groups = adapter.GroupCount;
            expanded.RemoveWhere(g => g >= groups);
            for (int g = 0; g < groups; g++)
            {
                bool open = expanded.Contains(g);
                // Every row is built at once and convertView is always null, unlike Android, which
                // builds only the rows on screen and passes recycled rows back as convertView, so
                // an adapter's reuse branch is never reached here.
                AddRow(adapter.GetGroupView(g, open, null, this), GetPackedPositionForGroup(g));
                if (!open) continue;
                int n = adapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++)
                    AddRow(adapter.GetChildView(g, c, c == n - 1, null, this), GetPackedPositionForChild(g, c));
            }
        }

        void AddRow(View row, long packed)
        {
            var parent = row.Parent as ViewGroup;
            if (parent != null) parent.RemoveView(row);
            AddView(row);
            rows.Add(packed);
        }

        /// <summary>Rows follow one another downwards.</summary>
        internal override int ChildOrigin(View child, int offset, int cw, int ch, int w, int h, ref int x, ref int y)
        {
            y += offset;
            return y + ch;
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; private set; }
            public View ClickedView { get; private set; }
            public int GroupPosition { get; private set; }
            public long Id { get; private set; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }

            public bool Handled { get; set; }
            public ExpandableListView Parent { get; private set; }
            public View ClickedView { get; private set; }
            public int GroupPosition { get; private set; }
            public int ChildPosition { get; private set; }
            public long Id { get; private set; }
        }
    }
}
