/*
 * Holds SQL Server function name constants. Every name after the first two is SqlServerPrefix
 * followed by the function name in capitals.
 */
namespace Devart.Common.Entity
{
  internal static class SqlServerFunctionNames
  {
    #region Constants

    public const string SqlServer = "SqlServer";
    /// <summary>
    /// For example, "SqlServer_" plus "ACOS" gives SqlServerAcos. SqlServer is the same prefix
    /// without its trailing underscore.
    /// </summary>
    public const string SqlServerPrefix = "SqlServer_";
    public const string SqlServerAcos = "SqlServer_ACOS";
    public const string SqlServerAscii = "SqlServer_ASCII";
    public const string SqlServerAsin = "SqlServer_ASIN";
    public const string SqlServerAtan = "SqlServer_ATAN";
    public const string SqlServerAtn2 = "SqlServer_ATN2";
    public const string SqlServerChar = "SqlServer_CHAR";
    public const string SqlServerCos = "SqlServer_COS";
    /// <summary>
    /// The function part can contain an underscore of its own, as CURRENT_USER does. To recover it,
    /// split only at the first underscore; splitting at the last one would yield "USER".
    /// </summary>
    public const string SqlServerCurrentUser = "SqlServer_CURRENT_USER";
    public const string SqlServerDatalength = "SqlServer_DATALENGTH";
    public const string SqlServerDatepart = "SqlServer_DATEPART";
    public const string SqlServerExp = "SqlServer_EXP";
    public const string SqlServerRand = "SqlServer_RAND";
    public const string SqlServerSign = "SqlServer_SIGN";
    public const string SqlServerSin = "SqlServer_SIN";
    public const string SqlServerSoundex = "SqlServer_SOUNDEX";
    public const string SqlServerSqrt = "SqlServer_SQRT";
    public const string SqlServerStr = "SqlServer_STR";
    public const string SqlServerTan = "SqlServer_TAN";
    #endregion
  }
}
