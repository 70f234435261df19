/*
 * Extends the DB2 provider parameter with entity metadata: a DB2 type code, the primitive kind and
 * a replaceable flag. Shared binder code reaches these through IKindedValue. Ordinal and
 * DatabaseSpecificType2 both read and write the same type code, so the sentinel codes stored for
 * null spatial values end up in DB2EntityDbType. Clone copies the metadata along with the name,
 * DB2Type, size, direction and value.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity {
  internal class DB2EntityParameter : global::Devart.Data.DB2.DB2Parameter, ICloneable, IKindedValue {

    public DB2EntityParameter() {}

    public DB2EntityParameter(string parameterName, object value) : base(parameterName, value) {}

#region IKindedValue Members

    private Db2TypeCode db2EntityDbType;
    internal Db2TypeCode DB2EntityDbType {
      get { return db2EntityDbType; }
      set { db2EntityDbType = value; }
    }

    private PrimitiveTypeKind primitiveTypeKind;
    internal PrimitiveTypeKind PrimitiveTypeKind {
      get { return primitiveTypeKind; }
      set { primitiveTypeKind = value; }
    }

    private bool isReplaceable;
    internal bool IsReplaceable {
      get { return isReplaceable; }
      set { isReplaceable = value; }
    }

    PrimitiveTypeKind IKindedValue.PrimitiveKind() {
      return PrimitiveTypeKind;
    }

    void IKindedValue.PrimitiveKind(PrimitiveTypeKind value) {
      PrimitiveTypeKind = value;
    }

    /// <summary>
    /// Returns the stored type code as an int; the DB2 binder casts it back to Db2TypeCode.
    /// </summary>
    int IKindedValue.Ordinal() {
      return (int) DB2EntityDbType;
    }

    void IKindedValue.DatabaseSpecificType2(int value) {
      DB2EntityDbType = (Db2TypeCode) value;
    }

#endregion

#region ICloneable Members

    /// <summary>
    /// Only the listed properties are set on the copy; Value is assigned by reference, so a byte
    /// array is shared between the copies.
    /// </summary>
    public object Clone() {
      var copy = new DB2EntityParameter {DB2EntityDbType = DB2EntityDbType, PrimitiveTypeKind = PrimitiveTypeKind,
        ParameterName = ParameterName, DB2Type = DB2Type, Size = Size, Direction = Direction, Value = Value,
        IsReplaceable = IsReplaceable
      };
      return copy;
    }

#endregion
  }
}
