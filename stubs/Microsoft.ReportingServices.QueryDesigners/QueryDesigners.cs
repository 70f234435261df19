/*
 * Stand-in for the Reporting Services report designer's query designer base (VDTQueryDesigner of
 * Microsoft.ReportingServices.QueryDesigners) and the data-processing command types of
 * Microsoft.ReportingServices.DataProcessing it reads. The report designer is not served; only the
 * members the DB2 query designer calls or overrides are here. The designer's two set-ups record
 * which kind of query designer the command got.
 */
namespace Microsoft.ReportingServices.DataProcessing
{
  public enum CommandType
  {
    Text = 1,
    StoredProcedure = 4,
    TableDirect = 512
  }

  public interface IDbCommand
  {
    string CommandText { get; set; }
    CommandType CommandType { get; set; }
  }
}

namespace Microsoft.ReportingServices.QueryDesigners
{
  using Microsoft.ReportingServices.DataProcessing;

  public enum QueryDesignerKind
  {
    None,
    Text,
    StoredProcedure
  }

  public abstract class VDTQueryDesigner
  {
    protected IDbCommand m_command;
    private QueryDesignerKind designerKind;

    public IDbCommand Command
    {
      get { return m_command; }
      set { m_command = value; }
    }

    public QueryDesignerKind DesignerKind
    {
      get { return designerKind; }
    }

    public abstract bool InitializeQueryDesigner();

    /// <summary>
    /// Sets up the graphical designer over the command text.
    /// </summary>
    protected bool InitQueryDesigner()
    {
      designerKind = QueryDesignerKind.Text;
      return true;
    }

    /// <summary>
    /// Sets up the procedure (or table) picker; the command text names the object.
    /// </summary>
    protected bool InitializeStoredProcQueryDesigner()
    {
      designerKind = QueryDesignerKind.StoredProcedure;
      return true;
    }
  }
}
