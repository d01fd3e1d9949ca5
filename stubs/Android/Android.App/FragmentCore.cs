// Part of the Android.App stand-in: the fragment manager's work, shared by the platform fragments
// (Android.App.Fragment) and the support library's (Android.Support.V4.App.Fragment). It runs
// transactions (add, replace, remove, hide, show, attach, detach, back stack) and moves each fragment
// through its lifecycle with its host (attach/create, create view/activity created, start, resume and
// back down), putting fragment views into their containers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.App
{
	/// <summary>What the fragment manager calls on a fragment (both fragment classes implement it).</summary>
	internal interface IFragmentPeer
	{
		FragmentRecord Record { get; }
		void DoAttach(Activity activity);
		void DoCreate(Bundle savedInstanceState);
		View DoCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState);
		void DoViewCreated(View view, Bundle savedInstanceState);
		void DoActivityCreated(Bundle savedInstanceState);
		void DoStart();
		void DoResume();
		void DoPause();
		void DoStop();
		void DoDestroyView();
		void DoDestroy();
		void DoDetach();
		void DoHiddenChanged(bool hidden);
		void DoSaveInstanceState(Bundle outState);
		void DoCreateOptionsMenu(IMenu menu, MenuInflater inflater);
		bool DoOptionsItemSelected(IMenuItem item);
	}

	internal sealed class FragmentRecord
	{
		public FragmentCore Manager;
		public FragmentCore Child;
		public Activity Host;
		public int State;
		public int ContainerId;
		public int FragmentId;
		public string Tag;
		public View View;
		public ViewGroup Container;
		public bool Added;
		public bool Removing;
		public bool Hidden;
		public bool Detached;
		public bool FromLayout;
		public bool HasMenu;
		public bool MenuVisible = true;
		public bool RetainInstance;
		public int BackStackNesting;
		public Bundle Arguments;
		public Bundle SavedState;
	}

	internal sealed class FragmentOp
	{
		public enum Kind { Add, Replace, Remove, Hide, Show, Detach, Attach }
		public Kind Cmd;
		public IFragmentPeer Fragment;
		public int ContainerId;
		public string Tag;
		public List<IFragmentPeer> Removed = new List<IFragmentPeer>();
	}

	internal sealed class FragmentTransactionData
	{
		public readonly List<FragmentOp> Ops = new List<FragmentOp>();
		public bool AddToBackStack;
		public string Name;
		public bool Committed;
		public int Index = -1;
	}

	internal sealed class FragmentCore
	{
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ActivityCreated = 2;
		internal const int StartedState = 3;
		internal const int ResumedState = 4;

		readonly Activity _host;
		readonly IFragmentPeer _parent;
		readonly List<IFragmentPeer> _active = new List<IFragmentPeer>();
		readonly List<IFragmentPeer> _added = new List<IFragmentPeer>();
		readonly List<FragmentTransactionData> _backStack = new List<FragmentTransactionData>();
		readonly List<FragmentTransactionData> _pending = new List<FragmentTransactionData>();
		int _state;
		bool _executing;
		bool _postScheduled;

		internal FragmentCore(Activity host, IFragmentPeer parent)
		{
			_host = host;
			_parent = parent;
		}

		internal event EventHandler BackStackChanged;

		internal Activity Host { get { return _host; } }
		internal IFragmentPeer Parent { get { return _parent; } }
		internal int BackStackCount { get { return _backStack.Count; } }
		internal string BackStackName(int index) { return _backStack[index].Name; }
		internal IList<IFragmentPeer> Added { get { return _added.ToArray(); } }

		internal IFragmentPeer FindById(int id)
		{
			return _added.LastOrDefault(f => f.Record.FragmentId == id || f.Record.ContainerId == id)
				?? _active.LastOrDefault(f => f.Record.FragmentId == id || f.Record.ContainerId == id);
		}

		internal IFragmentPeer FindByTag(string tag)
		{
			if (tag == null)
				return null;
			return _added.LastOrDefault(f => f.Record.Tag == tag) ?? _active.LastOrDefault(f => f.Record.Tag == tag);
		}

		// ---- transactions

		internal int Commit(FragmentTransactionData t, bool now)
		{
			// Nothing checks whether state has already been saved, so a commit made after
			// DispatchSaveInstanceState is queued and run like any other. Android's commit throws
			// IllegalStateException in that case; only commitAllowingStateLoss lets it through
			// there.
			if (t.Committed)
				throw new Java.Lang.IllegalStateException("commit already called");
			t.Committed = true;
			if (now)
			{
				if (t.AddToBackStack)
					throw new Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
				Run(t);
				return -1;
			}
			_pending.Add(t);
			if (!_postScheduled)
			{
				_postScheduled = true;
				ActivityThread.Post(() => { _postScheduled = false; ExecutePending(); });
			}
			return t.AddToBackStack ? _backStack.Count + _pending.Count(p => p.AddToBackStack) - 1 : -1;
		}

		internal bool ExecutePending()
		{
			bool didWork = false;
			while (_pending.Count > 0 && !_executing)
			{
				var t = _pending[0];
				_pending.RemoveAt(0);
				Run(t);
				didWork = true;
			}
			foreach (var f in _active.ToArray())
				f.Record.Child?.ExecutePending();
			return didWork;
		}

		void Run(FragmentTransactionData t)
		{
			if (_executing)
				throw new Java.Lang.IllegalStateException("FragmentManager is already executing transactions");
			_executing = true;
			try
			{
				foreach (var op in t.Ops)
					Apply(op);
				if (t.AddToBackStack)
				{
					foreach (var op in t.Ops)
					{
						op.Fragment.Record.BackStackNesting++;
						foreach (var r in op.Removed)
							r.Record.BackStackNesting++;
					}
					t.Index = _backStack.Count;
					_backStack.Add(t);
				}
				foreach (var f in _active.ToArray())
					MoveToState(f, _state);
			}
			finally
			{
				_executing = false;
			}
			if (t.AddToBackStack)
				BackStackChanged?.Invoke(this, EventArgs.Empty);
		}

		void Apply(FragmentOp op)
		{
			var f = op.Fragment;
			var r = f.Record;
			switch (op.Cmd)
			{
				case FragmentOp.Kind.Replace:
					foreach (var old in _added.Where(a => a.Record.ContainerId == op.ContainerId && a != f).ToArray())
					{
						op.Removed.Add(old);
						Remove(old);
					}
					goto case FragmentOp.Kind.Add;
				case FragmentOp.Kind.Add:
					if (r.Manager != null && r.Manager != this)
						throw new Java.Lang.IllegalStateException("Fragment already added to another manager");
					r.Manager = this;
					if (op.ContainerId != 0)
					{
						if (r.ContainerId != 0 && r.ContainerId != op.ContainerId)
							throw new Java.Lang.IllegalStateException("Can't change container ID of fragment " + f);
						r.ContainerId = op.ContainerId;
						r.FragmentId = op.ContainerId;
					}
					if (op.Tag != null)
						r.Tag = op.Tag;
					if (_added.Contains(f))
						throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
					if (!_active.Contains(f))
						_active.Add(f);
					_added.Add(f);
					r.Added = true;
					r.Removing = false;
					r.Detached = false;
					break;
				case FragmentOp.Kind.Remove:
					Remove(f);
					break;
				case FragmentOp.Kind.Hide:
					SetHidden(f, true);
					break;
				case FragmentOp.Kind.Show:
					SetHidden(f, false);
					break;
				case FragmentOp.Kind.Detach:
					if (!r.Detached)
					{
						r.Detached = true;
						r.Added = false;
						_added.Remove(f);
					}
					break;
				case FragmentOp.Kind.Attach:
					if (r.Detached)
					{
						r.Detached = false;
						r.Added = true;
						if (!_added.Contains(f))
							_added.Add(f);
					}
					break;
			}
		}

		void Remove(IFragmentPeer f)
		{
			_added.Remove(f);
			f.Record.Added = false;
			f.Record.Removing = true;
		}

		void SetHidden(IFragmentPeer f, bool hidden)
		{
			var r = f.Record;
			if (r.Hidden == hidden)
				return;
			r.Hidden = hidden;
			if (r.View != null)
				r.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
			f.DoHiddenChanged(hidden);
		}

		/// <summary>Undoes back stack entries from the top: down to the one with this name (and that one
		/// too when inclusive), or only the top one when name is null and not inclusive.</summary>
		internal bool PopBackStack(string name, int flags, bool immediate)
		{
			if (!immediate)
			{
				// As on Android, the pop runs in order with the transactions committed around it:
				// those committed before it first, those committed after it later.
				var before = _pending.ToList();
				ActivityThread.Post(() =>
				{
					foreach (var t in before)
						if (_pending.Remove(t))
							Run(t);
					PopNow(name, flags);
				});
				return true;
			}
			ExecutePending();
			return PopNow(name, flags);
		}

		bool PopNow(string name, int flags)
		{
			bool inclusive = (flags & 1) != 0;
			int target;
			if (name == null && !inclusive)
				target = _backStack.Count - 1;
			else if (name == null)
				target = 0;
			else
			{
				target = _backStack.FindLastIndex(t => t.Name == name);
				if (target < 0)
					return false;
				if (!inclusive)
					target++;
			}
			if (target < 0 || target >= _backStack.Count)
				return false;
			for (int i = _backStack.Count - 1; i >= target; i--)
			{
				var t = _backStack[i];
				_backStack.RemoveAt(i);
				Undo(t);
			}
			foreach (var f in _active.ToArray())
				MoveToState(f, _state);
			BackStackChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

		void Undo(FragmentTransactionData t)
		{
			for (int i = t.Ops.Count - 1; i >= 0; i--)
			{
				var op = t.Ops[i];
				var f = op.Fragment;
				f.Record.BackStackNesting--;
				foreach (var r in op.Removed)
					r.Record.BackStackNesting--;
				switch (op.Cmd)
				{
					case FragmentOp.Kind.Add:
					case FragmentOp.Kind.Replace:
						Remove(f);
						foreach (var old in op.Removed)
						{
							_added.Add(old);
							old.Record.Added = true;
							old.Record.Removing = false;
							if (!_active.Contains(old))
								_active.Add(old);
						}
						break;
					case FragmentOp.Kind.Remove:
						_added.Add(f);
						f.Record.Added = true;
						f.Record.Removing = false;
						if (!_active.Contains(f))
							_active.Add(f);
						break;
					case FragmentOp.Kind.Hide:
						SetHidden(f, false);
						break;
					case FragmentOp.Kind.Show:
						SetHidden(f, true);
						break;
					case FragmentOp.Kind.Detach:
						Apply(new FragmentOp { Cmd = FragmentOp.Kind.Attach, Fragment = f });
						break;
					case FragmentOp.Kind.Attach:
						Apply(new FragmentOp { Cmd = FragmentOp.Kind.Detach, Fragment = f });
						break;
				}
			}
		}

		// ---- states

		/// <summary>Moves the manager, and so its fragments, to the host's state.</summary>
		internal void DispatchState(int state)
		{
			_state = state;
			foreach (var f in _active.ToArray())
				MoveToState(f, state);
		}

		int Allowed(IFragmentPeer f, int state)
		{
			var r = f.Record;
			if (r.Removing)
				return r.BackStackNesting > 0 ? Math.Min(state, Created) : Initializing;
			if (r.Detached)
				return Math.Min(state, Created);
			if (r.FromLayout && !r.Added)
				return Initializing;
			return state;
		}

		internal void MoveToState(IFragmentPeer f, int wanted)
		{
			var r = f.Record;
			int target = Allowed(f, wanted);
			while (r.State < target)
			{
				switch (r.State)
				{
					case Initializing:
						r.Host = _host;
						r.Child = new FragmentCore(_host, f);
						f.DoAttach(_host);
						f.DoCreate(r.SavedState);
						r.State = Created;
						r.Child.DispatchState(Created);
						break;
					case Created:
						if (r.View == null)
							CreateView(f, ContainerOf(f));
						f.DoActivityCreated(r.SavedState);
						r.State = ActivityCreated;
						r.Child.DispatchState(ActivityCreated);
						break;
					case ActivityCreated:
						f.DoStart();
						r.State = StartedState;
						r.Child.DispatchState(StartedState);
						break;
					case StartedState:
						f.DoResume();
						r.State = ResumedState;
						r.Child.DispatchState(ResumedState);
						break;
				}
			}
			while (r.State > target)
			{
				switch (r.State)
				{
					case ResumedState:
						r.Child.DispatchState(StartedState);
						f.DoPause();
						r.State = StartedState;
						break;
					case StartedState:
						r.Child.DispatchState(ActivityCreated);
						f.DoStop();
						r.State = ActivityCreated;
						break;
					case ActivityCreated:
						r.Child.DispatchState(Created);
						f.DoDestroyView();
						if (r.View != null && r.Container != null && r.View.Parent == r.Container)
							r.Container.RemoveView(r.View);
						r.View = null;
						r.Container = null;
						r.State = Created;
						break;
					case Created:
						r.Child.DispatchState(Initializing);
						if (!r.RetainInstance)
							f.DoDestroy();
						f.DoDetach();
						r.State = Initializing;
						r.Host = null;
						if (r.Removing || !r.Added)
						{
							_active.Remove(f);
							if (!r.RetainInstance)
								r.Manager = null;
						}
						break;
				}
			}
		}

		ViewGroup ContainerOf(IFragmentPeer f)
		{
			var r = f.Record;
			if (r.ContainerId == 0 || r.FromLayout)
				return r.Container;
			var root = _parent != null ? _parent.Record.View : _host.Window.DecorView;
			var container = root == null ? null : root.FindViewById(r.ContainerId) as ViewGroup;
			if (container == null)
				throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + r.ContainerId.ToString("x") + " for fragment " + f);
			return container;
		}

		LayoutInflater InflaterFor(IFragmentPeer f)
		{
			return LayoutInflater.From(_host).WithFragmentFactory(f.Record.Child.InflateFragment);
		}

		void CreateView(IFragmentPeer f, ViewGroup container)
		{
			var r = f.Record;
			r.Container = container;
			var view = f.DoCreateView(InflaterFor(f), container, r.SavedState);
			r.View = view;
			if (view == null)
				return;
			if (container != null && !r.FromLayout && view.Parent == null)
				container.AddView(view);
			if (r.Hidden)
				view.Visibility = ViewStates.Gone;
			f.DoViewCreated(view, r.SavedState);
		}

		/// <summary>A &lt;fragment&gt; layout element: the fragment is made (or found again by id or tag),
		/// added to this manager, created, and its view made at once for the layout.</summary>
		internal View InflateFragment(ViewGroup parent, string className, XmlAttributeSet attrs)
		{
			var idText = attrs.AndroidValue("id");
			int id = idText == null ? 0 : Android.Content.Res.ResourceTable.ParseReference(idText);
			var tag = attrs.AndroidValue("tag");
			var type = ActivityThread.Types.FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
			if (type == null || !typeof(IFragmentPeer).IsAssignableFrom(type))
				throw new InflateException("Binary XML file: Error inflating class fragment " + className);
			// A fragment found again by id or tag is reused with no duplicate check. Android
			// throws IllegalArgumentException ("Duplicate id") when that fragment was already
			// inflated from a layout.
			var f = (id != 0 ? FindById(id) : null) ?? FindByTag(tag);
			if (f == null)
			{
				f = ActivityThread.Create<IFragmentPeer>(type);
				var r = f.Record;
				r.FromLayout = true;
				r.FragmentId = id != 0 ? id : parent.Id;
				r.ContainerId = parent.Id;
				r.Tag = tag;
				r.Manager = this;
				r.Added = true;
				_active.Add(f);
				_added.Add(f);
			}
			f.Record.Container = parent;
			MoveToState(f, Math.Max(Created, Math.Min(_state, Created)));
			if (f.Record.View == null)
				CreateView(f, parent);
			MoveToState(f, _state);
			var view = f.Record.View;
			if (view == null)
				throw new Java.Lang.IllegalStateException("Fragment " + className + " did not create a view.");
			if (id != 0)
				view.Id = id;
			return view;
		}

		// ---- menus

		internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			foreach (var f in _added.ToArray())
			{
				var r = f.Record;
				if (r.Hidden || r.State < Created)
					continue;
				if (r.HasMenu && r.MenuVisible)
					f.DoCreateOptionsMenu(menu, inflater);
				r.Child?.DispatchCreateOptionsMenu(menu, inflater);
			}
		}

		internal bool DispatchOptionsItemSelected(IMenuItem item)
		{
			foreach (var f in _added.ToArray())
			{
				var r = f.Record;
				if (r.Hidden || r.State < Created)
					continue;
				if (r.HasMenu && r.MenuVisible && f.DoOptionsItemSelected(item))
					return true;
				if (r.Child != null && r.Child.DispatchOptionsItemSelected(item))
					return true;
			}
			return false;
		}

		internal void DispatchSaveInstanceState(Bundle outState)
		{
			// The outState argument is never written to. Each added fragment's bundle is kept only
			// on its own record, and fragments that are active but not added keep their earlier
			// one. Android instead writes the fragment manager's state into the activity's saved
			// bundle.
			foreach (var f in _added.ToArray())
			{
				var saved = new Bundle();
				f.DoSaveInstanceState(saved);
				f.Record.SavedState = saved;
			}
		}
	}
}
