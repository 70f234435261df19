/*
 * A base for expression nodes that carry a primitive kind, an integer size and an optional CLR
 * type, with kind and size also exposed through IKindedValue. The Type property resolves from
 * these three in a fixed order.
 */
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal abstract class TypedExpression : DbExpressionBase, IKindedValue
  {
    /// <summary>
    /// Read by the size field initializer and by subclass constructors that pass it, so changing it
    /// alters the size of nodes built afterwards.
    /// </summary>
    internal static int DefaultSize = 0;
    private System.Type clrType = (System.Type) null;
    private PrimitiveTypeKind primitiveKind = PrimitiveTypeKind.Default;
    private int size = TypedExpression.DefaultSize;

    public TypedExpression(DbExpressionKind kind, PrimitiveTypeKind primitiveKind, int size, System.Type clrType = null)
      : base(kind)
    {
      this.PrimitiveKind(primitiveKind);
      this.DatabaseSpecificType2(size);
      this.clrType = clrType;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public PrimitiveTypeKind GetTypeKind()
    {
      return this.primitiveKind;
    }

    PrimitiveTypeKind IKindedValue.PrimitiveKind()
    {
      return this.GetTypeKind();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void PrimitiveKind(PrimitiveTypeKind value)
    {
      this.primitiveKind = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetSize()
    {
      return this.size;
    }

    /// <summary>
    /// For these nodes, IKindedValue's Ordinal and DatabaseSpecificType2 read and write the size,
    /// whereas DevartTypeMapping maps the same pair to its database-specific type.
    /// </summary>
    int IKindedValue.Ordinal()
    {
      return this.GetSize();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void DatabaseSpecificType2(int value)
    {
      this.size = value;
    }

    public override System.Type Type
    {
      get
      {
        // An explicit CLR type wins. Otherwise a non-Default kind is mapped through
        // ClrTypeHelpers, and a node with neither, such as new NullExpression(), reports object.
        if (this.clrType != (System.Type) null)
          return this.clrType;
        if (this.GetTypeKind() != PrimitiveTypeKind.Default)
          return ClrTypeHelpers.GetClrType(this.GetTypeKind());
        return typeof (object);
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public System.Type GetClrType()
    {
      return this.clrType;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetClrType(System.Type value)
    {
      this.clrType = value;
    }
  }
}
