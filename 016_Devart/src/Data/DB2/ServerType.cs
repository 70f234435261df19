/*
 * Lists the DB2 server families that ParseServerType maps server type text onto.
 */
namespace Devart.Data.DB2
{
  internal enum ServerType
  {
    Default = 0,
    OS390OrZOS = 1,
    As400 = 2,
    Other = 3
  }
}
