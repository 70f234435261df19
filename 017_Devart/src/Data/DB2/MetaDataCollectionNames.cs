/*
 * Names the metadata collections. The first five reuse the standard ADO.NET names from
 * DbMetaDataCollectionNames, and the rest are fixed strings for procedures, functions and their
 * parameters, tables, columns, privileges, keys, indexes, schemas and catalogs. Every member is a
 * static readonly field, so an instance holds nothing.
 */
using System;
using System.Data.Common;

namespace Devart.Data.DB2
{
  class MetaDataCollectionNames
  {
    public MetaDataCollectionNames()
    {
    }

    public static readonly String MetaDataCollections = DbMetaDataCollectionNames.MetaDataCollections;
    public static readonly String DataSourceInformation = DbMetaDataCollectionNames.DataSourceInformation;
    public static readonly String DataTypes = DbMetaDataCollectionNames.DataTypes;
    public static readonly String Restrictions = DbMetaDataCollectionNames.Restrictions;
    public static readonly String ReservedWords = DbMetaDataCollectionNames.ReservedWords;
    /// <summary>
    /// From here on the names are string literals rather than values taken from System.Data.Common.
    /// </summary>
    public static readonly String Procedures = "Procedures";
    public static readonly String Functions = "Functions";
    public static readonly String ProcedureParameters = "ProcedureParameters";
    public static readonly String FunctionParameters = "FunctionParameters";
    public static readonly String Tables = "Tables";
    public static readonly String Columns = "Columns";
    public static readonly String ColumnPrivileges = "ColumnPrivileges";
    public static readonly String TablePrivileges = "TablePrivileges";
    public static readonly String PrimaryKeys = "PrimaryKeys";
    public static readonly String ForeignKeys = "ForeignKeys";
    public static readonly String Indexes = "Indexes";
    public static readonly String Schemas = "Schemas";
    public static readonly String Catalogs = "Catalogs";
  }
}
