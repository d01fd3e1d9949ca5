using Android.OS;
using Android.Support.V4.App;
using Android.Content;
using Android.Widget;

using System;
using System.Threading.Tasks;

using AndroidApp.Activities;
using Android.Graphics;


namespace AndroidApp.Fragments
{
    /// <summary>
    /// Headless fragment that runs one async job and hands the result to the attached activity. If
    /// the job ends while detached, the result is kept and delivered on the next attach.
    /// </summary>
    public class BackgroundWorkTaskFragment<T> : Fragment
    {
        T backgroundWorkResult;
        bool noiseManagementWriteCompleteWhileDetached; //Having issues with the fragment detaching and we don't get the callback without this.
        IOnBackgroundWorkCompleteListener<T> listener;


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Retained so the result and the pending flag survive configuration changes such as
            // rotation.
            RetainInstance = true;
        }

        public override void OnDetach()
        {
            // With no listener, a completion while detached takes the deferred path in
            // StartBackgroundWork.
            this.listener = null;
            base.OnDetach();
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // The hosting context must implement IOnBackgroundWorkCompleteListener<T>, or this
            // cast throws.
            listener = (IOnBackgroundWorkCompleteListener<T>)context;

            //Confirming that when the fragment re-attaches we still get
            //a response from the BLE device that the write has completed
            //and we didn't witness the event due to the fragment detaching.
            if(noiseManagementWriteCompleteWhileDetached)
            {
                noiseManagementWriteCompleteWhileDetached = false;
                listener.OnBackgroundWorkComplete(backgroundWorkResult);
            }
        }

        public async Task<T> StartBackgroundWork(Func<Task<T>> backgroundTask)
        {
            await Task.Run(() => { return backgroundWorkResult = backgroundTask().Result; });
            if (this.listener != null)
            {
                listener.OnBackgroundWorkComplete(backgroundWorkResult);
            }
            else
            {
                // There was no listener at completion, so OnAttach delivers the stored result
                // later, once.
                noiseManagementWriteCompleteWhileDetached = true;
            }
            
            return backgroundWorkResult;
        }

        public T GetResult()
        {
            return backgroundWorkResult;
        }
    }
}
