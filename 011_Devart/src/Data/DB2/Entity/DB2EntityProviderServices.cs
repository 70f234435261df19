/*
 * The static constructor reads DB2EntityProviderConfig.Instance once, on first use of this type;
 * instances hold no state.
 */
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.Common;
using Devart.Data.DB2.Entity.Configuration;

namespace Devart.Data.DB2.Entity
{
	public sealed class DB2EntityProviderServices
	{
		static DB2EntityProviderServices()
		{
			var config = DB2EntityProviderConfig.Instance;
		}

		public DB2EntityProviderServices()
		{
		}
	}
}
