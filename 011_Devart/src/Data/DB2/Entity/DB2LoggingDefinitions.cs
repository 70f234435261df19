/*
 * Subclasses the relational logging definitions without adding any members, giving the DB2
 * provider its own definitions type.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Devart.Data.DB2.Entity
{
	public class DB2LoggingDefinitions : RelationalLoggingDefinitions
	{
		public DB2LoggingDefinitions()
		{
		}
	}
}
