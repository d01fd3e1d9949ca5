// Stands in for the text widgets of Android.Widget: TextView (keeps its text, hint, color and size and
// raises text change events), EditText, Button, CheckedTextView, and the checkable CompoundButton,
// CheckBox, Switch, RadioButton and RadioGroup (checked state and change events).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		string _text = "";
		readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { ReadAttributes(attrs as XmlAttributeSet); }
		/// <summary>
		/// defStyleRes is dropped here, unlike Android, which takes default attribute values from
		/// that style resource.
		/// </summary>
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		void ReadAttributes(XmlAttributeSet set)
		{
			if (set == null)
				return;
			var v = set.AndroidValue("text");
			if (v != null)
				_text = Resources.Resolve(v) ?? "";
			v = set.AndroidValue("hint");
			if (v != null)
				Hint = Resources.Resolve(v);
			v = set.AndroidValue("textSize");
			if (v != null)
				TextSize = Android.Content.Res.Resources.Shared.ParseDimension(v);
			// Only a literal #-color is read here; a color reference or a state list leaves the
			// default color, unlike Android, which resolves both.
			v = set.AndroidValue("textColor");
			if (v != null && v.StartsWith("#", StringComparison.Ordinal))
				CurrentTextColor = Color.ParseColor(v).ToArgb();
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}

		public interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}

		public enum BufferType { Normal, Spannable, Editable }

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;
		IOnEditorActionListener _editorListener;

		public virtual string Text
		{
			get { return _text; }
			set { SetTextInternal(value); }
		}

		public Java.Lang.ICharSequence TextFormatted
		{
			get { return this is EditText ? (Java.Lang.ICharSequence)new Editable(_text) : new Java.Lang.String(_text); }
			set { SetTextInternal(value?.ToString()); }
		}

		/// <summary>
		/// Each call wraps a copy of the text, so edits to the returned Editable never reach the
		/// view, unlike Android, which returns the view's own buffer.
		/// </summary>
		public IEditable EditableText { get { return new Editable(_text); } }

		/// <summary>Sets the text and raises the before/on/after text change events and watchers.</summary>
		void SetTextInternal(string value)
		{
			value = value ?? "";
			foreach (var f in _filters)
			{
				var filtered = f.FilterFormatted(new Java.Lang.String(value), 0, value.Length, new SpannableString(_text), 0, _text.Length);
				if (filtered != null)
					value = filtered.ToString();
			}
			var old = _text;
			var before = new Java.Lang.String(old);
			foreach (var w in _watchers.ToArray())
				w.BeforeTextChanged(before, 0, old.Length, value.Length);
			BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
			_text = value;
			var now = new Java.Lang.String(value);
			foreach (var w in _watchers.ToArray())
				w.OnTextChanged(now, 0, old.Length, value.Length);
			TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
			var editable = new Editable(value);
			foreach (var w in _watchers.ToArray())
				w.AfterTextChanged(editable);
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
		}

		public void SetText(string text, BufferType type) { Text = text; }
		public void SetText(Java.Lang.ICharSequence text, BufferType type) { TextFormatted = text; }
		public void SetText(int resid) { Text = Context.GetString(resid); }
		public void SetText(char[] text, int start, int len) { Text = new string(text, start, len); }
		/// <summary>
		/// Appending here replaces the whole text, so watchers see start 0, the old length removed
		/// and the new length added; Android's append reports only the appended range.
		/// </summary>
		public void Append(string text) { Text = _text + text; }
		public int Length() { return _text.Length; }

		public string Hint { get; set; }
		public Java.Lang.ICharSequence HintFormatted { get { return Hint == null ? null : new Java.Lang.String(Hint); } set { Hint = value?.ToString(); } }
		public void SetHint(int resid) { Hint = Context.GetString(resid); }

		public float TextSize { get; set; } = 14f * 3f;
		public void SetTextSize(ComplexUnitType unit, float size) { TextSize = TypedValue.ApplyDimension(unit, size, Context.Resources.DisplayMetrics); }
		public int CurrentTextColor { get; private set; } = unchecked((int)0xff000000);
		public void SetTextColor(Color color) { CurrentTextColor = color.ToArgb(); }
		/// <summary>
		/// Only the default color is kept here, unlike Android, which picks the color that matches
		/// the view's current state.
		/// </summary>
		public void SetTextColor(ColorStateList colors) { CurrentTextColor = colors.DefaultColor.ToArgb(); }
		/// <summary>
		/// The hint color is ignored here, while Android applies it to the hint.
		/// </summary>
		public void SetHintTextColor(Color color) { }
		public Typeface Typeface { get; set; }
		/// <summary>
		/// The style is ignored here; Android applies it, faking bold or italic when the typeface
		/// lacks them.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; }
		public void SetTypeface(Typeface tf) { Typeface = tf; }
		public GravityFlags Gravity { get; set; }
		public InputTypes InputType { get; set; }
		public ImeAction ImeOptions { get; set; }
		public TextUtils.TruncateAt Ellipsize { get; set; }
		/// <summary>
		/// Counts newline-separated pieces, so empty text gives 1; Android counts laid-out lines,
		/// wrapped ones included, and gives 0 before layout.
		/// </summary>
		public int LineCount { get { return _text.Split('\n').Length; } }
		public PaintFlags PaintFlags { get; set; }
		public Paint Paint { get; } = new Paint();
		/// <summary>
		/// These setters, down to SetLineSpacing, keep nothing here, while Android applies the line
		/// limits, text appearance, compound drawables, all-caps and line spacing.
		/// </summary>
		public void SetLines(int lines) { }
		public void SetMaxLines(int maxLines) { }
		public void SetSingleLine(bool singleLine) { }
		public void SetTextAppearance(int resId) { }
		public void SetTextAppearance(Context context, int resId) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		public void SetAllCaps(bool allCaps) { }
		public void SetLineSpacing(float add, float mult) { }

		IInputFilter[] _filters = new IInputFilter[0];

		public void SetFilters(IInputFilter[] filters) { _filters = filters ?? new IInputFilter[0]; }
		public IInputFilter[] GetFilters() { return _filters; }

		public void AddTextChangedListener(ITextWatcher watcher) { _watchers.Add(watcher); }
		public void RemoveTextChangedListener(ITextWatcher watcher) { _watchers.Remove(watcher); }
		public void SetOnEditorActionListener(IOnEditorActionListener l) { _editorListener = l; }

		/// <summary>The keyboard's action key (Done, Go...): the listener or handlers may take it.</summary>
		public void OnEditorAction(ImeAction actionCode)
		{
			if (_editorListener != null && _editorListener.OnEditorAction(this, actionCode, null))
				return;
			// When neither the listener nor a handler acts, nothing else happens here; when its
			// listener does not take the action, Android moves focus on Next and closes the
			// keyboard on Done.
			EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Focusable = true; }
		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int SelectionStart { get; private set; }
		public int SelectionEnd { get; private set; }
		/// <summary>
		/// There is no range check here; Android throws IndexOutOfBoundsException for an index
		/// outside the text.
		/// </summary>
		public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
		public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
		public void SelectAll() { SetSelection(0, Text.Length); }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Clickable = true; }
		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public interface ICheckable : IJavaObject
	{
		bool Checked { get; set; }
		void Toggle();
	}

	public class CheckedTextView : TextView, ICheckable
	{
		public CheckedTextView(Context context) : base(context) { }
		public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Checked { get; set; }
		public void Toggle() { Checked = !Checked; }
	}

	/// <summary>A button with a checked state; a click toggles it and raises CheckedChange.</summary>
	public abstract class CompoundButton : Button, ICheckable
	{
		bool _checked;
		bool _broadcasting;
		IOnCheckedChangeListener _listener;

		protected CompoundButton(Context context) : base(context) { }
		protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			var v = (attrs as XmlAttributeSet)?.AndroidValue("checked");
			if (v != null)
				_checked = v == "true";
		}
		protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
		protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		/// <summary>Raised to the radio group that holds the button.</summary>
		internal event EventHandler<CheckedChangeEventArgs> GroupCheckedChange;

		public virtual bool Checked
		{
			get { return _checked; }
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				if (_broadcasting)
					return;
				_broadcasting = true;
				try
				{
					_listener?.OnCheckedChanged(this, value);
					CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
					GroupCheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				}
				finally
				{
					_broadcasting = false;
				}
			}
		}

		public virtual void Toggle() { Checked = !Checked; }

		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) { _listener = listener; }

		/// <summary>A click toggles the button before the click handlers run.</summary>
		public override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			// This always returns true here, while Android returns the base click's result, which
			// is false when no click listener is set.
			return true;
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public string TextOn { get; set; }
		public string TextOff { get; set; }
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context) { }
		public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>A radio button is only checked by a click, not unchecked.</summary>
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public override void Toggle()
		{
			if (!Checked)
				base.Toggle();
		}
	}

	/// <summary>Holds radio buttons of which one at most is checked.</summary>
	public class RadioGroup : LinearLayout
	{
		int _checkedId = -1;
		bool _protect;
		IOnCheckedChangeListener _listener;

		public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var v = (attrs as XmlAttributeSet)?.AndroidValue("checkedButton");
			if (v != null)
				_checkedId = ResourceTable.ParseReference(v);
		}
		protected RadioGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(RadioGroup group, int checkedId);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; }
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public int CheckedRadioButtonId { get { return _checkedId; } }

		public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) { _listener = listener; }

		public override void OnViewAdded(View child)
		{
			base.OnViewAdded(child);
			if (child is RadioButton rb)
			{
				if (rb.Id == -1)
					rb.Id = GenerateViewId();
				if (rb.Checked)
				{
					_protect = true;
					if (_checkedId != -1)
						SetCheckedStateForView(_checkedId, false);
					_protect = false;
					SetCheckedId(rb.Id);
				}
				else if (rb.Id == _checkedId)
				{
					_protect = true;
					rb.Checked = true;
					_protect = false;
				}
				rb.GroupCheckedChange += ChildCheckedChange;
			}
		}

		public override void OnViewRemoved(View child)
		{
			if (child is RadioButton rb)
				rb.GroupCheckedChange -= ChildCheckedChange;
			base.OnViewRemoved(child);
		}

		void ChildCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (_protect)
				return;
			_protect = true;
			if (_checkedId != -1)
				SetCheckedStateForView(_checkedId, false);
			_protect = false;
			SetCheckedId(((View)sender).Id);
		}

		public void Check(int id)
		{
			if (id != -1 && id == _checkedId)
				return;
			if (_checkedId != -1)
				SetCheckedStateForView(_checkedId, false);
			if (id != -1)
				SetCheckedStateForView(id, true);
			SetCheckedId(id);
		}

		public void ClearCheck() { Check(-1); }

		void SetCheckedId(int id)
		{
			_checkedId = id;
			_listener?.OnCheckedChanged(this, id);
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
		}

		void SetCheckedStateForView(int viewId, bool isChecked)
		{
			if (FindViewById(viewId) is RadioButton rb)
			{
				var was = _protect;
				_protect = true;
				rb.Checked = isChecked;
				_protect = was;
			}
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		Previous = 7
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2
	}

	/// <summary>The soft keyboard: there is none on the stand-in, so it never shows.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { return false; }
		public bool ShowSoftInput(View view, ShowFlags flags) { return false; }
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
		public bool IsActive { get { return false; } }
	}
}
