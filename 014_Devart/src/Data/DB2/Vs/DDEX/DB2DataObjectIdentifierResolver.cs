/*
 * Completes partial DB2 object identifiers: the given parts are the last ones of the full
 * identifier (schema, object name, sub-object name, ...), and a missing schema becomes the
 * session's current schema.
 */
using System;
using Microsoft.VisualStudio.Data;

namespace Devart.Data.DB2.Vs.DDEX
{
  internal class DB2DataObjectIdentifierResolver : DataObjectIdentifierResolver
  {
    private readonly DataConnection connection;

    public DB2DataObjectIdentifierResolver(DataConnection connection)
    {
      this.connection = connection;
    }

    public override object[] ExpandIdentifier(string typeName, object[] partialIdentifier)
    {
      int length = GetIdentifierLength(typeName);
      if (partialIdentifier == null)
        partialIdentifier = new object[0];
      if (partialIdentifier.Length > length)
        throw new ArgumentException("The identifier has too many parts.", "partialIdentifier");

      object[] identifier = new object[length];
      partialIdentifier.CopyTo(identifier, length - partialIdentifier.Length);
      if (length > 0 && (identifier[0] == null || identifier[0] == DBNull.Value))
        identifier[0] = GetCurrentSchema();
      return identifier;
    }

    /// <summary>
    /// The root has no parts; schema objects have schema and name; their columns, parameters and
    /// keys add the parent's name; key columns add the column's.
    /// </summary>
    private static int GetIdentifierLength(string typeName)
    {
      switch (typeName)
      {
        case "":
          return 0;
        case "Table":
        case "View":
        case "StoredProcedure":
        case "StoredFunction":
          return 2;
        case "Column":
        case "ViewColumn":
        case "StoredProcedureParameter":
        case "StoredProcedureColumn":
        case "StoredFunctionParameter":
        case "FunctionColumn":
        case "Index":
        case "ForeignKey":
          return 3;
        case "IndexColumn":
        case "ForeignKeyColumn":
          return 4;
        default:
          throw new NotSupportedException("Required enumeration is not supported.");
      }
    }

    private string GetCurrentSchema()
    {
      DB2Connection conn = connection.GetLockedProviderObject() as DB2Connection;
      try
      {
        using (DB2Command cmd = new DB2Command("SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1", conn))
          return Convert.ToString(cmd.ExecuteScalar()).TrimEnd();
      }
      finally
      {
        connection.UnlockProviderObject();
      }
    }
  }
}
