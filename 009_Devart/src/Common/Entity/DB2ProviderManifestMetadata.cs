/*
 * Declares an expression-kind enumeration, layered column and entity property interfaces, the
 * INameAliases contract used by several action classes, aggregate function name constants and a
 * two-member visitor contract. IEntityColumnInfo extends IEntityProperties, which in turn extends
 * FunctionParameter2. A column implementation must therefore supply all three member sets.
 */
using System.Diagnostics.CodeAnalysis;
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Values run without gaps from 0 to 57, then jump to 101–103 and 201–205. Casting an integer
  /// from a gap, such as 60, gives a value that matches no member, and Enum.IsDefined returns false
  /// for it.
  /// </summary>
  internal enum ExpressionKind2
  {
    Kind0 = 0,
    Binary2 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
    Kind7 = 7,
    Kind8 = 8,
    Kind9 = 9,
    Kind10 = 10,
    Kind11 = 11,
    Kind12 = 12,
    Kind13 = 13,
    Except = 14,
    Kind15 = 15,
    Kind16 = 16,
    Function = 17,
    Kind18 = 18,
    Kind19 = 19,
    Kind20 = 20,
    Kind21 = 21,
    Kind22 = 22,
    Kind23 = 23,
    Unary = 24,
    Kind25 = 25,
    Kind26 = 26,
    Kind27 = 27,
    Kind28 = 28,
    Kind29 = 29,
    Case = 30,
    Kind31 = 31,
    Kind32 = 32,
    Kind33 = 33,
    Kind34 = 34,
    List2 = 35,
    IsNull = 36,
    Kind37 = 37,
    Scan = 38,
    Kind39 = 39,
    Kind40 = 40,
    Kind41 = 41,
    Kind42 = 42,
    Kind43 = 43,
    Kind44 = 44,
    Kind45 = 45,
    Kind46 = 46,
    Kind47 = 47,
    Kind48 = 48,
    Kind49 = 49,
    Kind50 = 50,
    Kind51 = 51,
    Kind52 = 52,
    Kind53 = 53,
    Kind54 = 54,
    Kind55 = 55,
    Kind56 = 56,
    Kind57 = 57,
    Constant = 101,
    Kind102 = 102,
    Pair = 103,
    Kind201 = 201,
    Kind202 = 202,
    Kind203 = 203,
    Kind204 = 204,
    Kind205 = 205,
  }

  internal interface IEntityColumnInfo : IEntityProperties
  {
    string Description { get; set; }

    /// <summary>
    /// Summary has only a getter, so callers cannot set it and each implementer decides how it is
    /// produced.
    /// </summary>
    string Summary { get; }

    bool IsRequired { get; set; }

    bool IsKey { get; set; }

    bool IsReadOnly { get; set; }

    bool IsNullable { get; set; }
  }

  internal interface IEntityProperties : FunctionParameter2
  {
    string Title { get; set; }

    /// <summary>
    /// Items is get-only, so callers change the contents of the list, not the list itself.
    /// </summary>
    System.Collections.Generic.List<DbExpression> Items { get; }
  }

  internal interface INameAliases
  {
    string Label { get; set; }

    string Alias { get; set; }

    string Code { get; set; }
  }

  internal static class AggregateFunctionNames
  {
    public const string Sum = "Sum";
    public const string Min = "Min";
    public const string Max = "Max";
    public const string Avg = "Avg";
    /// <summary>
    /// Count and BigCount are separate names, and a prefix test on "Count" does not match
    /// "BigCount".
    /// </summary>
    public const string Count = "Count";
    public const string BigCount = "BigCount";
    public const string StDev = "StDev";
    public const string StDevP = "StDevP";
    public const string Var = "Var";
    public const string VarP = "VarP";
  }

  internal interface IExpressionVisitor
  {
    void Visit(BatchCommand command);

    void Complete();
  }
}
