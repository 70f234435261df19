/*
 * The DB2 object types, their identifiers, properties and enumerator, read from the
 * DB2DataObjectSupport.xml resource; the document names the implementing assembly and namespace
 * through the %ASSEMBLY% and %NAMESPACE% macros.
 */
namespace Devart.Data.DB2.Vs.DDEX
{
  internal class DB2DataObjectSupport : global::Devart.Common.Vs.DDEX.DataObjectSupport
  {
    public DB2DataObjectSupport()
      : base("Devart.Data.DB2.Vs.DDEX.DB2DataObjectSupport.xml", typeof(DB2DataObjectSupport).Assembly,
        "%ASSEMBLY%=" + typeof(DB2DataObjectSupport).Assembly.GetName().Name + ";%NAMESPACE%=" + typeof(DB2DataObjectSupport).Namespace)
    {
    }
  }
}
