/*
 * Builds the path to the UserMemories.db file in the user's personal folder.
 */
using System;
using System.IO;

namespace evlaLio.Data
{
	public static class MemoryDatabaseUtils
	{
		public static string DatabaseFile
		{
			get
			{
				var documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				return Path.Combine(documents, "UserMemories.db");
			}
		}
	}
}
