/*
 * Defines an internal exception type whose three constructors pass an optional message and inner
 * exception straight to System.Exception.
 */
namespace Devart.Common
{
    internal class DataProviderException : System.Exception
    {
        internal DataProviderException()
        {
        }
        internal DataProviderException(string message) : base(message)
        {
        }
        internal DataProviderException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
