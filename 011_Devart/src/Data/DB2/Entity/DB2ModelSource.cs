/*
 * DB2 model source that takes every behavior from ModelSourceBase unchanged.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Devart.Data.DB2.Entity
{
  internal class DB2ModelSource : ModelSourceBase
  {
    public DB2ModelSource(ModelSourceDependencies dependencies)
      : base(dependencies)
    {
    }
  }
}
