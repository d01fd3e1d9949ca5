/*
 * Declares an abstract base over SqlGenericDataBase that adds no members of its own.
 */
using System.Reflection.Emit;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework.Data.Sql;


namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
	public abstract class SqlGenericData : SqlGenericDataBase
	{
	}
}
