/*
 * Builds DB2 connection descriptions for Entity Framework migrations through two factories:
 * GetConnection looks up a named connection, while CreateConnection pairs a raw connection string
 * with the fixed "Devart.Data.DB2" invariant name. The constructors are private, so these
 * factories are the only way to build one.
 */
using System.Data.Entity.Infrastructure;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.DB2.Entity.Migrations
{
  public sealed class DB2ConnectionInfo : DbConnectionInfoBase
  {
    private const string _invariantName = "Devart.Data.DB2";

    private DB2ConnectionInfo(string connectionString, string providerInvariantName)
      : base(connectionString, providerInvariantName)
    {
    }

    private DB2ConnectionInfo(string connectionName)
      : base(connectionName)
    {
    }
    
    public static DB2ConnectionInfo GetConnection(string connectionName)
    {
      return new DB2ConnectionInfo(connectionName);
    }

    public static DB2ConnectionInfo CreateConnection(string connectionString)
    {
      return new DB2ConnectionInfo(connectionString, _invariantName);
    }

    /// <summary>
    /// Returns the constant even for an instance built from a connection name.
    /// </summary>
    public override string GetInvariantName()
    {
      return _invariantName;
    }

    public static string InvariantName
    {
      get{ return _invariantName; }
    }
  }
}
