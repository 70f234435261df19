namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// SQL formatting settings; ExtraSpaces is the operator spacing and MultilineStatements the line
  /// breaks between statements of the shared SQL format, so they act process-wide.
  /// </summary>
  public class DB2EntityProviderSqlFormattingConfig : DbEntityProviderConfig
  {
    internal DB2EntityProviderSqlFormattingConfig()
    {
    }

    public bool ExtraSpaces
    {
      get { return ProviderRegistry.GetSqlOperatorFormat().GetPrettyPrint(); }
      set { ProviderRegistry.GetSqlOperatorFormat().ApplyPrettyPrint(value); }
    }

    public bool MultilineStatements
    {
      get { return ProviderRegistry.GetSqlOperatorFormat().GetMultilineStatements(); }
      set { ProviderRegistry.GetSqlOperatorFormat().SetMultilineStatements(value); }
    }

    /// <summary>
    /// Turns on every formatting option at once.
    /// </summary>
    public void Enable()
    {
      this.ExtraSpaces = this.MultilineStatements = true;
    }

    public void Disable()
    {
      this.ExtraSpaces = this.MultilineStatements = false;
    }
  }
}
