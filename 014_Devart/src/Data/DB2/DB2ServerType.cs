/*
 * Declares an internal enum of four server type values, numbered 0 to 3.
 */
namespace Devart.Data.DB2
{
  enum DB2ServerType
  {
    Default = 0,
    Read = 1,
    ceFILE_ONLY = 2,
    Admin = 3
  };
}
