/*
 * Switches connected aids to the configured phone autostream memory while a call is active and
 * back afterwards, and plays the phone indicator tone. CallStarted records the active memory index
 * and hands a ChangeAction to AutomaticMemoryChangeProcessor; CallEnded hands it a RevertAction
 * that restores that index. After a switch, an ActiveMemoryChanged handler watches for the user
 * picking another memory and then removes this strategy from the processor.
 */
using System;
using evlaLio.Common;
using evlaLio.Audiology;
using evlaLio.Data;

namespace evlaLio.Logic.Android
{
	/// <summary>
	/// Phone memory strategy to switch hearing setting during Phone Call
	/// </summary>
	public class PhoneMemoryStrategy : IDisposable, IChangeMemoriesAutomatically
	{
		protected IFittingDispenser _dispenser;
		protected EventHandler<SideEventArgs> _activeMemoryChangeHandler;

		public PhoneMemoryStrategy (IFittingDispenser dispenser)
		{
			_dispenser = dispenser;
			
		}

		internal void PlayPhoneTone (bool playRepeat = false)
		{
			// Tones are skipped silently until custom memories are ready to write, and tone
			// failures are logged and swallowed so they don't reach the caller.
			if (!_dispenser.CustomMemoriesReadyToWrite) {
				return;
			}
			try {
				_dispenser.PlayTone (IndicatorTone.Phone, playRepeat);
			} catch (Exception ex) {
				Logger.Debug ("PhoneMemoryStrategy.PlayPhoneTone: Exception : " + ex.Message + ex.StackTrace);
			}
		}


		/// <summary>
		/// RevertAction reads this lazily, so it holds the index from the latest CallStarted that
		/// passed its checks. For example, with memory 2 active at pickup and phone memory 4, 2 is
		/// written back after the call unless 2 is already active.
		/// </summary>
		int _savedMemoryIndexBeforePhoneCall;

		internal void CallStarted ()
		{
			if (!_dispenser.AreMemoriesLoadedForConnectedAids) {
				return; 
			}
			var phoneMemoryData = AutostreamMemoryAccess.GetAutostreamMemory (AutomaticMemoryType.PhoneAutostreaming);
			if (null == phoneMemoryData)
				return;
			// The action is built now but run by the processor, and it captures the memory data
			// read here.
			ChangeAction = () => {
				int targetMemoryIndex = phoneMemoryData.MemoryIndex;
				Logger.Debug ("PhoneMemoryStrategy.RegionEntered, switching memory to index " + targetMemoryIndex.ToString ());
				_dispenser.EnteredMemoryArea (targetMemoryIndex);
				// Detaching before wiring a new handler keeps one override handler per switch.
				_dispenser.ActiveMemoryChanged -= _activeMemoryChangeHandler;
				WireUpActiveMemoryChangeHandlerToDetectUserOverrides (targetMemoryIndex);
				return true;
			};
			_savedMemoryIndexBeforePhoneCall = _dispenser.GetMemoryProvider ().ActiveMemory.MemoryIndex;
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually (this);
		}

		internal void CallEnded ()
		{
			if (null == _dispenser) {
				return;
			}
			// Detached at once so the memory change made by the revert is not read as a user
			// override.
			_dispenser.ActiveMemoryChanged -= _activeMemoryChangeHandler;
			RevertAction = delegate (bool applyMemoryChange) {
				// The revert does nothing when no aid side is active or the caller passes false.
				if (null == _dispenser || null == _dispenser.GetMemoryProvider () || _dispenser.ActiveSide == FittingSide.None) {
					return;
				}
				if (!applyMemoryChange) {
					return;
				}
				if (_dispenser.GetMemoryProvider ().ActiveMemory.MemoryIndex != _savedMemoryIndexBeforePhoneCall) {
					Logger.Debug ("in PhoneMemoryStrategy.RegionLeft, writing memory index 0 to all aids");
					_dispenser.WriteActiveMemoryToAllPeripherals (_savedMemoryIndexBeforePhoneCall);
				}
			};
			AutomaticMemoryChangeProcessor.RevertMemoryChange (this);
		}

		public virtual int MemoryChangePriority {
			get { return AutomaticMemoryChangePriority.AutoStreamPriority; }
		}

		public bool IsActive {
			get;
			set;
		}

		public Func<bool> ChangeAction {
			get;
			private set;
		}

		public Action<bool> RevertAction {
			get;
			private set;
		}

		/// <summary>
		/// Removes this strategy when an aid reports a memory other than the target while the
		/// strategy is active and both sides agree, so a single-side mismatch is not taken as an
		/// override.
		/// </summary>
		protected virtual void WireUpActiveMemoryChangeHandlerToDetectUserOverrides (int memoryIndex)
		{
			_activeMemoryChangeHandler = (object sender, SideEventArgs args) => {
				var memoryData = _dispenser.GetAid (args.Side.ToFS ()).ActiveMemory;
				if (memoryData.MemoryIndex != memoryIndex && IsActive && !_dispenser.IsTheCurrentMemoryDifferentPerSide ()) {
					Logger.Debug ("user override of memory while we are in a geo-tagged region, deactivate and remove MemoryFencingStrategy");
					AutomaticMemoryChangeProcessor.Remove (this);
				}
			};
			_dispenser.ActiveMemoryChanged += _activeMemoryChangeHandler;
		}

		public void Dispose ()
		{
			if (null != _dispenser) {
				_dispenser.ActiveMemoryChanged -= _activeMemoryChangeHandler;
				
			}
		}
	}
}
