/*
 * Persists and queries geo-tagged memories for one device serial number. Every call is routed to
 * either CouchbaseDatabase or MemoryDatabase according to the UseCouchbaseOptions default, which
 * is read afresh on each call. Writes that change memories raise MemoryEdited, and some of them
 * also post an internal notification, while car and default flags are announced through their own
 * events. AddMemory relies on GetMemory to reject a repeated MemoryIndex, and SaveMemory keeps
 * autostream entries' names in step with the saved memory.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Locations;

using evlaLio.Common;
namespace evlaLio.Data
{
	public class GeoMemoryStore : IMemoryStore
	{
		/// <summary>
		/// Serial number given at construction; it scopes lookups and car-memory changes and is
		/// stamped onto every added memory.
		/// </summary>
		private string _serialNumber;
		/// <summary>
		/// Posted through NotificationProvider after user-created saves and adds and after deletes,
		/// but only when MemoryEdited also has a subscriber.
		/// </summary>
		public const string MemoryEditedNotificationKey = "MemoryEditedNotification";

		public event EventHandler MemoryEdited;

		/// <summary>
		/// Highest SortOrder across all stored memories, read through GetAllMemories with no serial
		/// filter, or 5 when there are none; for sort orders 2, 7 and 4 it yields 7.
		/// </summary>
		public int MaxSortOrder
		{
			get
			{
				IEnumerable<GeoMemory> memories = null;
				if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions)) {
					memories = CouchbaseDatabase.GetAllMemories();
				} else {
					memories = MemoryDatabase.GetAllMemories();
				}
				if (memories == null || memories.Count() == 0)
				{
					return 5; // Default value when none exist.
				}
				return memories.Max(m => m.SortOrder);
			}
		}

		public GeoMemoryStore(string aidSerialNumber)
		{
			_serialNumber = aidSerialNumber;
		}

		public List<IGeoMemory> GetUserMemories()
		{
			// The store's results are cast to the interface and copied into a new list, so callers
			// get a List<IGeoMemory> whichever store answered.
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions)) {
				return CouchbaseDatabase.GetUserMemories(_serialNumber).Cast<IGeoMemory>().ToList();
			} else {
				return MemoryDatabase.GetUserMemories(_serialNumber).Cast<IGeoMemory>().ToList();
			}
		}

		public List<IGeoMemory> GetProfessionalMemories()
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions)) {
				return CouchbaseDatabase.GetProfessionalMemories(_serialNumber).Cast<IGeoMemory>().ToList();
			} else {
				return MemoryDatabase.GetProfessionalMemories(_serialNumber).Cast<IGeoMemory>().ToList();
			}
		}

		/// <summary>
		/// The event, the internal notification and the autostream sync run only when a
		/// MemoryEdited subscriber exists and the memory is user-created.
		/// </summary>
		public void SaveMemory(IGeoMemory memory)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.SaveGeoMemory(memory as GeoMemory);
			}
			else
			{
				MemoryDatabase.SaveItem<GeoMemory>(memory as GeoMemory);
			}
			if (MemoryEdited != null && memory.IsUserCreated)
			{
				MemoryEdited(memory as GeoMemory, EventArgs.Empty);
				NotificationProvider.PostInternalNotification (MemoryEditedNotificationKey);

				// Both autostream slots are checked because either may point at this MemoryIndex
				// and must show the new name.
				UpdateAutostreamMemory(memory, AutomaticMemoryType.Other);
				UpdateAutostreamMemory(memory, AutomaticMemoryType.Phone);
			}
		}

		/// <summary>
		/// Renames the autostream entry of the given type only when it exists and refers to the
		/// same MemoryIndex; otherwise nothing is written.
		/// </summary>
		private void UpdateAutostreamMemory(IGeoMemory memory, AutomaticMemoryType memoryType)
		{
			IAutostreamMemoryData autostreamMemory = AutostreamMemoryAccess.GetAutostreamMemory(memoryType);
			if (autostreamMemory != null && autostreamMemory.MemoryIndex == memory.MemoryIndex)
			{
				autostreamMemory.MemoryName = memory.Name;
				AutostreamMemoryAccess.UpdateAutostreamMemory(autostreamMemory);
			}
		}

		public void SetAllCustomsToNotOnHearingAid()
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.SetAllCustomsToNotOnHearingAid();
			}
			else
			{
				MemoryDatabase.SetAllCustomsToNotOnHearingAid();
			}
			// MemoryEdited is raised with a null sender here, so handlers cannot assume a memory
			// object; no internal notification is posted.
			if (MemoryEdited != null)
			{
				MemoryEdited(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Id is reset to 0 and the serial number stamped before the duplicate check, so these
		/// changes stay on the caller's object even when the add is refused.
		/// </summary>
		public IGeoMemory AddMemory(IGeoMemory memory)
		{
			(memory as GeoMemory).Id = 0;
			(memory as GeoMemory).HASerialNumber = _serialNumber;
			GeoMemory geoMemory = memory as GeoMemory;

			// GetMemory gives null when this serial number has no memory with the index;
			// SingleOrDefault would throw if more than one already existed.
			if (GetMemory(memory.MemoryIndex) != null)
			{
				throw new Exception("Attempting to add a memory with an existing MemoryID for this aid.");
			}
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.SaveGeoMemory(memory as GeoMemory);
			}
			else
			{
				MemoryDatabase.SaveItem<GeoMemory>(memory as GeoMemory);
			}
			if (geoMemory.IsUserCreated && MemoryEdited != null)
			{
				MemoryEdited(memory as GeoMemory, EventArgs.Empty);
				NotificationProvider.PostInternalNotification (MemoryEditedNotificationKey);
			}
			return geoMemory;
		}

		/// <summary>
		/// Removes every stored record with the same MemoryIndex, read through GetAllMemories
		/// without a serial filter; Couchbase records are deleted by DocumentId, the other store's
		/// by Id. MemoryEdited fires even when nothing matched.
		/// </summary>
		public void DeleteMemory(IGeoMemory memory)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.GetAllMemories().Where(m => m.MemoryIndex == memory.MemoryIndex)
												 .ToList().ForEach(dbMem =>
				{
					CouchbaseDatabase.DeleteItem<GeoMemory>(dbMem.DocumentId);
				});
			}
			else
			{
				MemoryDatabase.GetAllMemories().Where(m => m.MemoryIndex == memory.MemoryIndex)
											 .ToList().ForEach(dbMem =>
				{
					MemoryDatabase.DeleteItem<GeoMemory>(dbMem.Id);
				});
			}
			if (MemoryEdited != null)
			{
				MemoryEdited(memory, EventArgs.Empty);
																NotificationProvider.PostInternalNotification (MemoryEditedNotificationKey);
			}

		}

		public IGeoMemory GetMemory(int memoryID)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				return CouchbaseDatabase.GetMemory(_serialNumber).SingleOrDefault(aid => aid.MemoryIndex == memoryID);
			}
			else
			{
				return MemoryDatabase.GetMemory(_serialNumber).SingleOrDefault(aid => aid.MemoryIndex == memoryID);
			}
		}

		/// <summary>
		/// IsCarMemory is set on the passed object only when a CarMemoryUpdated subscriber exists,
		/// just before that event is raised.
		/// </summary>
		public void SetCarMemory(IGeoMemory carMemory)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.SetCarMemory(carMemory, _serialNumber);
			}
			else {
				MemoryDatabase.SetCarMemory(carMemory, _serialNumber);
			}

			if (this.CarMemoryUpdated != null)
			{
				carMemory.IsCarMemory = true;
				this.CarMemoryUpdated(carMemory, EventArgs.Empty);
			}


		}

		/// <summary>
		/// Each current car memory is reported to subscribers with IsCarMemory already false before
		/// the store itself is cleared for this serial number; with no subscribers the loop is
		/// skipped.
		/// </summary>
		public void ClearCarMemory()
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				var cars = CouchbaseDatabase.GetAllMemories().Where(x => x.IsCarMemory).ToList();
				if (cars != null && this.CarMemoryUpdated != null)
				{
					cars.ForEach(x => {
						x.IsCarMemory = false;
						this.CarMemoryUpdated(x, EventArgs.Empty);
					});
				}
				CouchbaseDatabase.ClearCarMemory(_serialNumber);
			}
			else {
				var cars = MemoryDatabase.GetAllMemories().Where(x => x.IsCarMemory).ToList();
				if (cars != null && this.CarMemoryUpdated != null)
				{
					cars.ForEach(x => {
						x.IsCarMemory = false;
						this.CarMemoryUpdated(x, EventArgs.Empty);
					});
				}

				MemoryDatabase.ClearCarMemory(_serialNumber);
			}


		}


		public void SetDefaultMemory(IGeoMemory defaultMemory){
			if (PersistentApplicationDefaults.GetBoolForKey (Constants.UseCouchbaseOptions)) {
				CouchbaseDatabase.SetDefaultMemory (defaultMemory,_serialNumber);

			}

			// IsDefaultMemory is set and DefaultMemoryUpdated raised whenever a subscriber exists,
			// independent of the storage option.
			if (this.DefaultMemoryUpdated != null)
			{
				defaultMemory.IsDefaultMemory = true;
				this.DefaultMemoryUpdated(defaultMemory, EventArgs.Empty);
			}
		}

		public event EventHandler CarMemoryUpdated;

		public event EventHandler DefaultMemoryUpdated;
	}
}
