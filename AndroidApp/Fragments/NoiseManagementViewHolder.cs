/*
 * Binds one noise management card in the personalize list. Tapping a collapsed header shows the
 * card body, hides the caret and reports the adapter position to the click callback; the adapter
 * then contracts the other cards on rebind. Data, background and foreground calls go straight to
 * the embedded NoiseManagement view.
 */
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using AndroidApp.Views;


using evlaLio.Common;

namespace AndroidApp.Fragments
{
    public class NoiseManagementViewHolder : RecyclerView.ViewHolder, IPersonalizeView
    {
        /// <summary>
        /// Starts true, so a fresh holder counts as expanded until the adapter calls Contract on
        /// it.
        /// </summary>
        bool isExpanded = true;
        ImageView caret;
        RelativeLayout header;
        NoiseManagement noiseManagementView;
        IPersonalizeClicked clickedCallback;


		public bool IsExpanded
		{
			get
			{
				return this.isExpanded;
			}
		}

		public NoiseManagementViewHolder(View itemView, IPersonalizeClicked callback) : base(itemView)
        {
            clickedCallback = callback;
			header = itemView.FindViewById<RelativeLayout>(Resource.Id.HeaderNoiseManagement);
			caret = itemView.FindViewById<ImageView>(Resource.Id.CaretRight);
			noiseManagementView = itemView.FindViewById<NoiseManagement>(Resource.Id.NoiseManagement);
			header.Click += TitleOnClick;
        }

        void TitleOnClick(object sender, System.EventArgs eventArgs)
        {
            // Taps on an already expanded header are ignored, so the callback fires only when the
            // card goes from collapsed to expanded.
            if(!IsExpanded)
            {
				noiseManagementView.Visibility = ViewStates.Visible;
				caret.Visibility = ViewStates.Invisible;
				isExpanded = true;
                clickedCallback.Clicked(AdapterPosition);
            }
        }

		public void Contract()
		{
			if (noiseManagementView != null)
			{
				this.isExpanded = false;
				caret.Visibility = ViewStates.Visible;
				noiseManagementView.Visibility = ViewStates.Gone;
			}
		}
            
		public void InitializeNoiseManagementUI(NoiseManagementData data, bool onScreen)
		{
			noiseManagementView.InitializeNoiseManagementUI(data, onScreen);
        }

        public void HandleDataUpdated()
        {
			noiseManagementView.HandleDataUpdated();
        }

		public void HandleBackgrounded()
		{
			noiseManagementView.HandleBackgrounded();
		}

		public void HandleForegrounded()
		{
			noiseManagementView.HandleForegrounded();
		}
    }
}
