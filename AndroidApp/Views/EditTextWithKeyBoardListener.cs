/*
 * An EditText that raises KeyBackPressed when the Back key arrives before the input method handles
 * it, and still lets the key go on to the keyboard and normal handling.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidApp.Views
{
    public class EditTextWithKeyBoardListener : EditText
    {
        public EditTextWithKeyBoardListener(Context context) : base(context)
        {
        }

        public EditTextWithKeyBoardListener(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditTextWithKeyBoardListener(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public EditTextWithKeyBoardListener(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected EditTextWithKeyBoardListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

         
        /// <summary>
        /// Runs before the input method sees the key. The test is on e.KeyCode, not the keyCode
        /// argument. Returning false leaves the Back event unconsumed, so it still reaches the
        /// keyboard after subscribers have run.
        /// </summary>
        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                HandleKeyBackPressed();
                return false;
            }
            return base.OnKeyPreIme(keyCode, e);
        }

        public event EventHandler<EventArgs> KeyBackPressed;

        private void HandleKeyBackPressed()
        {
            KeyBackPressed(this, new EventArgs());
        }

    }
}
