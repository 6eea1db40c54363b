// Stand-in for the Android support libraries: AppCompat's activity, action bar and toolbar
// (Android.Support.V7), the drawer layout (Android.Support.V4.Widget) and the design library's
// navigation view (Android.Support.Design.Widget), whose menu and header come from the app's XML.
// Only what the app calls, plus PerformItemSelected a host uses to pick a drawer item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public AppCompatActivity() { }

        /// <summary>Non-null once SetSupportActionBar has been given a toolbar.</summary>
        public virtual ActionBar SupportActionBar { get; private set; }
        public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar(toolbar);
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) { Toolbar = toolbar; }

        public Android.Support.V7.Widget.Toolbar Toolbar { get; }
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public bool HomeButtonEnabled { get; private set; }
        public int HomeAsUpIndicator { get; private set; }

        public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public virtual void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
        public virtual void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public int NavigationIcon { get; private set; }
        public virtual void SetNavigationIcon(int resId) => NavigationIcon = resId;
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        public bool IsDrawerOpen { get; private set; }
        /// <summary>
        /// The gravity is ignored here: any call marks the drawer open, whereas Android's
        /// DrawerLayout opens only the drawer at that edge and throws when there is none.
        /// </summary>
        public virtual void OpenDrawer(int gravity) => IsDrawerOpen = true;
        public virtual void CloseDrawers() => IsDrawerOpen = false;
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>A drawer panel: the items of its app:menu and the views of its app:headerLayout.</summary>
    public class NavigationView : FrameLayout
    {
        readonly Menu menu = new Menu();
        readonly List<View> headers = new List<View>();

        public NavigationView(Context context) : base(context) { }

        public virtual IMenu Menu => menu;
        public int HeaderCount => headers.Count;
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public virtual View GetHeaderView(int index) => headers[index];

        public virtual void SetCheckedItem(int id)
        {
            foreach (var item in menu.Items) item.SetChecked(item.ItemId == id);
        }

        /// <summary>A tap on the item with this id; false when there is no such item.</summary>
        public bool PerformItemSelected(int id)
        {
            var item = menu.FindItem(id);
            if (item == null || !IsShown) return false;
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));
            return true;
        }

        internal void Load(LayoutInflater inflater, string menuRef, string headerRef)
        {
            if (headerRef != null)
            {
                var header = inflater.Build(Android.App.ResourceTable.Load("layout", headerRef.Substring(headerRef.IndexOf('/') + 1)));
                headers.Add(header);
                AddView(header);
            }
            if (menuRef == null) return;
            var xml = Android.App.ResourceTable.Load("menu", menuRef.Substring(menuRef.IndexOf('/') + 1));
            // Descendants takes every item element, so items inside a submenu land in the same
            // flat list as the item holding that submenu, whereas Android's menu keeps them under
            // that item's submenu.
            foreach (var e in xml.Descendants().Where(d => d.Name.LocalName == "item"))
            {
                var item = new MenuItem(Android.App.ResourceTable.IdFor((string)e.Attribute(LayoutInflater.AndroidNs + "id")),
                    Android.App.ResourceTable.Unescape((string)e.Attribute(LayoutInflater.AndroidNs + "title") ?? ""));
                item.SetChecked((string)e.Attribute(LayoutInflater.AndroidNs + "checked") == "true");
                menu.Items.Add(item);
            }
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}
