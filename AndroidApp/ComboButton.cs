/*
 * A LinearLayout that inflates a label-plus-button layout into itself and raises one ButtonClicked
 * event when either the button or the whole row is tapped. The two texts come from the code
 * constructor, or from the combobutton styled attributes when the control is inflated from XML.
 */
using System;
using System.Text;

using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Common;

namespace AndroidApp
{
	public class ComboButton: LinearLayout
	{
		private string _textViewText;
		private string _buttonText;

		#region constructors

		public ComboButton(Context context, string textViewText, string buttonText) : base(context)
		{
			_textViewText = textViewText;
			_buttonText = buttonText;
			Initialize(null);
		}

		public ComboButton(Context context, IAttributeSet attrs) : base(context, attrs) 
		{
			Initialize(attrs);
		}

		public ComboButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) 
		{
			Initialize(attrs);
		}

		#endregion

		public event EventHandler ButtonClicked;

		private void Initialize (IAttributeSet attrs)
		{
			if (attrs != null) 
			{
				// Index 0 fills the label and index 1 the button. Recycle sits in finally so the
				// array is returned even if reading throws.
				TypedArray a = Context.Theme.ObtainStyledAttributes (attrs, Resource.Styleable.combobutton, 0, 0);
				try 
				{
					_textViewText = a.GetString(0);
					_buttonText = a.GetString(1);
				}
				finally 
				{
					a.Recycle();
				}
			}

			// Passing this as the root attaches the inflated children to this layout, so the
			// FindViewById calls below must come after it.
			View.Inflate(Context, Resource.Layout.setupconfirm_list_combobutton, this);

			FindViewById<TextView>(Resource.Id.TextView).Text = _textViewText;
			var button = FindViewById<Button>(Resource.Id.Button);
			button.Text = _buttonText;
			// Both this handler and the row's own Click pass the ComboButton as sender, so
			// subscribers cannot tell which one was tapped.
			button.Click += (sender, e) =>
				{
					ButtonClicked.SafeInvoke(this, EventArgs.Empty);
				};
			Clickable = true;
			Click += (sender, e) => ButtonClicked.SafeInvoke(this, EventArgs.Empty);
		}
	}
}
