/*
 * Stand-in for the Analysis Services designer's schema interface (Microsoft.DataWarehouse.Design.
 * IDbSchema), through which the designer reads a data source's schema collections. The designer is
 * not served; only the members the DB2 schema implements are here.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.DataWarehouse.Design
{
  public interface IDbSchema : IDisposable
  {
    DbConnection DbConnection { get; set; }

    DataTable GetSchema();

    DataTable GetSchema(string collectionName);

    DataTable GetSchema(string collectionName, string[] restrictionValues);
  }
}
