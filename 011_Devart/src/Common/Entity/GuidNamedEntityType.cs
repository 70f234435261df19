/*
 * Builds an explicitly configured entity type named by a new GUID string; the model passed in must
 * be the concrete Model class, or the cast fails.
 */
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace Devart.Common.Entity
{
	using System;

	internal class GuidNamedEntityType : EntityType
	{
		public GuidNamedEntityType(Microsoft.EntityFrameworkCore.Metadata.IModel model)
			: base(Guid.NewGuid().ToString(), (Model)model, ConfigurationSource.Explicit)
		{
		}
	}
}
