/*
 * Routes each autostream memory operation to one of two stores, chosen on every call by the
 * UseCouchbaseOptions flag in persistent defaults. When the flag is true the Couchbase database
 * handles the call, otherwise the memory database does; nothing here copies records between them,
 * so changing the flag switches which set of records later calls see.
 */
using evlaLio.Common;

namespace evlaLio.Data
{
	public class AutostreamMemoryAccess
	{
		public AutostreamMemoryAccess ()
		{	
		}

		// Methods
		public static void AddAutostreamMemory(IAutostreamMemoryData memory)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.AddAutostreamMemory(memory);
			}
			else
			{
				MemoryDatabase.AddAutostreamMemory(memory);
			}
		}

		public static IAutostreamMemoryData GetAutostreamMemory(AutomaticMemoryType type)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				return CouchbaseDatabase.GetAutostreamMemory(type);
			}
			else 
			{
				return MemoryDatabase.GetAutostreamMemory(type);
			}
		}
	
		public static void UpdateAutostreamMemory(IAutostreamMemoryData memory)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				// Updates go through the stores' general UpdateMemory methods, not an
				// autostream-specific one.
				CouchbaseDatabase.UpdateMemory(memory);
			}
			else
			{
				MemoryDatabase.UpdateMemory(memory);
			}
		}

		public static void DeleteAllAutostreamMemory()
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.DeleteAllAutostreamMemory();
			}
			else {
				MemoryDatabase.DeleteAllAutostreamMemory();
			}
		}

		public static void DeleteAllMemoryWithType(AutomaticMemoryType type)
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				CouchbaseDatabase.DeleteAllMemoryWithType(type);
			}
			else {
				MemoryDatabase.DeleteAllMemoryWithType(type);
			}
		}

		public static int GetAllAutostreamMemoryCount()
		{
			if (PersistentApplicationDefaults.GetBoolForKey(Constants.UseCouchbaseOptions))
			{
				return CouchbaseDatabase.GetAllAutostreamMemoryCount();
			}
			// Reached only when the flag is false, matching the else branches of the other
			// methods.
			return MemoryDatabase.GetAllAutostreamMemoryCount();
		}
	}
}
