using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

using evlaLio.Common;

namespace evlaLio.Logic
{
	/// <summary>
	/// Runs volume writes one at a time on a background task through a one-slot queue, so a burst
	/// of requests does not flood the aids.
	/// </summary>
	internal class VolumeWriteThrottler
	{
		Task _throttler;
		EventHandler<EventArgs> OnStopBackGroundProcessing;
		EventHandler<VolumeWriteEventArgs> OnVolumeWrite;

		class VolumeWriteEventArgs : EventArgs
		{
			public Action VolumeWriteAction;
			public VolumeWriteEventArgs(Action action)
			{
				VolumeWriteAction = action;
			}
		}

		internal VolumeWriteThrottler ()
		{
			// The consumer task starts at construction and subscribes its handlers only once it
			// runs, so writes attempted before then are dropped.
			_throttler = StartBackgroundProcessing ();
		}

		/// <summary>
		/// Never blocks; when the slot is already full the action is kept as the pending retry
		/// instead of being queued.
		/// </summary>
		internal void AttemptVolumeWrite(Action volumeWriteAction)
		{
			if (OnVolumeWrite != null) {
				Logger.Debug ("Firing OnVolumeWrite");
				OnVolumeWrite (this, new VolumeWriteEventArgs (volumeWriteAction));
			} else {
				Logger.Debug ("OnVolumeWrite is null");
			}
		}

		Task StartBackgroundProcessing()
		{
			return Task.Run (() => {			
				// The last action attempted.  This is initially 
				// an empty action, but if a failed Add is done,
				// we want to save the action for the next attempt
				// on the other side of process
				Action saveLastActionAttempted = new Action( () => { });
				// Capacity 1 makes TryAdd fail while one write is waiting, which is how newer
				// writes are held back.
				using (BlockingCollection<Action> queueAction = 
					new BlockingCollection<Action>(1)) {

					// Create subscriptions to events based upon the local lambda events
					// Since we won't be performing any actions against
					// this collection outside of the lambda events or global to this thread
					// we do not have to worry about thread safety in access to any variables
					// thusly we never lock this thread
					EventHandler<System.EventArgs> eventHandlerToStopAdding = (sender, e) => {
						Logger.Debug ("StopAdding was called");
						if (queueAction != null) {
							Logger.Debug ("queueAction is not null");
							queueAction.CompleteAdding ();
						}
					};
					OnStopBackGroundProcessing += eventHandlerToStopAdding;

					EventHandler<VolumeWriteEventArgs> addActionInTheProcess = (sender, e) => {
						Logger.Debug ("AddActionsToCollection");
						if (queueAction != null && !queueAction.IsAddingCompleted) {
							if (!queueAction.TryAdd (e.VolumeWriteAction)) {
								// save this action before forward
								// save it irrespective of whether it is null or not
								saveLastActionAttempted = e.VolumeWriteAction;
							} else {
								// The write just queued is newer than one saved before it.
								saveLastActionAttempted = new System.Action (() => { });
							}
						}
					};
					OnVolumeWrite += addActionInTheProcess;


					Action saveAction = null;

					// Exits after CompleteAdding has been called and the queue has drained.
					while (!queueAction.IsCompleted) {
						// We repeat this cycle until the 
						// collection has been written/completed
						// We are the consumer piece of the system
						// TryTake does not wait like Take.
						// Either the TryTake succeeds in taking
						// an element from the collection
						// or the TryTake fails, in which case we
						// attempt to retry a prior failed add.
						if (queueAction.TryTake (out saveAction)) {
							saveAction ();
						} else {
							// The pending action is run once and then replaced with a no-op, so it
							// cannot run twice.
							saveLastActionAttempted ();
							saveLastActionAttempted = new System.Action (() => { });
							// Take waits, TryTake does not.
							// I am perhaps weary that using Take
							// could make it where we cannot turn the stream
							// off if RF is not in range await forever.
							// Leaving it as a TryTake with a one item collection 
							// Ends up being a TryTake for each Add action attempt
							// which is an avg churn rate of about 1/sec or less
							if (queueAction.TryTake (out saveAction, Timeout.Infinite)) {
								saveAction ();
							}
						}
					}
					Logger.Debug ("About to call OnStopBackgroundProcessing");
					// Unsubscribing here means further AttemptVolumeWrite calls log that
					// OnVolumeWrite is null.
					OnStopBackGroundProcessing -= eventHandlerToStopAdding;
					OnVolumeWrite -= addActionInTheProcess;
				}//end task run
			});
		}//end start background processing

		internal void StopBackgroundProcessing()
		{
			if (OnStopBackGroundProcessing != null) {
				OnStopBackGroundProcessing (this, null);			
			}
		}
	}
}
