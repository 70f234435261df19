/*
 * Shared base of the provider's data readers. The provider implements the row work (Read2,
 * NextResult2, Close3, PopulateSchemaTable and the Get* state members); this class maps the
 * DbDataReader contract onto them, tracks whether a row is current for the CheckState guard,
 * caches the schema table per result set and tells the owning command when the reader closes.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Devart.Common.Devart.Data.Localization;

namespace Devart.Common
{
  /// <summary>
  /// Base class of the provider's data readers.
  /// </summary>
  public abstract class BaseDataReader : DbDataReader
  {
    private readonly CommandBehavior behavior;
    private bool rowCurrent;
    private bool closeReported;
    private bool returnProviderSpecificTypes;

    /// <summary>
    /// Schema table of the current result set; cleared when the reader moves to the next result.
    /// </summary>
    protected DataTable _cachedSchema;

    /// <summary>
    /// The command that created this reader, told when the reader closes.
    /// </summary>
    internal DbCommandBase ownerCommand;

    protected BaseDataReader(CommandBehavior behavior)
    {
      this.behavior = behavior;
    }

    #region Provider part

    public abstract bool Read2();

    public abstract bool NextResult2();

    public abstract void Close3();

    public abstract int GetDepth();

    public abstract bool GetIsClosed();

    public abstract int GetRecordsAffected();

    /// <summary>
    /// True when the current result set has no more rows to offer.
    /// </summary>
    public abstract bool IsEmpty();

    protected abstract void PopulateSchemaTable(DataTable fillDataTable);

    /// <summary>
    /// Whether the reader is positioned on a row; by default the result of the last Read.
    /// </summary>
    protected virtual bool GetIsValidRow()
    {
      return rowCurrent;
    }

    #endregion

    /// <summary>
    /// Gets or sets whether a filling adapter should take the provider-specific values.
    /// </summary>
    public bool ReturnProviderSpecificTypes
    {
      get { return returnProviderSpecificTypes; }
      set { returnProviderSpecificTypes = value; }
    }

    protected CommandBehavior Behavior
    {
      get { return behavior; }
    }

    public override bool Read()
    {
      CheckClosed("Read");
      rowCurrent = Read2();
      return rowCurrent;
    }

    public override bool NextResult()
    {
      CheckClosed("NextResult");
      rowCurrent = false;
      _cachedSchema = null;
      return NextResult2();
    }

    public override void Close()
    {
      try
      {
        Close3();
      }
      finally
      {
        rowCurrent = false;
        if (!closeReported && ownerCommand != null)
        {
          closeReported = true;
          ownerCommand.OnReaderClosed(this);
        }
      }
    }

    public override int Depth
    {
      get { return GetDepth(); }
    }

    public override bool IsClosed
    {
      get { return GetIsClosed(); }
    }

    public override int RecordsAffected
    {
      get { return GetRecordsAffected(); }
    }

    /// <summary>
    /// Gets the value of the column as a DateTimeOffset.
    /// </summary>
    public virtual DateTimeOffset GetDateTimeOffset(int ordinal)
    {
      object value = GetValue(ordinal);
      if (value is DateTimeOffset)
        return (DateTimeOffset)value;
      return new DateTimeOffset(Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture));
    }

    public override object this[int ordinal]
    {
      get { return GetValue(ordinal); }
    }

    public override object this[string name]
    {
      get { return GetValue(GetOrdinal(name)); }
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this, (behavior & CommandBehavior.CloseConnection) != 0);
    }

    /// <summary>
    /// Builds the schema table of the current result set once; a result with no columns gives
    /// null.
    /// </summary>
    public override DataTable GetSchemaTable()
    {
      if (_cachedSchema == null)
      {
        DataTable table = new DataTable("SchemaTable");
        table.Locale = System.Globalization.CultureInfo.InvariantCulture;
        PopulateSchemaTable(table);
        if (table.Columns.Count == 0)
          return null;
        _cachedSchema = table;
      }
      return _cachedSchema;
    }

    /// <summary>
    /// Throws when the reader is closed; method names the member that was called.
    /// </summary>
    protected void CheckClosed(string method)
    {
      if (GetIsClosed())
        throw new InvalidOperationException(Errors.GetError("ReaderClosed", method));
    }

    /// <summary>
    /// Throws when no row is current.
    /// </summary>
    protected void CheckState()
    {
      if (!rowCurrent)
        throw new InvalidOperationException(Errors.GetError("NoCurrentRow"));
    }
  }
}
