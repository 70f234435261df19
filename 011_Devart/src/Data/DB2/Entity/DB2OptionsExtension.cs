using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace Devart.Data.DB2.Entity
{
	/// <summary>
	/// Represents DB2 specific options.
	/// </summary>
	public class DB2OptionsExtension : EntityOptionsExtension
	{
		public DB2OptionsExtension()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2OptionsExtension" /> class. The new instance is a
		/// shallow copy of the copied instance.
		/// </summary>
		public DB2OptionsExtension(DB2OptionsExtension copyFrom) : base(copyFrom)
		{
		}

		/// <summary>
		/// <para>Adds the services required to make the selected options work.</para>
		///
		/// <para>This is an internal API that supports the Entity Framework Core infrastructure and not subject to
		///  the same compatibility standards as public APIs.</para>
		/// </summary>
		public override bool ApplyServices(IServiceCollection services)
		{
			ArgumentValidator.ThrowIfNull(services, "services");

			// Returning true tells EF Core this extension registers the provider's services.
			DB2ServiceCollectionExtensions.AddDB2EntityServices(services);
			return true;
		}

		protected override RelationalOptionsExtension Clone()
		{
			// Clone produces a shallow copy, so reference-type settings are shared with the
			// original.
			return new DB2OptionsExtension(this);
		}
	}
}
