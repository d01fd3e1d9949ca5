/*
 * Looks up the shell type for a style. GetShellCode puts the style's integer value into a query
 * that joins SHELLTYPE to STYLE. It returns a reader over the matching SHELLTYPE.ID, which closes
 * its connection when the reader is closed.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using Zenrovio.Framework.Logging;
using Zenrovio.Framework.Data.Sql;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
	[Obfuscation(Exclude=true, ApplyToMembers=false)]
	public abstract class SqlTargetGenerationData : SqlGenericDataBase, IAudiologyTargetGenerationData
	{
		/// <summary>
		/// The where criteria
		/// </summary>
		private const string GET_SHELLCODE = @"SELECT SHELLTYPE.ID FROM SHELLTYPE INNER JOIN STYLE ON SHELLTYPE.ID = STYLE.SHELLTYPE WHERE (((STYLE.ID)={0}));";
		/// <summary>
		/// Gets the shell code.
		/// </summary>
		/// <returns>IDataReader</returns>
		public IDataReader GetShellCode(Style style)
		{
			// For a style whose integer value is 5 the filter reads STYLE.ID = 5.
			string command = string.Format(CultureInfo.InvariantCulture, GET_SHELLCODE, Convert.ToInt32(style, CultureInfo.InvariantCulture));
			return this.CreateDataReader(command, CommandBehavior.CloseConnection);
		}
	}
}
