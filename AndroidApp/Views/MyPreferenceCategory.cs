/*
 * A preference category whose header title is recolored with the whitePure color resource after
 * the base binding. Every constructor only passes through to the base.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidApp.Views
{
	internal class MyPreferenceCategory : PreferenceCategory
	{
		/// <summary>
		/// Used by the runtime to wrap an existing Java object.
		/// </summary>
		protected MyPreferenceCategory(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public MyPreferenceCategory (Context context) : base (context)
		{
		}

		public MyPreferenceCategory (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public MyPreferenceCategory (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
		}

		public MyPreferenceCategory (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected override void OnBindView (View view)
		{
			// The base binds first so the title view is filled in before it is recolored.
			base.OnBindView (view);

			(view.FindViewById (Android.Resource.Id.Title) as TextView)
				.SetTextColor (Context.Resources.GetColor (Resource.Color.whitePure));
		}
	}
}
