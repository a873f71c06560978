// Stand-in for Android (Mono.Android): fragments (Android.App.Fragment, DialogFragment, Dialog,
// FragmentManager, FragmentTransaction), an activity's fragments, action bar with tabs and options menu.
//
// A committed transaction runs on the host's main loop (Host.RunPending), as on Android. Adding a
// fragment to a container (a view id of the activity) creates it (OnCreate, OnCreateView - its view
// goes into the container -, OnActivityCreated) and brings it to the activity's state (OnStart,
// OnResume); removing it takes it down (OnPause, OnStop, OnDestroyView - its view leaves the
// container -, OnDestroy). The activity's lifecycle moves its fragments along.
// DialogFragment.Show adds the fragment without a container: its view goes into its Dialog, which
// is shown at OnStart (Dialog.Shown records it); dismissing the dialog removes the fragment.
// Options menu: Activity.OptionsMenu is what the menu shows now, built by the activity's
// OnCreateOptionsMenu and those of its fragments with SetHasOptionsMenu(true);
// Activity.SelectMenuItem(id) picks an item as the user does (the activity first, then the fragments).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public partial class Activity
    {
        FragmentManager fragmentManager;
        ActionBar actionBar;
        MenuInflater menuInflater;
        Menu optionsMenu;

        int fragmentState;

        /// <summary>Made when first asked for, at the activity's state (fragments added later catch up).</summary>
        public FragmentManager FragmentManager
        {
            get
            {
                if (fragmentManager == null) { fragmentManager = new FragmentManager(this); fragmentManager.MoveAll(fragmentState); }
                return fragmentManager;
            }
        }
        public ActionBar ActionBar { get { return actionBar ?? (actionBar = new ActionBar(this)); } }
        public MenuInflater MenuInflater { get { return menuInflater ?? (menuInflater = new MenuInflater(this)); } }

        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }

        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        public void InvalidateOptionsMenu() { optionsMenu = null; }

        /// <summary>Stand-in: the options menu as it shows now (the activity's items, then its fragments').</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (optionsMenu == null)
                {
                    var menu = new Menu();
                    OnCreateOptionsMenu(menu);
                    foreach (var f in MenuFragments()) f.OnCreateOptionsMenu(menu, MenuInflater);
                    optionsMenu = menu;
                }
                return optionsMenu;
            }
        }

        /// <summary>Stand-in: the user picks a visible item of the options menu; true when someone handled it.</summary>
        public bool SelectMenuItem(int itemId)
        {
            var item = OptionsMenu.FindItem(itemId);
            if (item == null || !item.IsVisible) throw new InvalidOperationException("The options menu shows no item " + itemId);
            if (OnOptionsItemSelected(item)) return true;
            foreach (var f in MenuFragments())
                if (f.OnOptionsItemSelected(item)) return true;
            return false;
        }

        IEnumerable<Fragment> MenuFragments()
        {
            return fragmentManager == null ? Enumerable.Empty<Fragment>() : fragmentManager.Added.Where(f => f.HasOptionsMenu && f.State >= Fragment.Created).ToList();
        }

        /// <summary>Brings the fragments to the activity's new state (Fragment.Created ... Fragment.Resumed, 0 when destroyed).</summary>
        internal void MoveFragments(int state)
        {
            fragmentState = state;
            if (fragmentManager != null) fragmentManager.MoveAll(state);
        }
    }

    public partial class Fragment : Java.Lang.Object
    {
        internal const int Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;

        internal int State;
        internal int ContainerId;
        internal FragmentManager Manager;

        public Activity Activity { get; internal set; }
        public View View { get; private set; }
        public FragmentManager FragmentManager { get { return Manager; } }
        /// <summary>
        /// On Android a fragment that is not attached to an activity throws IllegalStateException
        /// here, while this stub fails with a NullReferenceException as long as Activity is null.
        /// </summary>
        public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }
        public string Tag { get; internal set; }
        public int Id { get { return ContainerId; } }
        public bool IsAdded { get { return Manager != null; } }
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        public bool HasOptionsMenu { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public void SetHasOptionsMenu(bool hasMenu)
        {
            HasOptionsMenu = hasMenu;
            if (Activity != null) Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// None of these lifecycle methods checks that an override calls the base method, while
        /// Android throws SuperNotCalledException when a fragment's lifecycle override does not
        /// call through to super.
        /// </summary>
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        internal virtual void CreateView()
        {
            ViewGroup container = null;
            if (ContainerId != 0)
            {
                container = Activity.FindViewById(ContainerId) as ViewGroup;
                if (container == null) throw new ArgumentException("No view found for id 0x" + ContainerId.ToString("x") + " for fragment " + GetType().Name);
            }
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null && container != null) container.AddView(View);
        }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            var parent = View == null ? null : View.Parent as ViewGroup;
            if (parent != null) parent.RemoveView(View);
            View = null;
        }

        /// <summary>Runs the lifecycle calls between the fragment's state and the target state.</summary>
        internal void MoveTo(int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case 0: OnCreate(null); break;
                    case Created: CreateView(); OnActivityCreated(null); break;
                    case ActivityCreated: OnStart(); break;
                    case Started: OnResume(); break;
                }
                State++;
            }
            while (State > target)
            {
                switch (State)
                {
                    case Resumed: OnPause(); break;
                    case Started: OnStop(); break;
                    case ActivityCreated: DestroyView(); break;
                    case Created: OnDestroy(); break;
                }
                State--;
            }
        }
    }

    public class DialogFragment : Fragment
    {
        public bool ShowsDialog { get; set; } = true;
        public Dialog Dialog { get; private set; }

        /// <summary>Adds the fragment without a container: its view is shown in its dialog.</summary>
        public void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            if (Dialog != null) Dialog.Dismiss(); else if (Manager != null) Manager.BeginTransaction().Remove(this).Commit();
        }

        internal override void CreateView()
        {
            if (ContainerId != 0) ShowsDialog = false;
            if (!ShowsDialog) { base.CreateView(); return; }
            Dialog = new Dialog(Activity);
            Dialog.DismissEvent += (s, e) => { if (Manager != null && State > 0) Manager.BeginTransaction().Remove(this).Commit(); };
            base.CreateView();
            if (View != null) Dialog.SetContentView(View);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null && ShowsDialog) Dialog.Show();
        }

        internal override void DestroyView()
        {
            var dialog = Dialog;
            base.DestroyView();
            if (dialog != null && dialog.IsShowing) { Dialog = null; dialog.Dismiss(); }
        }
    }

    /// <summary>A dialog window; those shown are recorded in Shown, newest last.</summary>
    public class Dialog : Java.Lang.Object
    {
        public static readonly List<Dialog> Shown = new List<Dialog>();

        readonly FrameLayout content;

        public Dialog(Context context)
        {
            Context = context;
            content = new FrameLayout(context);
        }

        public Context Context { get; private set; }
        public string Title { get; private set; }
        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public void SetTitle(string title) { Title = title; }

        public void SetContentView(View view)
        {
            content.RemoveAllViews();
            content.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View { return content.FindViewById<T>(id); }

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Shown.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            var h = DismissEvent;
            // The handlers run at once, inside Dismiss, while Android delivers a dialog's dismiss
            // listener through a message posted to the dialog's handler, so it runs later.
            if (h != null) h(this, EventArgs.Empty);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();
        int state;

        internal FragmentManager(Activity activity) { this.activity = activity; }

        internal IEnumerable<Fragment> Added { get { return added; } }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

        /// <summary>The fragment last added to the container with this view id.</summary>
        public Fragment FindFragmentById(int id) { return added.LastOrDefault(f => f.ContainerId == id); }

        public T FindFragmentById<T>(int id) where T : Fragment { return (T)FindFragmentById(id); }

        public Fragment FindFragmentByTag(string tag) { return added.LastOrDefault(f => f.Tag == tag); }

        public T FindFragmentByTag<T>(string tag) where T : Fragment { return (T)FindFragmentByTag(tag); }

        internal void Add(Fragment fragment, int containerId, string tag)
        {
            if (added.Contains(fragment)) throw new InvalidOperationException("Fragment already added: " + fragment.GetType().Name);
            fragment.ContainerId = containerId;
            fragment.Tag = tag;
            fragment.Manager = this;
            fragment.Activity = activity;
            added.Add(fragment);
            fragment.MoveTo(state);
            if (fragment.HasOptionsMenu) activity.InvalidateOptionsMenu();
        }

        internal void Remove(Fragment fragment)
        {
            if (!added.Remove(fragment)) return;
            fragment.MoveTo(0);
            fragment.Manager = null;
            if (fragment.HasOptionsMenu) activity.InvalidateOptionsMenu();
        }

        internal void Replace(int containerId, Fragment fragment, string tag)
        {
            foreach (var f in added.Where(x => x.ContainerId == containerId).ToList()) Remove(f);
            Add(fragment, containerId, tag);
        }

        internal void MoveAll(int newState)
        {
            state = newState;
            foreach (var f in added.ToList()) f.MoveTo(newState);
        }
    }

    /// <summary>Operations done in order when the committed transaction runs on the main loop.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> ops = new List<Action>();
        bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public bool IsEmpty { get { return ops.Count == 0; } }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Add(containerViewId, fragment, null); }

        public FragmentTransaction Add(Fragment fragment, string tag) { return Add(0, fragment, tag); }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            Check(fragment);
            ops.Add(() => manager.Add(fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Replace(containerViewId, fragment, null); }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            Check(fragment);
            ops.Add(() => manager.Replace(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Check(fragment);
            ops.Add(() => manager.Remove(fragment));
            return this;
        }

        public int Commit()
        {
            // No saved-state check is made here, while Android throws IllegalStateException for a
            // commit made after the activity's onSaveInstanceState.
            if (committed) throw new InvalidOperationException("commit already called");
            committed = true;
            var todo = ops.ToList();
            Host.Post(() => { foreach (var op in todo) op(); });
            // This stub always returns 0, while Android returns the back stack entry id, or a
            // negative number when the transaction was not added to the back stack.
            return 0;
        }

        static void Check(Fragment fragment)
        {
            if (fragment == null) throw new ArgumentNullException("fragment");
        }
    }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    /// <summary>The activity's action bar: tabs are selected by SelectTab (or Tab.Select) as the user taps them.</summary>
    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Tab> tabs = new List<Tab>();

        internal ActionBar(Activity activity) { this.activity = activity; }

        /// <summary>
        /// The mode is only stored: SelectTab raises the tab events in any mode, while Android
        /// calls the tab listeners only in tab navigation mode.
        /// </summary>
        public ActionBarNavigationMode NavigationMode { get; set; }
        public Tab SelectedTab { get; private set; }
        public int TabCount { get { return tabs.Count; } }
        public int SelectedNavigationIndex { get { return SelectedTab == null ? -1 : tabs.IndexOf(SelectedTab); } }

        public Tab GetTabAt(int index) { return tabs[index]; }

        public Tab NewTab() { return new Tab(this); }

        /// <summary>The first tab added is selected, as on Android.</summary>
        public void AddTab(Tab tab) { AddTab(tab, tabs.Count == 0); }

        public void AddTab(Tab tab, bool setSelected)
        {
            tabs.Add(tab);
            if (setSelected) SelectTab(tab);
        }

        public void RemoveAllTabs()
        {
            tabs.Clear();
            SelectedTab = null;
        }

        /// <summary>Calls the tab listeners with one transaction, committed afterwards unless empty.</summary>
        public void SelectTab(Tab tab)
        {
            var ft = activity.FragmentManager.BeginTransaction();
            if (SelectedTab == tab)
            {
                if (tab != null) tab.Raise(2, ft);
            }
            else
            {
                var old = SelectedTab;
                SelectedTab = tab;
                if (old != null) old.Raise(1, ft);
                if (tab != null) tab.Raise(0, ft);
            }
            if (!ft.IsEmpty) ft.Commit();
        }

        public class Tab : Java.Lang.Object
        {
            readonly ActionBar bar;

            internal Tab(ActionBar bar) { this.bar = bar; }

            public string Text { get; private set; }
            public int Icon { get; private set; }
            public int Position { get { return bar.tabs.IndexOf(this); } }

            public event EventHandler<TabEventArgs> TabSelected;
            public event EventHandler<TabEventArgs> TabUnselected;
            public event EventHandler<TabEventArgs> TabReselected;

            public Tab SetText(string text) { Text = text; return this; }

            public Tab SetIcon(int resId) { Icon = resId; return this; }

            public void Select() { bar.SelectTab(this); }

            /// <summary>0 selected, 1 unselected, 2 reselected.</summary>
            internal void Raise(int what, FragmentTransaction ft)
            {
                var handler = what == 0 ? TabSelected : what == 1 ? TabUnselected : TabReselected;
                if (handler != null) handler(this, new TabEventArgs(ft));
            }
        }

        public class TabEventArgs : EventArgs
        {
            public TabEventArgs(FragmentTransaction ft) { FragmentTransaction = ft; }

            public FragmentTransaction FragmentTransaction { get; private set; }
        }
    }
}
