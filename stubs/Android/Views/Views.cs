// Stand-in for the Android platform's Android.Views (View, ViewGroup, LayoutInflater, menus,
// Window) and Android.Views.InputMethods. Views are plain objects holding the state the app reads
// and writes; the inflater builds them from the app's layout XML. Only what the app calls, plus
// the PerformClick/RequestFocus a host uses to act like a finger.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Top = 48, Bottom = 80, Center = 17, Start = 8388611 }

    public enum WindowFeatures { NoTitle = 1 }

    public class View : Java.Lang.Object
    {
        /// <summary>
        /// Every view shares this one token, whether or not it is attached; Android gives a view
        /// that is not attached to a window a null token.
        /// </summary>
        static readonly IBinder windowToken = new Binder();
        IOnClickListener clickListener;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public virtual int Id { get; set; } = -1;
        public ViewGroup Parent { get; internal set; }
        public virtual float Alpha { get; set; } = 1f;
        public Drawable Background { get; set; }
        public int BackgroundResource { get; private set; }
        public Color? BackgroundColor { get; private set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Focusable { get; set; } = true;
        public bool IsFocused => AndroidRuntime.FocusedView == this;
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual IBinder WindowToken => windowToken;
        /// <summary>Visible, and so is every parent.</summary>
        public bool IsShown
        {
            get { for (var v = this; v != null; v = v.Parent) if (v.Visibility != ViewStates.Visible) return false; return true; }
        }
        public bool HasClickHandlers => Click != null || clickListener != null;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public virtual void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public virtual void SetBackgroundColor(Color color) => BackgroundColor = color;
        public virtual void SetBackgroundResource(int resid) => BackgroundResource = resid;

        /// <summary>
        /// The default Id of -1 can match here, so FindViewById(-1) may return a view; Android
        /// returns null for that id.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>A tap: runs the click listener and Click handlers; false when disabled, not shown or nothing listens.</summary>
        public virtual bool PerformClick()
        {
            // Refuses when disabled or not shown; Android's PerformClick runs the listener
            // regardless of those states.
            if (!Enabled || !IsShown || !HasClickHandlers) return false;
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Moves focus here; the view losing it and this one get FocusChange.</summary>
        public bool RequestFocus()
        {
            var old = AndroidRuntime.FocusedView;
            // Checks only Focusable; Android also refuses focus to a view that is not visible.
            if (old == this || !Focusable) return old == this;
            AndroidRuntime.FocusedView = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            // A child that already has a parent is moved here; Android throws
            // IllegalStateException instead.
            child.Parent?.RemoveView(child);
            children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveView(View child)
        {
            if (children.Remove(child)) child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in children) c.Parent = null;
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in children)
                if (c.FindViewTraversal(id) is View v) return v;
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public virtual int Width { get; set; }
            public virtual int Height { get; set; }
        }
    }

    /// <summary>Builds views from Resources/layout/NAME.axml (the layout's name comes from the Resource class).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        static readonly Dictionary<string, Func<Context, View>> kinds = new Dictionary<string, Func<Context, View>>
        {
            ["View"] = c => new View(c),
            ["LinearLayout"] = c => new LinearLayout(c),
            ["FrameLayout"] = c => new FrameLayout(c),
            ["TextView"] = c => new TextView(c),
            ["EditText"] = c => new EditText(c),
            ["Button"] = c => new Button(c),
            ["ImageView"] = c => new ImageView(c),
            ["ImageButton"] = c => new ImageButton(c),
            ["ListView"] = c => new ListView(c),
            ["ExpandableListView"] = c => new ExpandableListView(c),
            ["WebView"] = c => new Android.Webkit.WebView(c),
            ["android.support.v4.widget.DrawerLayout"] = c => new DrawerLayout(c),
            ["android.support.design.widget.NavigationView"] = c => new NavigationView(c),
            ["android.support.v7.widget.Toolbar"] = c => new Android.Support.V7.Widget.Toolbar(c),
            ["com.facebook.login.widget.LoginButton"] = c => new Xamarin.Facebook.Login.Widget.LoginButton(c),
        };

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(ResourceTable.Layout(resource));
            if (!attachToRoot || root == null) return view;
            root.AddView(view);
            return root;
        }

        internal View Build(XElement e)
        {
            // The error is an InvalidOperationException whose message carries the InflateException
            // name, not Android's InflateException type.
            if (!kinds.TryGetValue(e.Name.LocalName, out var make))
                throw new InvalidOperationException("InflateException: Error inflating class " + e.Name.LocalName);
            var view = make(Context);
            string Attr(XNamespace ns, string name) => (string)e.Attribute(ns + name);
            if (Attr(AndroidNs, "id") is string id) view.Id = ResourceTable.IdFor(id);
            if (view is TextView tv)
            {
                if (Attr(AndroidNs, "text") is string text) tv.Text = ResourceTable.Unescape(text);
                tv.Hint = Attr(AndroidNs, "hint");
            }
            // A LinearLayout without an orientation attribute becomes vertical here; Android's
            // default is horizontal.
            if (view is LinearLayout ll) ll.Orientation = Attr(AndroidNs, "orientation") == "horizontal" ? Orientation.Horizontal : Orientation.Vertical;
            switch (Attr(AndroidNs, "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            if (Attr(AndroidNs, "enabled") == "false") view.Enabled = false;
            if (view is NavigationView nav) nav.Load(this, Attr(AppNs, "menu"), Attr(AppNs, "headerLayout"));
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child));
            return view;
        }
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        bool IsChecked { get; }
        string Title { get; }
        IMenuItem SetChecked(bool @checked);
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public string Title { get; }
        public bool IsChecked { get; private set; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public override string ToString() => Title;
    }

    public class Window : Java.Lang.Object
    {
        public Drawable BackgroundDrawable { get; private set; }
        public GravityFlags Gravity { get; private set; } = GravityFlags.Center;
        public WindowFeatures Features { get; private set; }

        public virtual bool RequestFeature(WindowFeatures featureId) { Features |= featureId; return true; }
        public virtual void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
        public virtual void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0 }

    /// <summary>The stand-in phone has no on-screen keyboard to hide.</summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
