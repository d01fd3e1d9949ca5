/*
 * Switches the aids to a region's memory on entry and back on exit, through the automatic memory
 * change processor. RegionEntered sets ChangeAction and hands the change to the processor, which
 * runs it now or later by priority; RegionLeft sets RevertAction and asks the processor to revert.
 * While active, a handler on ActiveMemoryChanged drops the change from the processor if the user
 * picks another memory.
 */
using System;
using System.Collections.Concurrent;

using evlaLio.Common;
using Logger = evlaLio.Common.Logger;

namespace evlaLio.Logic
{
	public class MemoryFencingStrategy : ICommonLocationStrategy, IDisposable, IChangeMemoriesAutomatically
	{
		public MemoryFencingStrategy(IBringTheGeoAidsToTheParty dispenser)
		{
			_dispenser = dispenser;
		}

		#region Interface

		public virtual void RegionEntered(string regionID)
		{
			ChangeAction = () =>
			{
				// The region ID is the memory index as text; a non-numeric ID makes int.Parse
				// throw when the action runs.
				int memoryIndex = int.Parse(regionID);
				Common.Logger.Debug("MemoryFencingStrategy.RegionEntered, switching memory to index " + memoryIndex);

				if (_dispenser.GetMemoryProvider() != null && 
					_dispenser.GetMemoryProvider().ActiveMemory != null &&
					(_dispenser.GetMemoryProvider().ActiveMemory.MemoryIndex != memoryIndex)) {
					// Skipped when the active memory already has this index, but the override
					// handler is still attached.
					_dispenser.EnteredMemoryArea (memoryIndex);
				}
				
				// Detaching first keeps repeated entries from stacking handlers, each of which
				// would test a different index.
				_dispenser.ActiveMemoryChanged -= _activeMemoryChangeHandler;
				WireUpActiveMemoryChangeHandlerToDetectUserOverrides(memoryIndex);
				return true;
			};
			AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually(this);
		}

		public const string KEY_REGION_LEFT_ID = "com.zenrovio.xf.memoryfencing.regionid";

		public virtual void RegionLeft(string regionID)
		{
			// Override detection stops on leaving even if the change was never active.
			_dispenser.ActiveMemoryChanged -= _activeMemoryChangeHandler;

			RevertAction = (applyMemoryChange) =>
				{
					var notificationKey = Common.Constants.RegionLeftEvent;
					var notificationValue = new System.Collections.Generic.Dictionary<string, string>
					{
						{ KEY_REGION_LEFT_ID, regionID}
					};
					NotificationProvider.PostInternalNotification(notificationKey, notificationValue);
					NotificationProvider.ClearLocalNotifications();

					// The region-left notification is posted before this check, so it goes out
					// even when no memory can be written.
					if (_dispenser == null || _dispenser.GetMemoryProvider() == null || _dispenser.ActiveSide == FittingSide.None) 
					{
						return;
					}

					// The processor passes false when another queued change is about to be
					// applied, so the normal memory is written only when nothing else is waiting.
					if(!applyMemoryChange) {
						return;
					}

					// Writes the normal memory only when the active professional memory is not
					// already index 0.
					if (_dispenser.GetMemoryProvider().ActiveProfessionalMemory.MemoryIndex != 0)
					{
						Logger.Debug ("in MemoryFencingStrategy.RegionLeft, writing memory index 0 to all aids");
						_dispenser.WriteActiveMemoryToAllPeripherals(Constants.NormalMemoryIndex, true);
					}
				};

			AutomaticMemoryChangeProcessor.RevertMemoryChange(this);
		}

		public void Dispose()
		{
		}

		public void RegionMonitoringFailed()
		{
		}

		#endregion

		#region Fields

		protected IBringTheGeoAidsToTheParty _dispenser;
		protected EventHandler<SideEventArgs> _activeMemoryChangeHandler;

		#endregion

		#region Members From IChangeMemoriesAutomatically

		/// <summary>
		/// Virtual so a subclass can take a higher-priority slot, as the beacon strategy does.
		/// </summary>
		public virtual int MemoryChangePriority { 
			get {
				return AutomaticMemoryChangePriority.GeofencePriority;
			}
		}

		/// <summary>
		/// Set by the processor and by Remove; the override handler acts only while it is true.
		/// </summary>
		public bool IsActive { get; set; }
		public Func<bool> ChangeAction { get; private set; }
		public Action<bool> RevertAction { get; private set; }

		#endregion

		protected virtual void WireUpActiveMemoryChangeHandlerToDetectUserOverrides(int memoryIndex)
		{
			_activeMemoryChangeHandler = (sender, args) =>
			{
				if (_dispenser.GetAid(args.Side.ToFS()).ActiveMemory != null && 
					_dispenser.GetAid(args.Side.ToFS()).ActiveMemory.MemoryIndex != memoryIndex && 
					this.IsActive && !_dispenser.IsTheCurrentMemoryDifferentPerSide())
				{
					// the user overrode the memory while we were in an area 
					// deactivate memory fencing and remove it 
					// owner will remove us from hearing aid instances.
					evlaLio.Common.Logger.Debug("user override of memory while we are in a geo-tagged region, deactivate and remove MemoryFencingStrategy");
					// Remove clears the slot without calling RevertAction, so the user's chosen
					// memory is kept.
					AutomaticMemoryChangeProcessor.Remove(this);
				}
			};
			_dispenser.ActiveMemoryChanged += _activeMemoryChangeHandler;
		}
	}
}
