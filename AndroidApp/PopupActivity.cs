/*
 * Provides a dialog-style base activity with an icon, a title, a message and a row of buttons.
 * Subclasses supply the button labels, whether Back may close the popup, and what a click does.
 * OnCreate builds one button per label, and a click maps the button's text back to its index
 * before asking the subclass whether to finish. SetInfo works only after base OnCreate has found
 * the text views.
 */
using System;
using Android.App;
using Android.Widget;
using System.Collections.Generic;

namespace AndroidApp
{
	[Activity()]
	public abstract class PopupActivity : Activity
	{
        protected TextView TitleTextView;
        protected TextView MessageTextView;
		private List<string> _buttons;
		private LinearLayout _buttonContainer;

		protected abstract bool IsCancelable();
		protected abstract List<string> ButtonText();
		protected abstract bool OnButtonClick(int index);
		
		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);

			RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
			// Taps outside the dialog never close it; only Back, when cancelable, or a button can.
			SetFinishOnTouchOutside(false);

			SetContentView(Resource.Layout.LayoutPopupActivity);

			var imageView = FindViewById<ImageView>(Resource.Id.firmwareupgradepopupicon);
			imageView.SetImageResource(UIConstants.ApplicationIcon);

            TitleTextView = FindViewById<TextView>(Resource.Id.firmwareupgradetitle);
			MessageTextView = FindViewById<TextView>(Resource.Id.firmwareupgrademessage);

			_buttonContainer = FindViewById<LinearLayout>(Resource.Id.firmwareupgradebuttoncontainer);

		    _buttons = ButtonText();
            foreach (var text in _buttons)
            {
                var button = GenerateButton(text);
                _buttonContainer.AddView(button);
            }
        }

        public override void OnBackPressed()
        {
            if (IsCancelable())
            {
                this.Finish();
            }
        }

        private Button GenerateButton(string title)
        {
			var button = new Button(this)
			{
				Text = title
			};

			// Zero width with weight 1 makes the buttons share the row equally, so two buttons
			// each take half.
			var buttonLayoutParams = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 1.0f);
			buttonLayoutParams.SetMargins(8, 0, 8, 0);
			button.LayoutParameters = buttonLayoutParams;
			button.SetBackgroundResource(Resource.Color.bluebutton);
			button.SetTextColor(Resources.GetColor(Resource.Color.white));
			button.Click += HandleClick;

			return button;
        }

		void HandleClick(object sender, EventArgs e)
		{

			// Buttons are found by their text, so if two labels are equal, both report the first
			// one's index.
			var index = _buttons.FindIndex(x => x == ((Button)sender).Text);
			if (OnButtonClick(index))
			{
				this.Finish();
			}
        }

		protected void SetInfo(string title, string message) 
		{
			TitleTextView.Text = title;
			MessageTextView.Text = message;
        }
	}
}
