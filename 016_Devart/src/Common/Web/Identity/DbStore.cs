using System;
using System.Threading.Tasks;

namespace Devart.Common.Web.Identity
{
	/// <summary>
	/// Default data context for Identity framework tables
	/// </summary>
	public abstract class DbStore : IDisposable
	{
		protected DbStore(DbDataSource dataSource)
		{
			dataSource.ThrowIfNull("dataSource");
			DataSource = dataSource;
		}

		protected DbDataSource DataSource { get; private set; }

		public void Dispose()
		{
			Dispose(true);
			DataSource = null;
		}

		protected abstract void Dispose(bool disposing);

		/// <summary>
		/// Helper method to get a completed Task.
		/// </summary>
		protected static Task CompletedTask()
		{
			return Task.FromResult<object>(null);
		}
	}
}
