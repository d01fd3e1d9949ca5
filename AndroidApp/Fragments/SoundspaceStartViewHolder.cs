/*
 * Binds the soundspace start card in the personalize list. A tap on a collapsed header expands the
 * card body, hides the caret and reports the position through the click callback, while Contract
 * collapses it. Initialization and data updates go to the embedded SoundspaceStart view, and the
 * background and foreground calls do nothing here.
 */
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using AndroidApp.Views;

using evlaLio.Common;


namespace AndroidApp.Fragments
{
    public class SoundspaceStartViewHolder : RecyclerView.ViewHolder, IPersonalizeView
    {
        bool isExpanded = true;
		ImageView caret;
        RelativeLayout header;
        IPersonalizeClicked clickedCallback;
		SoundspaceStart soundSpaceStartView;

        public SoundspaceStartViewHolder(View itemView, IPersonalizeClicked callback) : base(itemView)
		{
			clickedCallback = callback;
			caret = itemView.FindViewById<ImageView>(Resource.Id.CaretRight);
			// Looks up the header by the HeaderNoiseManagement id, so the start card layout must
			// contain a view with that id.
			header = itemView.FindViewById<RelativeLayout>(Resource.Id.HeaderNoiseManagement);
			soundSpaceStartView = itemView.FindViewById<SoundspaceStart>(Resource.Id.SoundspaceStartUI);
			header.Click += TitleOnClick;
		}

        public void InitializeSoundspaceUI(SoundspaceData data)
        {
            soundSpaceStartView.InitializeSoundspaceStartUI(data);
        }

		void TitleOnClick(object sender, System.EventArgs eventArgs)
		{
			if (!IsExpanded)
			{
				caret.Visibility = ViewStates.Invisible;
				soundSpaceStartView.Visibility = ViewStates.Visible;
				isExpanded = true;
				clickedCallback.Clicked(AdapterPosition);
			}
		}

		public bool IsExpanded
		{
			get
			{
				return this.isExpanded;
			}
		}

		public void Contract()
		{
			if (soundSpaceStartView != null)
			{
				caret.Visibility = ViewStates.Visible;
				this.isExpanded = false;
				soundSpaceStartView.Visibility = ViewStates.Gone;
			}
		}

        public void HandleDataUpdated()
        {
			soundSpaceStartView.HandleDataUpdated();
        }

		public void HandleBackgrounded()
		{
		}

		public void HandleForegrounded()
		{
		}
    }
}
