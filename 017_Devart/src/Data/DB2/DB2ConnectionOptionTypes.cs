/*
 * Enumerations of connection string options: how GUID values are stored (GuidMapping) and how
 * values of a higher precision than .NET supports are fetched (FitHighPrecisionType).
 */
namespace Devart.Data.DB2
{
  /// <summary>
  /// a: no mapping, b: BINARY(16), c: CHAR(36).
  /// </summary>
  internal enum GuidMappingMode
  {
    a,
    b,
    c
  }

  public enum DB2FitHighPrecisionType
  {
    UnInitialized,
    AsString,
    ReturnException,
    WithTruncate
  }
}
