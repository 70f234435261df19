/*
 * Implemented by the provider's value structures that wrap a value structure of the IBM driver;
 * DataTypeMapper unwraps parameter values through it before they are sent to the driver.
 */
namespace Devart.Data.DB2.DB2Types
{
  internal interface INativeWrapper
  {
    /// <summary>
    /// Returns the wrapped driver value.
    /// </summary>
    object GetWrappedValue();
  }
}
