/*
 * Compound view that inflates its own layout and shows either a connected image or an
 * indeterminate spinner, switched by SetConnectionStatus so that one is visible while the other is
 * hidden.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidApp
{
    public class ConnectionIndicator : FrameLayout
    {
        private ImageView _connectedImage;
        private ProgressBar _connectingIndicator;

        public ConnectionIndicator(Context context) : base(context)
        {
            Initialize();
        }

        public ConnectionIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ConnectionIndicator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Every constructor runs this. The layout must contain both ids, or FindViewById yields
        /// null and the next line fails. The spinner's drawable is tinted with the grey colour
        /// resource in Multiply mode, and the image starts hidden.
        /// </summary>
        void Initialize()
        {
            View.Inflate(Context, Resource.Layout.component_connection_indicator, this);

            _connectedImage = FindViewById<ImageView>(Resource.Id.connection_indicator_image);
            _connectingIndicator = FindViewById<ProgressBar>(Resource.Id.connection_indicator_pb);
            _connectingIndicator.Indeterminate = true;
            _connectingIndicator.IndeterminateDrawable.SetColorFilter(this.Resources.GetColor(Resource.Color.zenroviogrey), PorterDuff.Mode.Multiply);

            _connectedImage.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Invisible rather than Gone keeps both children taking up their space, so the frame keeps
        /// its size when the state flips.
        /// </summary>
        public void SetConnectionStatus(bool isConnected)
        {
            if (isConnected)
            {
                _connectedImage.Visibility = ViewStates.Visible;
                _connectingIndicator.Visibility = ViewStates.Invisible;
            }
            else
            {
                _connectingIndicator.Visibility = ViewStates.Visible;
                _connectedImage.Visibility = ViewStates.Invisible;
            }
        }
    }
}
