/*
 * Picks the query designer for a DB2 report command from its command type, or reports failure by
 * returning false.
 */
using Microsoft.ReportingServices.QueryDesigners;
using Devart.Data.DB2;
using Microsoft.ReportingServices.DataProcessing;

namespace Devart.Data.DB2.ReportingServices.Design
{
  public class DB2QueryDesigner : VDTQueryDesigner
  {
    public override bool InitializeQueryDesigner()
    {
      if (m_command == null)
        return false;
      switch (m_command.CommandType)
      {
        case CommandType.Text:
          return InitQueryDesigner();
        case CommandType.StoredProcedure:
        // TableDirect commands share the stored-procedure designer; a null command or any other
        // type returns false.
        case CommandType.TableDirect:
          return InitializeStoredProcQueryDesigner();
        default:
          return false;
      }
    }
  }
}
