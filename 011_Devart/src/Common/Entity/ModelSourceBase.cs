/*
 * Common base for the provider model sources. It adds no behavior of its own, and GetModel passes
 * straight through to EF Core's ModelSource, which gives providers one shared place to override
 * model building.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal;

namespace Devart.Common.Entity
{
  internal abstract class ModelSourceBase : ModelSource
  {
    public ModelSourceBase(ModelSourceDependencies dependencies)
      : base(dependencies)
    {
    }

    public override IModel GetModel(DbContext context, IConventionSetBuilder conventionSetBuilder, IModelValidator validator)
    {
      return base.GetModel(context, conventionSetBuilder, validator);
    }
  }
}
