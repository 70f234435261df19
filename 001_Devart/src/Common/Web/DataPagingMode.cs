/*
 * Paging modes for data sources; with Auto, the DB2 data source pages on the server.
 */
namespace Devart.Common.Web
{
    public enum DataPagingMode
    {
        Disabled = 0,
        Auto = 1,
        Manual = 2
    }
}
