/*
 * Two small tagged types. One is an abstract LINQ expression node carrying a DbExpressionKind,
 * which subclasses set through the constructor or ApplyKind and callers test with IsKind or
 * IsAnyKind. The other is a value pairing a PrimitiveTypeKind with an ordinal.
 */
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal abstract class DbExpressionBase : Expression
  {
    public DbExpressionBase(DbExpressionKind kind)
    {
      this.SetKind(kind);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public DbExpressionKind GetKind()
    {
      return this.kind;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetKind(DbExpressionKind kind)
    {
      this.kind = kind;
    }

    protected void ApplyKind(DbExpressionKind kind)
    {
      this.SetKind(kind);
    }
    
    public bool IsKind(DbExpressionKind kind)
    {
      return this.GetKind() == kind;
    }
    
    /// <summary>
    /// An empty argument list matches nothing and returns false.
    /// </summary>
    public bool IsAnyKind(params DbExpressionKind[] kinds)
    {
      foreach (DbExpressionKind @is in kinds)
      {
        if (this.GetKind() == @is)
        {
          return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// Reporting Extension makes standard ExpressionVisitor code route these nodes to
    /// VisitExtension.
    /// </summary>
    public override ExpressionType NodeType { get { return ExpressionType.Extension; } }
    /// <summary>
    /// Type is the node's own runtime class: a subclass instance reports that subclass rather than
    /// the type of any value it computes.
    /// </summary>
    public override System.Type Type { get { return this.GetType(); } }
    
    private DbExpressionKind kind;
  }

  internal class PrimitiveTypeInfo : IKindedValue
  {
    public PrimitiveTypeInfo(PrimitiveTypeKind primitiveKind, int ordinal)
    {
      this.PrimitiveKind(primitiveKind);
      // DatabaseSpecificType2 stores the value that Ordinal() returns.
      this.DatabaseSpecificType2(ordinal);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public PrimitiveTypeKind PrimitiveKind()
    {
      return this.primitiveKind;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void PrimitiveKind(PrimitiveTypeKind value)
    {
      this.primitiveKind = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public int Ordinal()
    {
      return this.ordinal;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void DatabaseSpecificType2(int value)
    {
      this.ordinal = value;
    }
    
    private PrimitiveTypeKind primitiveKind;
    private int ordinal;
  }
}
