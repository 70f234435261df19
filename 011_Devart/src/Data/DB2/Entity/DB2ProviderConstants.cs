/*
 * Annotation names for DB2; the autoincrement name begins with the provider prefix.
 */
namespace Devart.Data.DB2.Entity
{
  internal class DB2ProviderConstants
  {
    public const string ProviderPrefix = "Devart.Data.DB2:";
    public const string AutoincrementAnnotation = "Devart.Data.DB2:Autoincrement";
  }
}
