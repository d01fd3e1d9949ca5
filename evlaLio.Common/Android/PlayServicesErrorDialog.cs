/*
 * DialogFragment that shows a Dialog built elsewhere. Callers pass it in with SetDialog before the
 * fragment is shown, and OnCreateDialog hands back that same instance.
 */
using Android.App;
using Android.OS;

namespace evlaLio.Common.Android
{
    public class PlayServicesErrorDialog : DialogFragment
    {
        public const int ConnectionFailureResolutionRequest = 9000;
        private Dialog _dialog;

        public PlayServicesErrorDialog()
        {
            _dialog = null;
        }

        public void SetDialog(Dialog dialog)
        {
            _dialog = dialog;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return _dialog;
        }
    }
}
