/*
 * Declares contracts for entity expression nodes whose accessors are methods rather than
 * properties: a read and a write share a name and differ by parameter, as PrimitiveKind() and
 * PrimitiveKind(value) do. Also defines two small enums with explicit values starting at zero.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  internal interface IKindedValue
  {
    PrimitiveTypeKind PrimitiveKind();

    void PrimitiveKind(PrimitiveTypeKind value);

    int Ordinal();

    void DatabaseSpecificType2(int value);
  }

  internal enum SlotKind
  {
    First = 0,
    Second = 1,
    Third = 2,
    Fourth = 3,
  }

  internal enum LevelKind
  {
    Low = 0,
    Medium = 1,
    High = 2,
  }

  /// <summary>
  /// IKindedValue comes in both directly and through IAliasedSource; C# treats it as one inherited
  /// interface.
  /// </summary>
  internal interface IColumnOptions : IAliasedSource, IKindedValue
  {
    string GetSchema();

    string GetQualifiedName();

    void SetSchema(string value);

    bool IsNullable();

    void SetIsNullable(bool value);

    bool IsUnique();

    void SetIsIdentity(bool value);

    bool IsIdentity();

    void SetIsComputed(bool value);

    void SetIsPrimary(bool value);
  }

  internal interface IAliasedSource : IKindedValue
  {
    string Alias();

    void SetName(string value);

    List<Expression> Expressions();
  }
}
