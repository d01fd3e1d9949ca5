// Stands in for the adapter widgets of Android.Widget: adapters (BaseAdapter, BaseAdapter<T>,
// ArrayAdapter, ArrayAdapter<T>), AdapterView, ListView and Spinner. An adapter view fills itself with
// one child per item (from GetView) in its layout pass, again after NotifyDataSetChanged; a tap on an
// item row is an item click; a spinner shows its selected item and picks another from a dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	/// <summary>
	/// Adapter changes reach an adapter view through its private observer, which marks the view
	/// dirty and requests a layout. The next layout pass calls Fill, which drops every child and
	/// builds new ones from the adapter. ArrayAdapter holds its items as objects, and its
	/// single-item edits notify only when NotifyOnChange is set. A spinner shows only its selected
	/// row and reports selection changes through a posted call.
	/// </summary>
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		int ViewTypeCount { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual bool HasStableIds { get { return false; } }
		public virtual bool IsEmpty { get { return Count == 0; } }
		public virtual int ViewTypeCount { get { return 1; } }
		public virtual int GetItemViewType(int position) { return 0; }
		public virtual bool AreAllItemsEnabled() { return true; }
		public virtual bool IsEnabled(int position) { return true; }
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) { return GetView(position, convertView, parent); }

		/// <summary>
		/// Adds duplicates, and Unregister removes an unknown observer silently. Android's
		/// observable throws IllegalStateException in both cases and also rejects null.
		/// </summary>
		public virtual void RegisterDataSetObserver(DataSetObserver observer) { _observers.Add(observer); }
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) { _observers.Remove(observer); }

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in _observers.ToArray())
				o.OnChanged();
		}

		public virtual void NotifyDataSetInvalidated()
		{
			foreach (var o in _observers.ToArray())
				o.OnInvalidated();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position) { return Java.Lang.Object.Wrap(this[position]); }
	}

	/// <summary>An adapter over a list of items: each row is the given layout with the item's text in its
	/// text view.</summary>
	public class ArrayAdapter : BaseAdapter
	{
		readonly Context _context;
		readonly int _resource;
		readonly int _fieldId;
		int _dropDownResource;
		internal readonly List<object> Items;

		public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>()) { }

		internal ArrayAdapter(Context context, int resource, int textViewResourceId, List<object> items)
		{
			_context = context;
			_resource = resource;
			_dropDownResource = resource;
			_fieldId = textViewResourceId;
			Items = items;
		}

		public Context Context { get { return _context; } }
		public bool NotifyOnChange { get; set; } = true;

		public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
		{
			var texts = context.Resources.GetStringArray(textArrayResId);
			return new ArrayAdapter(context, textViewResId, 0, texts.Cast<object>().ToList());
		}

		public override int Count { get { return Items.Count; } }
		public override Java.Lang.Object GetItem(int position) { return Java.Lang.Object.Wrap(Items[position]); }
		public override long GetItemId(int position) { return position; }

		public void SetDropDownViewResource(int resource) { _dropDownResource = resource; }

		void Changed() { if (NotifyOnChange) NotifyDataSetChanged(); }
		internal void AddItem(object item) { Items.Add(item); Changed(); }
		internal void InsertItem(object item, int index) { Items.Insert(index, item); Changed(); }
		internal void RemoveItem(object item) { Items.Remove(item); Changed(); }
		public void Clear() { Items.Clear(); Changed(); }

		public override View GetView(int position, View convertView, ViewGroup parent) { return CreateView(position, convertView, parent, _resource); }
		public override View GetDropDownView(int position, View convertView, ViewGroup parent) { return CreateView(position, convertView, parent, _dropDownResource); }

		View CreateView(int position, View convertView, ViewGroup parent, int resource)
		{
			var view = convertView ?? LayoutInflater.From(_context).Inflate(resource, parent, false);
			var text = _fieldId == 0 ? view as TextView : view.FindViewById<TextView>(_fieldId);
			if (text == null)
				throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
			var item = Items[position];
			text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString();
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0, objects.Cast<object>().ToList()) { }
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0, objects.Cast<object>().ToList()) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList()) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList()) { }

		public new T GetItem(int position) { return (T)Items[position]; }
		public int GetPosition(T item) { return Items.IndexOf(item); }
		public void Add(T @object) { AddItem(@object); }
		/// <summary>
		/// Notifies even when NotifyOnChange is false, as Sort does. Android's ArrayAdapter checks
		/// the flag for both.
		/// </summary>
		public void AddAll(ICollection<T> collection) { foreach (var o in collection) Items.Add(o); NotifyDataSetChanged(); }
		public void Insert(T @object, int index) { InsertItem(@object, index); }
		public void Remove(T @object) { RemoveItem(@object); }
		public void Sort(IComparer<T> comparer) { var sorted = Items.Cast<T>().OrderBy(x => x, comparer).ToList(); Items.Clear(); Items.AddRange(sorted.Cast<object>()); NotifyDataSetChanged(); }
	}

	/// <summary>A view whose children come from an adapter.</summary>
	public abstract class AdapterView : ViewGroup
	{
		IAdapter _adapter;
		bool _dirty;
		readonly Observer _observer;

		protected AdapterView(Context context) : base(context) { _observer = new Observer(this); }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { _observer = new Observer(this); }
		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

		public const int InvalidPosition = -1;

		sealed class Observer : DataSetObserver
		{
			readonly AdapterView _view;
			public Observer(AdapterView view) { _view = view; }
			public override void OnChanged() { _view.MarkDirty(); }
			public override void OnInvalidated() { _view.MarkDirty(); }
		}

		public interface IOnItemClickListener : IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
		public interface IOnItemLongClickListener : IJavaObject { bool OnItemLongClick(AdapterView parent, View view, int position, long id); }
		public interface IOnItemSelectedListener : IJavaObject
		{
			void OnItemSelected(AdapterView parent, View view, int position, long id);
			void OnNothingSelected(AdapterView parent);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class NothingSelectedEventArgs : EventArgs
		{
			public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
			public AdapterView Parent { get; }
		}

		public IOnItemClickListener OnItemClickListener { get; set; }
		public IOnItemSelectedListener OnItemSelectedListener { get; set; }
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<NothingSelectedEventArgs> NothingSelected;

		public int Count { get { return _adapter == null ? 0 : _adapter.Count; } }
		public View EmptyView { get; set; }
		/// <summary>
		/// Every item is a child, so these two span the whole list: with 5 items, 0 and 4. Android
		/// reports only the on-screen range.
		/// </summary>
		public int FirstVisiblePosition { get { return 0; } }
		public int LastVisiblePosition { get { return Count - 1; } }

		internal IAdapter RawAdapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter != null)
					_adapter.UnregisterDataSetObserver(_observer);
				_adapter = value;
				if (_adapter != null)
					_adapter.RegisterDataSetObserver(_observer);
				MarkDirty();
			}
		}

		public Java.Lang.Object GetItemAtPosition(int position) { return _adapter == null || position < 0 ? null : _adapter.GetItem(position); }
		public long GetItemIdAtPosition(int position) { return _adapter == null || position < 0 ? long.MinValue : _adapter.GetItemId(position); }
		public int GetPositionForView(View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
				if (v.Parent == this)
					return IndexOfChild(v);
			return InvalidPosition;
		}

		internal void MarkDirty()
		{
			_dirty = true;
			RequestLayout();
		}

		/// <summary>Refills the children from the adapter when the data changed.</summary>
		internal override void OnLayoutPass()
		{
			if (!_dirty)
				return;
			_dirty = false;
			Fill();
		}

		internal virtual void Fill()
		{
			RemoveAllViews();
			if (_adapter == null)
				return;
			// Builds a row for every item with convertView always null, so nothing is recycled.
			// Android makes only the rows in view and passes old ones back.
			for (int i = 0; i < _adapter.Count; i++)
				AddView(_adapter.GetView(i, null, this));
			// Only the empty view changes. Android also hides the adapter view while it is empty
			// and counts a null adapter as empty, which here returns before this step.
			if (EmptyView != null)
				EmptyView.Visibility = _adapter.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>An item row was tapped.</summary>
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			bool handled = false;
			if (OnItemClickListener != null)
			{
				OnItemClickListener.OnItemClick(this, view, position, id);
				handled = true;
			}
			if (ItemClick != null)
			{
				ItemClick(this, new ItemClickEventArgs(this, view, position, id));
				handled = true;
			}
			return handled;
		}

		internal bool IsItemEnabled(int position)
		{
			return !(_adapter is IListAdapter l) || l.IsEnabled(position);
		}

		internal void DispatchItemSelected(View view, int position, long id)
		{
			if (position < 0)
			{
				OnItemSelectedListener?.OnNothingSelected(this);
				NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
				return;
			}
			OnItemSelectedListener?.OnItemSelected(this, view, position, id);
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual T Adapter
		{
			get { return (T)RawAdapter; }
			set { RawAdapter = value; }
		}
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public ChoiceMode ChoiceMode { get; set; }
		/// <summary>
		/// Both do nothing here. Android moves the selection or scrolls.
		/// </summary>
		public void SetSelection(int position) { }
		public void SmoothScrollToPosition(int position) { }
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int DividerHeight { get; set; }
		public Android.Graphics.Drawables.Drawable Divider { get; set; }
		/// <summary>
		/// A header is a plain child at index 0, so the next Fill removes it along with the rows.
		/// Android keeps header and footer views across data changes.
		/// </summary>
		public void AddHeaderView(View v) { AddView(v, 0); }
		public void AddFooterView(View v) { AddView(v); }
	}

	public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
	{
		int _selected = InvalidPosition;

		protected AbsSpinner(Context context) : base(context) { }
		protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public override ISpinnerAdapter Adapter
		{
			get { return base.Adapter; }
			set
			{
				base.Adapter = value;
				SetSelectionInternal(value != null && value.Count > 0 ? 0 : InvalidPosition);
			}
		}

		public int SelectedItemPosition { get { return _selected; } }
		public long SelectedItemId { get { return GetItemIdAtPosition(_selected); } }
		public Java.Lang.Object SelectedItem { get { return GetItemAtPosition(_selected); } }
		public View SelectedView { get { return ChildCount > 0 ? GetChildAt(0) : null; } }

		public void SetSelection(int position) { SetSelectionInternal(position); }
		public void SetSelection(int position, bool animate) { SetSelectionInternal(position); }

		/// <summary>Selects an item; the selection listeners hear of it on the main looper.</summary>
		void SetSelectionInternal(int position)
		{
			bool changed = position != _selected;
			_selected = position;
			MarkDirty();
			if (changed)
				Android.App.ActivityThread.Post(() => DispatchItemSelected(SelectedView, _selected, GetItemIdAtPosition(_selected)));
		}

		/// <summary>Shows the selected item only.</summary>
		internal override void Fill()
		{
			RemoveAllViews();
			var adapter = Adapter;
			if (adapter != null && _selected >= 0 && _selected < adapter.Count)
				AddView(adapter.GetView(_selected, null, this));
		}
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context) : base(context) { Clickable = true; }
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }

		public string Prompt { get; set; }

		/// <summary>Opens the drop-down: a dialog with a row per item; tapping one selects it.</summary>
		public override bool PerformClick()
		{
			if (base.PerformClick())
				return true;
			var adapter = Adapter;
			if (adapter == null || !Enabled)
				return false;
			// Always opens a dialog with no title, so Prompt is never shown. Android's default
			// drop-down mode shows a popup under the spinner instead.
			var dialog = new Android.App.Dialog(Context);
			var list = new LinearLayout(Context) { Orientation = Orientation.Vertical, Id = Android.Resource.Id.List };
			for (int i = 0; i < adapter.Count; i++)
			{
				int position = i;
				var row = adapter.GetDropDownView(i, null, list);
				row.Click += (s, e) => { SetSelection(position); dialog.Dismiss(); };
				list.AddView(row);
			}
			dialog.SetContentView(list);
			dialog.Show();
			return true;
		}
	}
}

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
		public virtual void OnInvalidated() { }
	}
}
