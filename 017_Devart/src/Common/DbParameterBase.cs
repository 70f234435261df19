/*
 * Shared base of the provider's parameters: keeps name, direction, nullability and source mapping,
 * and routes Size, Precision and Scale to the provider's own storage (GetSize/SetSize and its
 * IDbDataParameter members), so every path reads the same value.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Base class of the provider's parameters.
  /// </summary>
  public abstract class DbParameterBase : DbParameter
  {
    private string parameterName = string.Empty;
    private ParameterDirection direction = ParameterDirection.Input;
    private bool isNullable;
    private string sourceColumn = string.Empty;
    private DataRowVersion sourceVersion = DataRowVersion.Current;
    private bool sourceColumnNullMapping;
    private bool boundByName;

    protected DbParameterBase()
    {
    }

    public abstract int GetSize();

    public abstract void SetSize(int value);

    [DefaultValue("")]
    public override string ParameterName
    {
      get { return parameterName; }
      set
      {
        string name = value ?? string.Empty;
        if (name != parameterName)
          ClearBindByName();
        parameterName = name;
      }
    }

    [DefaultValue(ParameterDirection.Input)]
    public override ParameterDirection Direction
    {
      get { return direction; }
      set
      {
        if (value < ParameterDirection.Input || value > ParameterDirection.ReturnValue || ((int)value == 4 || (int)value == 5))
          throw new ArgumentOutOfRangeException("value");
        direction = value;
      }
    }

    [DefaultValue(false)]
    public override bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    [DefaultValue("")]
    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? string.Empty; }
    }

    [DefaultValue(DataRowVersion.Current)]
    public override DataRowVersion SourceVersion
    {
      get { return sourceVersion; }
      set { sourceVersion = value; }
    }

    [DefaultValue(false)]
    public override bool SourceColumnNullMapping
    {
      get { return sourceColumnNullMapping; }
      set { sourceColumnNullMapping = value; }
    }

    [DefaultValue(0)]
    public override int Size
    {
      get { return GetSize(); }
      set { SetSize(value); }
    }

    /// <summary>
    /// Goes through the IDbDataParameter member, which the provider implements on its native
    /// parameter.
    /// </summary>
    [DefaultValue((byte)0)]
    public override byte Precision
    {
      get { return ((IDbDataParameter)this).Precision; }
      set { ((IDbDataParameter)this).Precision = value; }
    }

    [DefaultValue((byte)0)]
    public override byte Scale
    {
      get { return ((IDbDataParameter)this).Scale; }
      set { ((IDbDataParameter)this).Scale = value; }
    }

    /// <summary>
    /// True while the parameter is bound to a marker by its current name.
    /// </summary>
    internal bool BoundByName
    {
      get { return boundByName; }
      set { boundByName = value; }
    }

    /// <summary>
    /// Forgets the binding by name, so the parameter is bound again with its new name or metadata.
    /// </summary>
    protected void ClearBindByName()
    {
      boundByName = false;
    }
  }
}
