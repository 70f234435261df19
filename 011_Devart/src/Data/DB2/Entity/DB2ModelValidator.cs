/*
 * DB2 model validator with no checks of its own; validation is exactly that of EF Core's
 * RelationalModelValidator for the given dependencies.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
  internal class DB2ModelValidator : RelationalModelValidator
  {
    public DB2ModelValidator(ModelValidatorDependencies dependencies, RelationalModelValidatorDependencies relationalDependencies)
      : base(dependencies, relationalDependencies)
    {
    }
  }
}
