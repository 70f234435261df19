/*
 * Describes which DB2 connection keys the data tools treat as basic, and when a connection string
 * is complete enough to try opening.
 */
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Data;
using Devart.Common;
using System.Resources;

namespace Devart.Data.DB2.Vs.DDEX
{
internal class DB2ConnectionProperties : AdoDotNetConnectionProperties
{
  #region Constructors
  
	public DB2ConnectionProperties()
		: base("Devart.Data.DB2")
	{
	}
	
	public DB2ConnectionProperties(string connectionString)
		: base("Devart.Data.DB2", connectionString)
	{
	}

  #endregion
  
	public override string[] GetBasicProperties()
	{
		return new string[] {"Server", "Database", "User Id", "Password"};
	}

	public override bool IsComplete 
	{
		get
		{
			// Only Database and User Id are required: a null or empty value in either returns
			// false, while an empty Server or Password still counts as complete.
			if (this["Database"] == null || ((string)this["Database"]).Length == 0 ||
				this["User Id"] == null || ((string)this["User Id"]).Length == 0)
				return false;
			
			return true;
		}
	}
}

}
