// Stand-in for the Android platform's widgets (Android.Widget), text plumbing (Android.Text,
// Android.Telephony's phone-number formatter) and Android.Webkit's WebView. Plain objects with the
// state the app reads and writes; lists build their rows from the adapter. Only what the app calls,
// plus Type/PerformItemClick a host uses to act like a finger.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        string text = "";
        IInputFilter[] filters = new IInputFilter[0];
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        bool watching;

        public TextView(Context context) : base(context) { }

        /// <summary>Setting it applies the filters, then raises TextChanged and the text watchers.</summary>
        public virtual string Text { get => text; set => SetText(value); }
        public virtual string Hint { get; set; }
        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;
        public virtual GravityFlags Gravity { get; set; }
        /// <summary>Nothing is laid out on the stand-in, so there are no lines yet.</summary>
        public virtual int LineCount => 0;
        public Color? TextColor { get; private set; }
        public Typeface Typeface { get; private set; }
        public bool TextIsSelectable { get; private set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetText(string value)
        {
            value ??= "";
            // Only length filters take effect here, and any other IInputFilter is ignored; Android
            // runs every filter.
            foreach (var f in filters.OfType<InputFilterLengthFilter>())
                if (value.Length > f.Max) value = value.Substring(0, f.Max);
            var before = text;
            text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, before.Length, value.Length));
            // Watchers do not run again for text set from inside a watcher; Android calls
            // AfterTextChanged again for such nested changes.
            if (watching) return;
            watching = true;
            try { foreach (var w in watchers.ToList()) w.AfterTextChanged(this); }
            finally { watching = false; }
        }

        public virtual void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        /// <summary>
        /// A null array gives no filters; Android throws IllegalArgumentException.
        /// </summary>
        public virtual void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];
        public virtual void SetRawInputType(InputTypes type) => InputType = type;
        public virtual void SetTextColor(Color color) => TextColor = color;
        public virtual void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;
        /// <summary>
        /// The style argument is dropped and only the typeface is kept; Android applies the style
        /// to the typeface.
        /// </summary>
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public int SelectionStart { get; private set; }
        /// <summary>
        /// Any index is stored, even one past the end of the text; Android throws
        /// IndexOutOfBoundsException for that.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = index;

        /// <summary>What a person typing does: focus the field, clear it, then enter the text a character at a time. False when disabled or not shown.</summary>
        public bool Type(string value)
        {
            if (!Enabled || !IsShown) return false;
            RequestFocus();
            if (Text.Length > 0) Text = "";
            foreach (var c in value ?? "") Text += c;
            SetSelection(Text.Length);
            return true;
        }
    }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public int ImageResource { get; private set; }
        public virtual void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        /// <summary>
        /// Defaults to vertical; Android's LinearLayout defaults to horizontal.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public GravityFlags Gravity { get; private set; }
        public virtual void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        protected bool RaiseItemClick(View row, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, row, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView { protected AbsListView(Context context) : base(context) { } }

    /// <summary>Shows one row per adapter item (its children), rebuilt when the adapter is set or changes.</summary>
    public class ListView : AbsListView
    {
        IListAdapter adapter;

        public ListView(Context context) : base(context) { }

        public virtual IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= Refresh;
                adapter = value;
                if (adapter is BaseAdapter now) now.Changed += Refresh;
                Refresh();
            }
        }
        public virtual Drawable Divider { get; set; }
        public virtual int DividerHeight { get; set; }

        internal virtual void Refresh()
        {
            RemoveAllViews();
            if (adapter == null) return;
            // Builds a view for every item at once and never passes a convertView to reuse;
            // Android creates only the rows on screen and passes recycled views back as
            // convertView.
            for (int i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }

        /// <summary>A tap on row N: the row's own click handler, else the list's item click, else the row's first clickable view.</summary>
        public virtual bool PerformItemClick(int position)
        {
            var row = GetChildAt(position);
            if (row == null || !Enabled || !IsShown) return false;
            if (row.HasClickHandlers) return row.PerformClick();
            if (RaiseItemClick(row, position, adapter?.GetItemId(position) ?? position)) return true;
            var target = AndroidRuntime.Descendants(row).FirstOrDefault(v => v.HasClickHandlers && v.IsShown);
            return target != null && target.PerformClick();
        }
    }

    /// <summary>Group rows, each followed by its child rows while expanded; tapping a group row toggles it.</summary>
    public class ExpandableListView : ListView
    {
        IExpandableListAdapter expandable;
        readonly HashSet<int> expanded = new HashSet<int>();
        readonly List<(int group, int child)> rows = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context) { }

        public virtual void SetAdapter(IExpandableListAdapter adapter) { expandable = adapter; expanded.Clear(); Refresh(); }
        public bool IsGroupExpanded(int group) => expanded.Contains(group);

        internal override void Refresh()
        {
            if (expandable == null) { base.Refresh(); return; }
            RemoveAllViews();
            rows.Clear();
            for (int g = 0; g < expandable.GroupCount; g++)
            {
                bool open = expanded.Contains(g);
                rows.Add((g, -1));
                AddView(expandable.GetGroupView(g, open, null, this));
                if (!open) continue;
                int n = expandable.GetChildrenCount(g);
                for (int c = 0; c < n; c++) { rows.Add((g, c)); AddView(expandable.GetChildView(g, c, c == n - 1, null, this)); }
            }
        }

        public override bool PerformItemClick(int position)
        {
            if (expandable == null) return base.PerformItemClick(position);
            if (position < 0 || position >= rows.Count || !Enabled || !IsShown) return false;
            var (group, child) = rows[position];
            if (child >= 0) return expandable.IsChildSelectable(group, child) && RaiseItemClick(GetChildAt(position), position, expandable.GetChildId(group, child));
            if (!expanded.Remove(group)) expanded.Add(group);
            Refresh();
            return true;
        }
    }

    public interface IListAdapter : IJavaObject
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public virtual int ViewTypeCount => 1;
        public abstract long GetItemId(int position);
        public virtual int GetItemViewType(int position) => 0;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        public abstract T this[int position] { get; }
    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetChildId(int groupPosition, int childPosition);
        int GetChildrenCount(int groupPosition);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        Java.Lang.Object GetGroup(int groupPosition);
        long GetGroupId(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        protected BaseExpandableListAdapter() { }
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }

    /// <summary>Show records the text in AndroidRuntime.Toasts (and prints it).</summary>
    public class Toast : Java.Lang.Object
    {
        public string Text { get; private set; }
        public ToastLength Duration { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Duration = duration };
        public virtual void Show() => AndroidRuntime.ShowToast(Text);
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, TextVariationPassword = 128 }

    public interface IInputFilter : IJavaObject { }

    /// <summary>Cuts any text put into the view to Max characters.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
    }

    /// <summary>Runs after each change of a TextView's text, and may change it again.</summary>
    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(Android.Widget.TextView view);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Telephony
{
    /// <summary>Formats a complete ten-digit US number as "(713) 555-0100"; other text is left as typed.</summary>
    public class PhoneNumberFormattingTextWatcher : Java.Lang.Object, ITextWatcher
    {
        public PhoneNumberFormattingTextWatcher(string countryCode) { CountryCode = countryCode; }
        public string CountryCode { get; }

        public void AfterTextChanged(Android.Widget.TextView view)
        {
            var digits = new string(view.Text.Where(char.IsDigit).ToArray());
            if (digits.Length != 10 || view.Text.Any(c => !char.IsDigit(c) && "()- ".IndexOf(c) < 0)) return;
            var formatted = $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
            if (formatted != view.Text) view.Text = formatted;
        }
    }
}

namespace Android.Webkit
{
    /// <summary>Shows no page; remembers the last URL loaded.</summary>
    public class WebView : View
    {
        public WebView(Context context) : base(context) { }
        public virtual WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public WebViewClient Client { get; private set; }
        public virtual void LoadUrl(string url) => Url = url;
        public virtual void SetWebViewClient(WebViewClient client) => Client = client;
    }

    public class WebSettings : Java.Lang.Object
    {
        public virtual bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object { }
}
