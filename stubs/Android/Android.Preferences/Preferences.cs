// Stands in for Android.Preferences: preference hierarchies read from the app's preference XML
// (Resources/xml/<name>.xml), values kept in the stand-in's shared preferences, and a PreferenceFragment
// that shows one row per preference (title, summary, a switch for two-state ones; each row tagged with
// its key) and handles taps as Android does: the click listener, else a toggle through the change
// listener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
	public class PreferenceManager : Java.Lang.Object
	{
		const string HasSetDefaultValues = "_has_set_default_values";

		readonly Context _context;
		string _name;

		internal PreferenceManager(Context context)
		{
			_context = context;
			_name = DefaultName(context);
		}

		static string DefaultName(Context context) { return context.PackageName + "_preferences"; }

		public string SharedPreferencesName
		{
			get { return _name; }
			set { _name = value; }
		}

		public ISharedPreferences SharedPreferences { get { return _context.GetSharedPreferences(_name, FileCreationMode.Private); } }
		internal Context Context { get { return _context; } }

		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return context.GetSharedPreferences(DefaultName(context), FileCreationMode.Private);
		}

		/// <summary>Writes the android:defaultValue of each keyed preference in the XML that the file does not
		/// hold yet; only once unless readAgain.</summary>
		public static void SetDefaultValues(Context context, string sharedPreferencesName, FileCreationMode sharedPreferencesMode, int resId, bool readAgain)
		{
			// The sharedPreferencesMode argument is ignored and values go to a private file,
			// whereas Android opens the file with the given mode.
			var flags = context.GetSharedPreferences(HasSetDefaultValues, FileCreationMode.Private);
			if (!readAgain && flags.GetBoolean(HasSetDefaultValues, false))
				return;
			var manager = new PreferenceManager(context) { SharedPreferencesName = sharedPreferencesName };
			var root = manager.Inflate(resId);
			var prefs = manager.SharedPreferences;
			var editor = prefs.Edit();
			foreach (var p in root.AllPreferences())
			{
				if (p.Key == null || p.DefaultValue == null || prefs.Contains(p.Key))
					continue;
				p.WriteDefault(editor);
			}
			editor.Commit();
			flags.Edit().PutBoolean(HasSetDefaultValues, true).Commit();
		}

		/// <summary>Builds a preference hierarchy from a preference XML resource.</summary>
		internal PreferenceGroup Inflate(int resId)
		{
			var element = ResourceTable.LoadXml(resId).Root;
			var root = Create(element) as PreferenceGroup;
			if (root == null)
				throw new InflateException("Preference XML root must be a preference group: " + element.Name.LocalName);
			root.AttachManager(this);
			AddChildren(element, root);
			return root;
		}

		void AddChildren(XElement parent, PreferenceGroup group)
		{
			foreach (var e in parent.Elements())
			{
				var p = Create(e);
				group.AddPreference(p);
				if (p is PreferenceGroup g)
					AddChildren(e, g);
			}
		}

		Preference Create(XElement e)
		{
			var name = e.Name.LocalName;
			var type = name.Contains(".")
				? ActivityThread.Types.FirstOrDefault(t => typeof(Preference).IsAssignableFrom(t) && (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) || t.Name == name.Substring(name.LastIndexOf('.') + 1)))
				: typeof(Preference).Assembly.GetType("Android.Preferences." + name);
			if (type == null || !typeof(Preference).IsAssignableFrom(type))
				throw new InflateException("Error inflating preference class " + name);
			var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			if (ctor == null)
				throw new InflateException("Preference class " + name + " has no (Context, IAttributeSet) constructor");
			try
			{
				return (Preference)ctor.Invoke(new object[] { _context, new XmlAttributeSet(e) });
			}
			catch (TargetInvocationException ex)
			{
				throw new InflateException("Error inflating preference class " + name, ex.InnerException);
			}
		}
	}

	public class Preference : Java.Lang.Object
	{
		public interface IOnPreferenceChangeListener : IJavaObject { bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue); }
		public interface IOnPreferenceClickListener : IJavaObject { bool OnPreferenceClick(Preference preference); }

		public class PreferenceChangeEventArgs : EventArgs
		{
			public PreferenceChangeEventArgs(bool handled, Preference preference, Java.Lang.Object newValue) { Handled = handled; Preference = preference; NewValue = newValue; }
			public bool Handled { get; set; }
			public Preference Preference { get; }
			public Java.Lang.Object NewValue { get; }
		}

		public class PreferenceClickEventArgs : EventArgs
		{
			public PreferenceClickEventArgs(bool handled, Preference preference) { Handled = handled; Preference = preference; }
			public bool Handled { get; set; }
			public Preference Preference { get; }
		}

		string _title, _summary;
		bool _enabled = true;
		View _row;

		public Preference(Context context) { Context = context; }
		public Preference(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public Preference(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
		{
			var set = attrs as XmlAttributeSet;
			if (set == null)
				return;
			// Only these android attributes are read; others such as dependency, icon, layout or
			// widgetLayout are ignored, unlike Android.
			Key = set.AndroidValue("key") is string k ? Resources.Resolve(k) : null;
			_title = set.AndroidValue("title") is string t ? Resources.Resolve(t) : null;
			_summary = set.AndroidValue("summary") is string s ? Resources.Resolve(s) : null;
			DefaultValue = set.AndroidValue("defaultValue") is string d ? Resources.Resolve(d) : null;
			_enabled = set.AndroidValue("enabled") != "false";
			Selectable = set.AndroidValue("selectable") != "false";
			Persistent = set.AndroidValue("persistent") != "false";
		}
		public Preference(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected Preference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = ActivityThread.AppContext; }

		public Context Context { get; private set; }
		public string Key { get; set; }
		public bool Persistent { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public IOnPreferenceChangeListener OnPreferenceChangeListener { get; set; }
		public IOnPreferenceClickListener OnPreferenceClickListener { get; set; }
		public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;
		public event EventHandler<PreferenceClickEventArgs> PreferenceClick;
		public PreferenceManager PreferenceManager { get; private set; }
		public ISharedPreferences SharedPreferences { get { return PreferenceManager?.SharedPreferences; } }
		internal string DefaultValue { get; private set; }
		internal PreferenceGroup Parent { get; set; }

		public string Title { get { return _title; } set { _title = value; NotifyChanged(); } }
		public Java.Lang.ICharSequence TitleFormatted { get { return _title == null ? null : new Java.Lang.String(_title); } set { Title = value?.ToString(); } }
		public void SetTitle(int titleResId) { Title = Context.GetString(titleResId); }
		public string Summary { get { return _summary; } set { _summary = value; NotifyChanged(); } }
		public Java.Lang.ICharSequence SummaryFormatted { get { return _summary == null ? null : new Java.Lang.String(_summary); } set { Summary = value?.ToString(); } }
		public void SetSummary(int summaryResId) { Summary = Context.GetString(summaryResId); }
		public bool Enabled { get { return _enabled; } set { _enabled = value; NotifyChanged(); } }

		internal virtual void AttachManager(PreferenceManager manager)
		{
			PreferenceManager = manager;
			OnAttachedToHierarchy(manager);
		}

		protected virtual void OnAttachedToHierarchy(PreferenceManager preferenceManager) { }

		internal virtual IEnumerable<Preference> AllPreferences() { yield return this; }

		/// <summary>
		/// A plain Preference writes its default as a string here. On Android the base Preference
		/// persists no default; only subclasses such as EditTextPreference do.
		/// </summary>
		internal virtual void WriteDefault(ISharedPreferencesEditor editor) { editor.PutString(Key, DefaultValue); }

		/// <summary>Asks the change listener and handlers; the new value is kept only when they agree.</summary>
		protected bool CallChangeListener(Java.Lang.Object newValue)
		{
			if (OnPreferenceChangeListener != null && !OnPreferenceChangeListener.OnPreferenceChange(this, newValue))
				return false;
			var h = PreferenceChange;
			if (h != null)
			{
				var args = new PreferenceChangeEventArgs(true, this, newValue);
				h(this, args);
				return args.Handled;
			}
			return true;
		}

		protected bool PersistBoolean(bool value)
		{
			if (!Persistent || Key == null || PreferenceManager == null)
				return false;
			SharedPreferences.Edit().PutBoolean(Key, value).Commit();
			return true;
		}

		protected bool GetPersistedBoolean(bool defaultReturnValue)
		{
			if (!Persistent || Key == null || PreferenceManager == null)
				return defaultReturnValue;
			return SharedPreferences.GetBoolean(Key, defaultReturnValue);
		}

		/// <summary>A tap on the preference's row.</summary>
		internal void PerformClick()
		{
			if (!Enabled || !Selectable)
				return;
			OnClick();
			if (OnPreferenceClickListener != null && OnPreferenceClickListener.OnPreferenceClick(this))
				return;
			PreferenceClick?.Invoke(this, new PreferenceClickEventArgs(true, this));
		}

		protected virtual void OnClick() { }

		/// <summary>The row: the platform ids title and summary; the row's tag is the key.</summary>
		protected virtual View OnCreateView(ViewGroup parent)
		{
			var row = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
			row.AddView(new TextView(Context) { Id = Android.Resource.Id.Title });
			row.AddView(new TextView(Context) { Id = Android.Resource.Id.Summary });
			return row;
		}

		protected virtual void OnBindView(View view)
		{
			if (view.FindViewById(Android.Resource.Id.Title) is TextView title)
				title.Text = _title ?? "";
			if (view.FindViewById(Android.Resource.Id.Summary) is TextView summary)
			{
				summary.Text = _summary ?? "";
				summary.Visibility = string.IsNullOrEmpty(_summary) ? ViewStates.Gone : ViewStates.Visible;
			}
			view.Enabled = _enabled;
		}

		internal View GetView(ViewGroup parent)
		{
			_row = OnCreateView(parent);
			if (Key != null)
				_row.Tag = new Java.Lang.String(Key);
			_row.Click += (s, e) => PerformClick();
			OnBindView(_row);
			return _row;
		}

		protected void NotifyChanged()
		{
			if (_row != null)
				OnBindView(_row);
		}
	}

	public abstract class TwoStatePreference : Preference
	{
		bool _checked;

		protected TwoStatePreference(Context context) : base(context) { }
		protected TwoStatePreference(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected TwoStatePreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected TwoStatePreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>Setting it persists the value.</summary>
		public bool Checked
		{
			get { return _checked; }
			set
			{
				bool changed = _checked != value;
				_checked = value;
				PersistBoolean(value);
				if (changed)
					NotifyChanged();
			}
		}

		protected override void OnAttachedToHierarchy(PreferenceManager preferenceManager)
		{
			_checked = GetPersistedBoolean(DefaultValue == "true");
		}

		internal override void WriteDefault(ISharedPreferencesEditor editor) { editor.PutBoolean(Key, DefaultValue == "true"); }

		protected override void OnClick()
		{
			var newValue = !Checked;
			if (CallChangeListener(newValue))
				Checked = newValue;
		}

		protected override View OnCreateView(ViewGroup parent)
		{
			var row = (ViewGroup)base.OnCreateView(parent);
			// SwitchPreference and CheckBoxPreference both get a switch here, while Android's
			// CheckBoxPreference shows a check box.
			row.AddView(new Switch(Context) { Id = Android.Resource.Id.Checkbox, Clickable = false });
			return row;
		}

		protected override void OnBindView(View view)
		{
			base.OnBindView(view);
			if (view.FindViewById(Android.Resource.Id.Checkbox) is CompoundButton box && box.Checked != _checked)
				box.Checked = _checked;
		}
	}

	public class SwitchPreference : TwoStatePreference
	{
		public SwitchPreference(Context context) : base(context) { }
		public SwitchPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public SwitchPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected SwitchPreference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class CheckBoxPreference : TwoStatePreference
	{
		public CheckBoxPreference(Context context) : base(context) { }
		public CheckBoxPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public abstract class PreferenceGroup : Preference
	{
		readonly List<Preference> _children = new List<Preference>();

		protected PreferenceGroup(Context context) : base(context) { }
		protected PreferenceGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected PreferenceGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected PreferenceGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected PreferenceGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int PreferenceCount { get { return _children.Count; } }
		public Preference GetPreference(int index) { return _children[index]; }

		public bool AddPreference(Preference preference)
		{
			// A preference already in the group is added a second time here. Android's
			// AddPreference leaves it in place and still returns true.
			_children.Add(preference);
			preference.Parent = this;
			if (PreferenceManager != null)
				preference.AttachManager(PreferenceManager);
			return true;
		}

		public bool RemovePreference(Preference preference)
		{
			preference.Parent = null;
			return _children.Remove(preference);
		}

		public void RemoveAll() { _children.Clear(); }

		internal override void AttachManager(PreferenceManager manager)
		{
			base.AttachManager(manager);
			foreach (var c in _children)
				c.AttachManager(manager);
		}

		public Preference FindPreference(string key)
		{
			return AllPreferences().FirstOrDefault(p => p.Key == key);
		}

		internal override IEnumerable<Preference> AllPreferences()
		{
			yield return this;
			foreach (var c in _children)
				foreach (var p in c.AllPreferences())
					yield return p;
		}

		internal IEnumerable<Preference> Children { get { return _children; } }
	}

	public class PreferenceCategory : PreferenceGroup
	{
		public PreferenceCategory(Context context) : base(context) { }
		public PreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public PreferenceCategory(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public PreferenceCategory(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected PreferenceCategory(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public sealed class PreferenceScreen : PreferenceGroup
	{
		public PreferenceScreen(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>A platform fragment that shows a preference hierarchy: a vertical layout holding the list
	/// (platform id list) of preference rows.</summary>
	public abstract class PreferenceFragment : Android.App.Fragment
	{
		PreferenceManager _manager;
		PreferenceScreen _screen;
		LinearLayout _list;

		protected PreferenceFragment() { }
		protected PreferenceFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public PreferenceManager PreferenceManager { get { return _manager ?? (_manager = new PreferenceManager(Activity ?? ActivityThread.AppContext)); } }

		public PreferenceScreen PreferenceScreen
		{
			get { return _screen; }
			set
			{
				_screen = value;
				if (value != null)
					value.AttachManager(PreferenceManager);
				Bind();
			}
		}

		public void AddPreferencesFromResource(int preferencesResId)
		{
			var root = PreferenceManager.Inflate(preferencesResId);
			var screen = root as PreferenceScreen;
			if (screen == null)
				throw new InflateException("Preference XML root must be a PreferenceScreen");
			// This replaces any screen already set, whereas Android merges the new XML into the
			// existing screen.
			PreferenceScreen = screen;
		}

		public Preference FindPreference(Java.Lang.ICharSequence key) { return FindPreference(key?.ToString()); }
		public Preference FindPreference(string key) { return _screen?.FindPreference(key); }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var root = new LinearLayout(inflater.Context) { Orientation = Android.Widget.Orientation.Vertical };
			// This is a plain vertical layout given the list id; on Android the list is a
			// ListView.
			_list = new LinearLayout(inflater.Context) { Orientation = Android.Widget.Orientation.Vertical, Id = Android.Resource.Id.List };
			root.AddView(_list);
			Bind();
			return root;
		}

		public override void OnDestroyView()
		{
			_list = null;
			base.OnDestroyView();
		}

		void Bind()
		{
			if (_list == null)
				return;
			_list.RemoveAllViews();
			if (_screen == null)
				return;
			// Every descendant gets its own row in one flat list, including categories and the
			// contents of nested screens. Android shows a nested PreferenceScreen as a single row
			// that opens it.
			foreach (var p in _screen.AllPreferences().Skip(1))
				_list.AddView(p.GetView(_list));
		}
	}
}
