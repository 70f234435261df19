/*
 * Lets a server version be produced without options. With no extension it assumes DB2 for LUW
 * 99.0, which passes every version test in DB2LuwServer, such as Limit, Cast, Boolean and Case.
 */
using System;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Devart.Data.DB2.Entity
{
  internal class DB2FallbackOptions : DB2SingletonOptions
  {
    public DB2FallbackOptions()
    {
    }

    protected override ProviderVersionBase CreateServerVersion(RelationalOptionsExtension extension)
    {
      ProviderVersionBase version;
      if (extension == null)
        version = (ProviderVersionBase) new DB2LuwServer(new Version(99, 0));
      else
        version = base.CreateServerVersion(extension);
      return version;
    }
  }
}
