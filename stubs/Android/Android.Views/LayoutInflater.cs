// Stands in for Android.Views.LayoutInflater: builds view trees from the app's layout XML
// (Resources/layout/<name>.xml, the name found from the Resource.Layout id). Element names are platform
// widgets (Android.Widget, Android.Views, Android.Webkit), the app's own view classes or binding classes
// by full name; <include>, <merge> and <fragment> are handled; android:id maps through Resource.Id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
	public class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
		public InflateException(string message, Exception inner) : base(message, inner) { }
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly ConditionalWeakTable<Context, LayoutInflater> _inflaters = new ConditionalWeakTable<Context, LayoutInflater>();
		static readonly Dictionary<string, Type> _viewTypes = new Dictionary<string, Type>(StringComparer.Ordinal);

		readonly Context _context;

		protected LayoutInflater(Context context) { _context = context; }

		/// <summary>Makes the view of a &lt;fragment&gt; element (set by the activity or fragment whose
		/// fragment manager takes it).</summary>
		internal Func<ViewGroup, string, XmlAttributeSet, View> FragmentFactory { get; set; }

		public Context Context { get { return _context; } }

		public static LayoutInflater From(Context context)
		{
			return _inflaters.GetValue(context, c => new LayoutInflater(c) { FragmentFactory = (c as Android.App.Activity)?.FragmentFactory });
		}

		public static LayoutInflater FromContext(Context context) { return From(context); }

		public virtual LayoutInflater CloneInContext(Context newContext)
		{
			return new LayoutInflater(newContext) { FragmentFactory = FragmentFactory };
		}

		internal LayoutInflater WithFragmentFactory(Func<ViewGroup, string, XmlAttributeSet, View> factory)
		{
			return new LayoutInflater(_context) { FragmentFactory = factory };
		}

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var builtIn = PlatformLayouts.Create(resource, _context);
			if (builtIn != null)
				return Attach(builtIn, null, root, attachToRoot);
			var doc = ResourceTable.LoadXml(resource);
			var element = doc.Root;
			if (element.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren(element, root);
				return root;
			}
			var attrs = new XmlAttributeSet(element);
			var view = CreateView(element, attrs);
			Attach(view, attrs, root, attachToRoot);
			if (view is ViewGroup group)
				InflateChildren(element, group);
			else if (element.HasElements)
				throw Error(element, element.Name.LocalName + " cannot hold child views");
			view.FinishInflate();
			return attachToRoot && root != null ? root : view;
		}

		static View Attach(View view, XmlAttributeSet attrs, ViewGroup root, bool attachToRoot)
		{
			if (root != null)
			{
				var lp = attrs != null ? root.GenerateLayoutParams(attrs) : null;
				if (attachToRoot)
				{
					if (lp != null)
						root.AddView(view, lp);
					else
						root.AddView(view);
					return root;
				}
				if (lp != null)
					view.LayoutParameters = lp;
			}
			return view;
		}

		void InflateChildren(XElement parentElement, ViewGroup parent)
		{
			foreach (var e in parentElement.Elements())
			{
				var name = e.Name.LocalName;
				var attrs = new XmlAttributeSet(e);
				// These elements are skipped here. On Android, <requestFocus/> gives its parent
				// view focus and <tag> sets a keyed tag on its parent.
				if (name == "requestFocus" || name == "tag")
					continue;
				if (name == "include")
				{
					Include(e, attrs, parent);
					continue;
				}
				if (name == "fragment")
				{
					var factory = FragmentFactory;
					if (factory == null)
						throw Error(e, "<fragment> needs an activity or fragment to hold it");
					var className = attrs.AndroidValue("name") ?? attrs.GetAttributeValue(null, "class");
					var fragmentView = factory(parent, className, attrs);
					if (fragmentView != null && fragmentView.Parent == null)
						parent.AddView(fragmentView, parent.GenerateLayoutParams(attrs));
					continue;
				}
				var view = CreateView(e, attrs);
				parent.AddView(view, parent.GenerateLayoutParams(attrs));
				if (view is ViewGroup group)
					InflateChildren(e, group);
				else if (e.HasElements)
					throw Error(e, name + " cannot hold child views");
				view.FinishInflate();
			}
		}

		void Include(XElement e, XmlAttributeSet attrs, ViewGroup parent)
		{
			var layout = attrs.GetAttributeValue("", "layout") ?? attrs.GetAttributeValue(null, "layout");
			var id = ResourceTable.ParseReference(layout);
			if (id == 0)
				throw Error(e, "<include> names no layout");
			int before = parent.ChildCount;
			Inflate(id, parent, true);
			if (parent.ChildCount != before + 1)
				return;
			var view = parent.GetChildAt(before);
			var ownId = attrs.AndroidValue("id");
			if (ownId != null)
				view.Id = ResourceTable.ParseReference(ownId);
			var visibility = attrs.AndroidValue("visibility");
			if (visibility != null)
				view.Visibility = ParseVisibility(visibility);
			if (attrs.AndroidValue("layout_width") != null && attrs.AndroidValue("layout_height") != null)
				view.LayoutParameters = parent.GenerateLayoutParams(attrs);
		}

		static InflateException Error(XElement e, string message)
		{
			var line = ((IXmlLineInfo)e).HasLineInfo() ? ((IXmlLineInfo)e).LineNumber : 0;
			return new InflateException("Binary XML file line #" + line + ": " + message);
		}

		View CreateView(XElement e, XmlAttributeSet attrs)
		{
			var name = e.Name.LocalName;
			if (name == "view")
				name = attrs.GetAttributeValue(null, "class");
			var type = FindViewType(name);
			if (type == null)
				throw Error(e, "Error inflating class " + name + ": no such view class in the app or the stand-in");
			try
			{
				var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
				if (ctor != null)
					return (View)ctor.Invoke(new object[] { _context, attrs });
				// Android requires the (Context, IAttributeSet) constructor and fails without it.
				// This stub falls back to a Context-only constructor and applies the common view
				// attributes itself.
				ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
				if (ctor == null)
					throw Error(e, "Error inflating class " + name + ": it has no (Context, IAttributeSet) constructor");
				var view = (View)ctor.Invoke(new object[] { _context });
				ApplyViewAttributes(view, attrs);
				return view;
			}
			catch (TargetInvocationException ex)
			{
				throw new InflateException("Binary XML file line #" + (((IXmlLineInfo)e).HasLineInfo() ? ((IXmlLineInfo)e).LineNumber : 0) + ": Error inflating class " + name, ex.InnerException);
			}
		}

		/// <summary>A view class by layout element name: platform short names, then full names without
		/// regard to case (Java and Xamarin spell namespaces in lower case), then a unique class name.</summary>
		internal static Type FindViewType(string name)
		{
			lock (_viewTypes)
			{
				Type type;
				if (_viewTypes.TryGetValue(name, out type))
					return type;
				var views = Android.App.ActivityThread.Types.Where(t => typeof(View).IsAssignableFrom(t)).ToArray();
				if (!name.Contains("."))
				{
					// Android's short-name prefixes differ slightly: it tries android.widget.,
					// android.webkit. and android.app. before android.view.
					foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
					{
						type = views.FirstOrDefault(t => t.FullName == ns + name);
						if (type != null)
							break;
					}
				}
				else
				{
					var dotted = name.Replace('$', '+');
					// Matching ignores case and may drop a leading com.google., where Android
					// loads the exact class name.
					type = views.FirstOrDefault(t => string.Equals(t.FullName, dotted, StringComparison.OrdinalIgnoreCase))
						?? (dotted.StartsWith("com.google.", StringComparison.Ordinal) ? views.FirstOrDefault(t => string.Equals(t.FullName, dotted.Substring("com.google.".Length), StringComparison.OrdinalIgnoreCase)) : null);
					// Android fails on a class name it cannot load. This stub instead takes a
					// class with the same short name when exactly one exists.
					if (type == null)
					{
						var simple = dotted.Substring(dotted.LastIndexOf('.') + 1);
						var matches = views.Where(t => t.Name == simple).ToArray();
						if (matches.Length == 1)
							type = matches[0];
					}
				}
				if (type != null)
					_viewTypes[name] = type;
				return type;
			}
		}

		internal static ViewStates ParseVisibility(string text)
		{
			switch (text)
			{
				case "invisible": return ViewStates.Invisible;
				case "gone": return ViewStates.Gone;
				default: return ViewStates.Visible;
			}
		}

		internal static int ParseLayoutSize(string text)
		{
			switch (text)
			{
				case null:
				case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
				case "match_parent":
				case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
				default: return ParsePixels(text);
			}
		}

		internal static int ParsePixels(string text)
		{
			return (int)(Resources.Shared.ParseDimension(text) + 0.5f);
		}

		/// <summary>The attributes every view takes: id, tag, visibility, enabled state, clickability,
		/// content description, alpha, padding, background and android:onClick.</summary>
		internal static void ApplyViewAttributes(View view, XmlAttributeSet set)
		{
			var v = set.AndroidValue("id");
			if (v != null)
				view.Id = ResourceTable.ParseReference(v);
			v = set.AndroidValue("tag");
			if (v != null)
				view.Tag = new Java.Lang.String(Resources.Resolve(v));
			v = set.AndroidValue("visibility");
			if (v != null)
				view.Visibility = ParseVisibility(v);
			v = set.AndroidValue("enabled");
			if (v != null)
				view.Enabled = v != "false";
			v = set.AndroidValue("clickable");
			if (v != null)
				view.Clickable = v == "true";
			v = set.AndroidValue("focusable");
			if (v != null)
				view.Focusable = v == "true";
			v = set.AndroidValue("selected");
			if (v != null)
				view.Selected = v == "true";
			v = set.AndroidValue("contentDescription");
			if (v != null)
				view.ContentDescription = Resources.Resolve(v);
			v = set.AndroidValue("alpha");
			if (v != null)
				view.Alpha = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
			v = set.AndroidValue("minHeight");
			if (v != null)
				view.MinimumHeight = ParsePixels(v);
			v = set.AndroidValue("background");
			if (v != null && v != "@null")
				view.Background = v.StartsWith("#", StringComparison.Ordinal) ? new ColorDrawable(Color.ParseColor(v)) : ParseDrawable(v);
			var padding = set.AndroidValue("padding");
			int all = padding == null ? 0 : ParsePixels(padding);
			int Pad(string name, string alt)
			{
				var p = set.AndroidValue(name) ?? (alt == null ? null : set.AndroidValue(alt));
				return p == null ? all : ParsePixels(p);
			}
			view.SetPadding(Pad("paddingLeft", "paddingStart"), Pad("paddingTop", null), Pad("paddingRight", "paddingEnd"), Pad("paddingBottom", null));
			v = set.AndroidValue("onClick");
			if (v != null)
			{
				var methodName = v;
				view.Click += (sender, e) => InvokeOnClick(view, methodName);
			}
		}

		internal static Drawable ParseDrawable(string reference)
		{
			var id = ResourceTable.ParseReference(reference);
			return id == 0 ? null : Resources.Shared.GetDrawable(id);
		}

		/// <summary>android:onClick calls the named method, taking the view, on the view's context (the
		/// activity), as Android does.</summary>
		static void InvokeOnClick(View view, string methodName)
		{
			var context = view.Context;
			// Non-public methods are found too. Android looks up only public methods, and for a
			// wrapped context it also searches the base contexts.
			var method = context.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(View) }, null);
			if (method == null)
				throw new Java.Lang.IllegalStateException("Could not find method " + methodName + "(View) in the activity " + context.GetType().FullName + " for onClick handler on view " + view);
			try
			{
				method.Invoke(context, new object[] { view });
			}
			catch (TargetInvocationException e)
			{
				throw new Java.Lang.IllegalStateException("Could not execute method for android:onClick", e.InnerException);
			}
		}
	}

	/// <summary>The platform layouts the app names (android.R.layout): one text view with the
	/// platform id text1.</summary>
	internal static class PlatformLayouts
	{
		internal static View Create(int resource, Context context)
		{
			if (resource != Android.Resource.Layout.SimpleListItem1 && resource != Android.Resource.Layout.SimpleSpinnerItem
				&& resource != Android.Resource.Layout.SimpleSpinnerDropDownItem && resource != Android.Resource.Layout.SimpleDropDownItem1Line)
				return null;
			// The view comes back bare, with no padding, style or layout parameters. On Android
			// the platform layouts carry their own text appearance and padding.
			var text = resource == Android.Resource.Layout.SimpleSpinnerDropDownItem ? new Android.Widget.CheckedTextView(context) : new Android.Widget.TextView(context);
			text.Id = Android.Resource.Id.Text1;
			return text;
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context _context;

		public MenuInflater(Context context) { _context = context; }

		/// <summary>Adds the items of a menu resource (Resources/menu/&lt;name&gt;.xml).</summary>
		public void Inflate(int menuRes, IMenu menu)
		{
			var root = ResourceTable.LoadXml(menuRes).Root;
			AddItems(root, menu, 0);
		}

		static void AddItems(XElement parent, IMenu menu, int groupId)
		{
			foreach (var e in parent.Elements())
			{
				var set = new XmlAttributeSet(e);
				if (e.Name.LocalName == "group")
				{
					var gid = set.AndroidValue("id");
					AddItems(e, menu, gid == null ? 0 : ResourceTable.ParseReference(gid));
					continue;
				}
				if (e.Name.LocalName != "item")
					continue;
				var id = set.AndroidValue("id");
				// Icon, showAsAction and the other item attributes are not read in this stub,
				// unlike Android's MenuInflater.
				var title = set.AndroidValue("title");
				var order = set.AndroidValue("orderInCategory");
				var item = menu.Add(groupId, id == null ? 0 : ResourceTable.ParseReference(id), order == null ? 0 : int.Parse(order),
					new Java.Lang.String(title == null ? "" : Resources.Resolve(title)));
				var visible = set.AndroidValue("visible");
				if (visible != null)
					item.SetVisible(visible != "false");
				var enabled = set.AndroidValue("enabled");
				if (enabled != null)
					item.SetEnabled(enabled != "false");
				var checkable = set.AndroidValue("checkable");
				if (checkable != null)
					item.SetCheckable(checkable == "true");
				var isChecked = set.AndroidValue("checked");
				if (isChecked != null)
					item.SetChecked(isChecked == "true");
				var sub = e.Element("menu");
				if (sub != null && item is MenuItemImpl impl)
				{
					impl.Sub = new SubMenuImpl(impl);
					AddItems(sub, impl.Sub, 0);
				}
			}
		}
	}
}
