namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// SQL formatting settings; ExtraSpaces is the operator spacing of the shared SQL format, so it
  /// acts process-wide.
  /// </summary>
  public class DB2EntityProviderSqlFormattingConfig : DbEntityProviderConfig
  {
    private bool multilineStatements;
    private bool indenting;
    private bool columnListStacking;

    internal DB2EntityProviderSqlFormattingConfig()
    {
    }

    public bool ExtraSpaces
    {
      get { return ProviderRegistry.GetSqlGenerator().GetPrettyPrint(); }
      set { ProviderRegistry.GetSqlGenerator().ApplyPrettyPrint(value); }
    }

    public bool MultilineStatements
    {
      get { return this.multilineStatements; }
      set { this.multilineStatements = value; }
    }

    public bool Indenting
    {
      get { return this.indenting; }
      set { this.indenting = value; }
    }

    public bool ColumnListStacking
    {
      get { return this.columnListStacking; }
      set { this.columnListStacking = value; }
    }

    /// <summary>
    /// Turns on every formatting option at once.
    /// </summary>
    public void Enable()
    {
      this.ExtraSpaces = this.MultilineStatements = this.Indenting = this.ColumnListStacking = true;
    }

    public void Disable()
    {
      this.ExtraSpaces = this.MultilineStatements = this.Indenting = this.ColumnListStacking = false;
    }
  }
}
