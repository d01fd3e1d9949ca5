// Stands in for Android.App Dialog, AlertDialog (with its Builder) and ProgressDialog: a dialog is a
// window over its activity; an alert dialog builds its title, message, items and buttons as views with
// the platform ids (title, message, list, button1/2/3) so they can be read and tapped like the app's.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		static readonly List<Dialog> _showing = new List<Dialog>();

		readonly Context _context;
		Window _window;
		bool _created;
		bool _hidden;
		bool _cancelable = true;
		IDialogInterfaceOnDismissListener _dismissListener;
		IDialogInterfaceOnCancelListener _cancelListener;

		public Dialog(Context context) { _context = context; }
		/// <summary>
		/// The theme is ignored here, whereas Android styles the dialog with it.
		/// </summary>
		public Dialog(Context context, int themeResId) : this(context) { }
		protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _context = ActivityThread.AppContext; }

		/// <summary>The dialogs on screen, the newest last.</summary>
		internal static Dialog[] Showing { get { lock (_showing) return _showing.ToArray(); } }

		internal static void DismissAllOf(Context owner)
		{
			foreach (var d in Showing.Where(d => d._context == owner))
				d.Dismiss();
		}

		public Context Context { get { return _context; } }
		public Window Window { get { return _window ?? (_window = new Window(_context)); } }
		public LayoutInflater LayoutInflater { get { return LayoutInflater.From(_context); } }
		public bool IsShowing { get; private set; }
		internal bool Cancelable { get { return _cancelable; } }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }

		public void SetContentView(int layoutResID) { Window.SetContentView(layoutResID); }
		public void SetContentView(View view) { Window.SetContentView(view); }
		public void SetContentView(View view, ViewGroup.LayoutParams @params) { Window.SetContentView(view, @params); }
		public View FindViewById(int id) { return Window.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Window.FindViewById<T>(id); }

		public virtual void SetTitle(Java.Lang.ICharSequence title) { Title = title?.ToString(); }
		public void SetTitle(string title) { SetTitle(title == null ? null : new Java.Lang.String(title)); }
		public virtual void SetTitle(int titleId) { Title = _context.GetString(titleId); }
		internal string Title;

		public void SetCancelable(bool flag) { _cancelable = flag; }
		/// <summary>
		/// Does nothing in this stub; on Android it decides whether a touch outside the window
		/// cancels the dialog.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { _dismissListener = listener; }
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { _cancelListener = listener; }
		/// <summary>
		/// Always true here; Android returns false for a feature it does not support.
		/// </summary>
		public bool RequestWindowFeature(int featureId) { return true; }

		internal void EnsureCreated()
		{
			if (_created)
				return;
			_created = true;
			OnCreate(null);
		}

		public virtual void Show()
		{
			ActivityThread.RunOnMain(() =>
			{
				if (IsShowing)
					return;
				EnsureCreated();
				OnStart();
				IsShowing = true;
				lock (_showing)
					_showing.Add(this);
				var m = _context.Resources.DisplayMetrics;
				Window.DecorView.AttachAsRoot(m.WidthPixels, m.HeightPixels);
				ShowEvent?.Invoke(this, EventArgs.Empty);
			});
		}

		/// <summary>
		/// Hiding here removes the dialog from the showing list, detaches its views and runs
		/// OnStop. Android only makes the decor view gone and leaves the dialog started, so here a
		/// later Show runs OnStart again.
		/// </summary>
		public void Hide()
		{
			ActivityThread.RunOnMain(() =>
			{
				if (!IsShowing)
					return;
				Remove();
				_hidden = true;
			});
		}

		void Remove()
		{
			IsShowing = false;
			lock (_showing)
				_showing.Remove(this);
			Window.DecorView.DispatchAttached(false);
			OnStop();
		}

		public virtual void Dismiss()
		{
			ActivityThread.RunOnMain(() =>
			{
				// A hidden dialog is still shown to Android: dismissing it tells the listeners, once.
				bool wasShowing = IsShowing || _hidden;
				if (IsShowing)
					Remove();
				_hidden = false;
				if (wasShowing)
				{
					_dismissListener?.OnDismiss(this);
					DismissEvent?.Invoke(this, EventArgs.Empty);
				}
			});
		}

		/// <summary>
		/// The cancel listener and CancelEvent run at once, on every call. Android posts the cancel
		/// message and sends it only the first time.
		/// </summary>
		public virtual void Cancel()
		{
			_cancelListener?.OnCancel(this);
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}

		public virtual void OnBackPressed()
		{
			if (_cancelable)
				Cancel();
		}
	}

	/// <summary>What an alert dialog shows, kept by its builder.</summary>
	internal sealed class AlertParams
	{
		public string Title;
		public string Message;
		public View View;
		public int ViewLayout;
		public string[] Items;
		public Action<IDialogInterface, int> ItemHandler;
		public readonly Dictionary<int, Tuple<string, Action<IDialogInterface, int>>> Buttons = new Dictionary<int, Tuple<string, Action<IDialogInterface, int>>>();
		public bool Cancelable = true;
		public IDialogInterfaceOnDismissListener DismissListener;
		public IDialogInterfaceOnCancelListener CancelListener;

		/// <summary>A vertical layout: title, message, custom view, items, then the buttons.</summary>
		public void Build(Dialog dialog, Context context)
		{
			var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
			if (Title != null)
				root.AddView(new TextView(context) { Id = Android.Resource.Id.Title, Text = Title });
			if (Message != null)
				root.AddView(new TextView(context) { Id = Android.Resource.Id.Message, Text = Message });
			if (View != null)
				root.AddView(View);
			else if (ViewLayout != 0)
				LayoutInflater.From(context).Inflate(ViewLayout, root, true);
			if (Items != null)
			{
				var list = new LinearLayout(context) { Orientation = Orientation.Vertical, Id = Android.Resource.Id.List };
				for (int i = 0; i < Items.Length; i++)
				{
					int which = i;
					var item = new TextView(context) { Id = Android.Resource.Id.Text1, Text = Items[i] };
					item.Click += (s, e) => { ItemHandler?.Invoke(dialog, which); dialog.Dismiss(); };
					list.AddView(item);
				}
				root.AddView(list);
			}
			foreach (var which in new[] { DialogInterface.ButtonPositive, DialogInterface.ButtonNegative, DialogInterface.ButtonNeutral })
			{
				Tuple<string, Action<IDialogInterface, int>> button;
				if (!Buttons.TryGetValue(which, out button))
					continue;
				var id = which == DialogInterface.ButtonPositive ? Android.Resource.Id.Button1 : which == DialogInterface.ButtonNegative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3;
				var b = new Button(context) { Id = id, Text = button.Item1 };
				var handler = button.Item2;
				int w = which;
				b.Click += (s, e) => { handler?.Invoke(dialog, w); dialog.Dismiss(); };
				root.AddView(b);
			}
			dialog.SetContentView(root);
			dialog.SetCancelable(Cancelable);
			if (DismissListener != null)
				dialog.SetOnDismissListener(DismissListener);
			if (CancelListener != null)
				dialog.SetOnCancelListener(CancelListener);
		}

		public static Action<IDialogInterface, int> Wrap(EventHandler<DialogClickEventArgs> handler)
		{
			return handler == null ? (Action<IDialogInterface, int>)null : (d, w) => handler(d, new DialogClickEventArgs(w));
		}

		public static Action<IDialogInterface, int> Wrap(IDialogInterfaceOnClickListener listener)
		{
			return listener == null ? (Action<IDialogInterface, int>)null : (d, w) => listener.OnClick(d, w);
		}
	}

	public class AlertDialog : Dialog
	{
		internal readonly AlertParams P;

		protected AlertDialog(Context context) : base(context) { P = new AlertParams(); }
		internal AlertDialog(Context context, AlertParams p) : base(context) { P = p; }

		protected override void OnCreate(Bundle savedInstanceState) { P.Build(this, Context); }

		public override void SetTitle(Java.Lang.ICharSequence title) { base.SetTitle(title); P.Title = title?.ToString(); }
		public void SetMessage(string message) { P.Message = message; }
		public void SetMessage(Java.Lang.ICharSequence message) { P.Message = message?.ToString(); }
		public void SetView(View view) { P.View = view; }

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			P.Buttons[whichButton] = Tuple.Create(text, AlertParams.Wrap(handler));
		}

		/// <summary>
		/// Builds the content first, so a button is found even before Show. Android returns null
		/// until the dialog has been created.
		/// </summary>
		public Button GetButton(int whichButton)
		{
			EnsureCreated();
			var id = whichButton == DialogInterface.ButtonPositive ? Android.Resource.Id.Button1 : whichButton == DialogInterface.ButtonNegative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3;
			return FindViewById<Button>(id);
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			readonly AlertParams _p = new AlertParams();

			public Builder(Context context) { _context = context; }
			public Builder(Context context, int themeResId) : this(context) { }

			public Context Context { get { return _context; } }

			public Builder SetTitle(string title) { _p.Title = title; return this; }
			public Builder SetTitle(int titleId) { _p.Title = _context.GetString(titleId); return this; }
			public Builder SetTitle(Java.Lang.ICharSequence title) { _p.Title = title?.ToString(); return this; }
			public Builder SetMessage(string message) { _p.Message = message; return this; }
			public Builder SetMessage(int messageId) { _p.Message = _context.GetString(messageId); return this; }
			public Builder SetMessage(Java.Lang.ICharSequence message) { _p.Message = message?.ToString(); return this; }
			public Builder SetView(View view) { _p.View = view; return this; }
			public Builder SetView(int layoutResId) { _p.ViewLayout = layoutResId; return this; }
			/// <summary>
			/// The icon is ignored here; Android shows it beside the title.
			/// </summary>
			public Builder SetIcon(int iconId) { return this; }
			public Builder SetCancelable(bool cancelable) { _p.Cancelable = cancelable; return this; }
			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { _p.DismissListener = listener; return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { _p.CancelListener = listener; return this; }

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _p.Items = items; _p.ItemHandler = AlertParams.Wrap(handler); return this; }
			public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) { return SetItems(_context.Resources.GetStringArray(itemsId), handler); }

			Builder Button(int which, string text, Action<IDialogInterface, int> handler) { _p.Buttons[which] = Tuple.Create(text, handler); return this; }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogInterface.ButtonPositive, text, AlertParams.Wrap(handler)); }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetPositiveButton(_context.GetString(textId), handler); }
			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { return Button(DialogInterface.ButtonPositive, text, AlertParams.Wrap(listener)); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogInterface.ButtonNegative, text, AlertParams.Wrap(handler)); }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNegativeButton(_context.GetString(textId), handler); }
			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { return Button(DialogInterface.ButtonNegative, text, AlertParams.Wrap(listener)); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogInterface.ButtonNeutral, text, AlertParams.Wrap(handler)); }
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNeutralButton(_context.GetString(textId), handler); }

			public AlertDialog Create() { return new AlertDialog(_context, _p); }

			public AlertDialog Show()
			{
				var d = Create();
				d.Show();
				return d;
			}
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialogStyle Style { get; private set; }
		public void SetProgressStyle(ProgressDialogStyle style) { Style = style; }
		/// <summary>
		/// Both number formats are ignored here. No progress bar view is built, so Progress and Max
		/// are only stored.
		/// </summary>
		public void SetProgressNumberFormat(string format) { }
		public void SetProgressPercentFormat(Java.Text.NumberFormat format) { }

		public ProgressDialog(Context context) : base(context) { }
		public ProgressDialog(Context context, int theme) : base(context) { }

		public bool Indeterminate { get; set; } = true;
		public int Progress { get; set; }
		public int Max { get; set; } = 100;

		public new void SetMessage(string message)
		{
			base.SetMessage(message);
			var text = IsShowing ? FindViewById<TextView>(Android.Resource.Id.Message) : null;
			if (text != null)
				text.Text = message;
		}

		/// <summary>
		/// Leaves the dialog cancelable and Indeterminate true. Android's three-argument show
		/// passes indeterminate false and cancelable false.
		/// </summary>
		public static ProgressDialog Show(Context context, string title, string message)
		{
			var d = new ProgressDialog(context);
			d.SetTitle(title);
			d.SetMessage(message);
			d.Show();
			return d;
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var d = new ProgressDialog(context) { Indeterminate = indeterminate };
			d.SetTitle(title);
			d.SetMessage(message);
			d.SetCancelable(cancelable);
			d.Show();
			return d;
		}
	}
}
