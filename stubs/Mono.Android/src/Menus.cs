// Stand-in for Android (Mono.Android): menus (IMenu, IMenuItem) and MenuInflater, which reads the
// app's menu files (Resources.Directory/menu/NAME.xml: <item android:id="@+id/x" android:title=".."
// android:visible=".."/>, also inside <group>), ids mapped by name through the app's designer.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        bool IsVisible { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, Order = order, Title = title };
            int at = items.FindLastIndex(i => i.Order <= order) + 1;
            items.Insert(at, item);
            return item;
        }

        public IMenuItem FindItem(int id) { return items.FirstOrDefault(i => i.ItemId == id); }

        public int Size() { return items.Count; }

        public IMenuItem GetItem(int index) { return items[index]; }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public int Order { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;

        public IMenuItem SetTitle(string title) { Title = title; return this; }

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }

        public override string ToString() { return Title; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = XDocument.Load(context.Resources.FindFile(menuRes));
            // Descendants also reaches the items of nested submenus and adds them flat to this
            // menu, where Android builds submenus.
            foreach (var e in doc.Root.Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var id = (string)e.Attribute(XName.Get("id", AndroidNs));
                int itemId = id == null ? 0 : context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);
                // Titles stay as written and group ids are 0, whereas Android resolves string
                // references and uses an enclosing group's id.
                var item = menu.Add(0, itemId, menu.Size(), (string)e.Attribute(XName.Get("title", AndroidNs)));
                if ((string)e.Attribute(XName.Get("visible", AndroidNs)) == "false") item.SetVisible(false);
            }
        }
    }
}
