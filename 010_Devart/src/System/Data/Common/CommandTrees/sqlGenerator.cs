using System;
using System.Collections.Generic;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Text;
using Devart.Common.Entity;
using Devart.Data.DB2.Entity;
using Devart.Data.DB2.Entity.Configuration;
using EntityExpressionKind = Devart.Common.Entity.DbExpressionKind;
using EntityTypeKind = Devart.Common.Entity.PrimitiveTypeKind;


namespace System.Data.Common.CommandTrees
{
  internal partial class Db2ExpressionTranslator : ExpressionTranslatorBase
  {

    /// <summary>
    /// Order matters: comparison handling first, then case-insensitive LIKE, then case-insensitive
    /// equality, and the IsEmpty patch last on the original operands.
    /// </summary>
    protected override EntityExpression TranslateBinaryExpression(BinaryExpression expression)
    {
      expression = (BinaryExpression)base.TranslateBinaryExpression(expression);

      EntityExpression converted = expression;

      // Capture the operands now, because ApplyCaseInsensitiveComparison below overwrites
      // expression.Left and expression.Right in place.
      EntityExpression originalLeft = expression.Left;
      EntityExpression originalRight = expression.Right;

      // ProcessEqualComparison never assigns converted; it only copies a column's database type
      // onto a constant or parameter, so by itself it never triggers the early return.
      ProcessEqualComparison(expression, ref converted);
      ProcessInEqualComparison(expression, ref converted);
      // Reference comparison detects whether a step swapped in a new node; when it did, that node
      // is returned as is and the later steps are skipped.
      if ((object)expression != (object)converted)
        return converted;

      // Runs only when neither comparison step replaced the node, so a LIKE rewrite never stacks
      // on top of another replacement.
      ProcessCaseInsensitiveLikeExpressions(expression, ref converted);
      if ((object)expression != (object)converted)
        return converted;

      // Mutates expression in place rather than returning a new node, so converted still refers to
      // the same object afterwards.
      ApplyCaseInsensitiveComparison(expression);

      // The temporary node is built from the operands captured before
      // ApplyCaseInsensitiveComparison, so PatchDbIsEmptyExpression sees the unwrapped Left and
      // Right even though expression itself now holds the case-insensitive forms.
      var tempExpr = new BinaryExpression(expression.ExpressionKind, originalLeft, originalRight);
      PatchDbIsEmptyExpression(tempExpr, ref converted);
      return converted;
    }

    public override ModificationClause TranslateModificationClause(DbModificationClause x)
    {
      // Only PropertyAssignment results are handled; any other clause kind is rejected with an
      // exception.
      PropertyAssignment res = (base.TranslateModificationClause(x) as PropertyAssignment);
      if (res == null)
        throw new InvalidOperationException("Unexpected DbModificationClause.");
      CorrectConstantTypes(res);
      return res;
    }

    /// <summary>
    /// Gives a constant or parameter in an update assignment the database-specific type of the
    /// column it is assigned to.
    /// </summary>
    private void CorrectConstantTypes(PropertyAssignment fragment)
    {
      if (!fragment.Value.In(EntityExpressionKind.Constant, EntityExpressionKind.ParameterReference))
        return;

      //workarounds of EF limited primitive type system  
      ColumnInfo value = (ColumnInfo)fragment.Value;
      // A non-zero database type was already set explicitly and is left untouched; only the unset
      // value 0 is filled in.
      if (value.DatabaseSpecificType != 0)
        return;

      ColumnInfo property = fragment.Property as ColumnInfo;
      if (property == null)
        return;

      // The column type is copied only when both sides agree on the primitive kind; for example a
      // String parameter assigned to an Int32 column keeps its own type.
      if (property.PrimitiveTypeKind != value.PrimitiveTypeKind)
        return;

      value.DatabaseSpecificType = property.DatabaseSpecificType;
    }

    /// <summary>
    /// Rewrites an equality or inequality between two string operands so both sides are compared
    /// case-insensitively.
    /// </summary>
    private void ApplyCaseInsensitiveComparison(BinaryExpression expression)
    {
      // Applies only while a filter predicate is being translated; comparisons elsewhere keep
      // their default case sensitivity.
      if (State != ExpressionVisitState.Filter)
        return;

      // The whole rewrite is switched off unless the CaseInsensitiveComparison query option is
      // enabled.
      if (!DB2EntityProviderConfig.Instance.QueryOptions.CaseInsensitiveComparison)
        return;

      if (!expression.In(EntityExpressionKind.Equals, EntityExpressionKind.NotEquals))
        return;

      ColumnInfo tdbe1 = expression.Left as ColumnInfo;
      ColumnInfo tdbe2 = expression.Right as ColumnInfo;
      if (tdbe1 == null || tdbe2 == null)
        return;

      // Both operands must be strings; a string compared with any other kind is left as is.
      if (tdbe1.PrimitiveTypeKind != EntityTypeKind.String
          || tdbe2.PrimitiveTypeKind != EntityTypeKind.String)
        return;

      // The flag is computed once and applied to both sides, so Left and Right are always wrapped
      // the same way.
      bool useCaseInsensitiveComparison = UseCaseInsensitiveComparison(expression.Left, expression.Right);
      expression.Left = MakeCaseInsensitiveExpression(expression.Left, useCaseInsensitiveComparison);
      expression.Right = (EntityExpression)MakeCaseInsensitiveExpression(expression.Right, useCaseInsensitiveComparison);
    }

    /// <summary>
    /// Copies the database-specific type from the non-constant side of a comparison onto the
    /// constant or parameter side; returns true only when it did so.
    /// </summary>
    private bool ProcessEqualComparison(BinaryExpression expr, ref EntityExpression converted)
    {
      if (!expr.In(EntityExpressionKind.Equals, EntityExpressionKind.NotEquals,
                   EntityExpressionKind.GreaterThan, EntityExpressionKind.GreaterThanOrEquals,
                   EntityExpressionKind.LessThan, EntityExpressionKind.LessThanOrEquals))
        return false;

      //workarounds of EF limited primitive type system    
      EntityExpression constValue;
      EntityExpression parameterReference;
      // Exactly one side must be a constant or parameter; when both or neither are, nothing is
      // changed and false is returned.
      if (expr.Left.In(EntityExpressionKind.Constant, EntityExpressionKind.ParameterReference) &&
          !expr.Right.In(EntityExpressionKind.Constant, EntityExpressionKind.ParameterReference))
      {
        constValue = expr.Left;
        parameterReference = expr.Right;
      } 
      else if (expr.Right.In(EntityExpressionKind.Constant, EntityExpressionKind.ParameterReference) &&
          !expr.Left.In(EntityExpressionKind.Constant, EntityExpressionKind.ParameterReference))
      {
        constValue = expr.Right;
        parameterReference = expr.Left;
      } 
      else 
        return false;


      ColumnInfo tdbeLeft = (ColumnInfo)constValue;
      ColumnInfo tdbeRight = parameterReference as ColumnInfo;
      if (tdbeRight == null)
        return false;
      // Types are copied only between operands of the same primitive kind.
      if (tdbeLeft.PrimitiveTypeKind != tdbeRight.PrimitiveTypeKind)
        return false;
      // Unlike CorrectConstantTypes, this overwrites an existing database type on the constant or
      // parameter rather than only filling an unset one.
      tdbeLeft.DatabaseSpecificType = tdbeRight.DatabaseSpecificType;
      return true;
     
    }

    /// <summary>
    /// The size out value is repurposed: whatever the base computed is replaced by the numeric
    /// value of the DB2 specific type for the type usage.
    /// </summary>
    protected override EntityTypeKind ResolvePrimitiveType(TypeUsage typeUsage, out int size)
    {
      EntityTypeKind result = base.ResolvePrimitiveType(typeUsage, out size);
      var specificType = DB2TypeExtensions.ToDB2EntityDbType(typeUsage);
      // The base size is discarded here; callers receive the enum value cast to int, not a length.
      size = (int)specificType;
      return result;
    }

#region Functions Translation

    /// <summary>
    /// Translates an EDM function.
    /// </summary>
    /// <param name="function">The function from metadata</param>
    /// <returns>JoinedSetExpression</returns>
    public override JoinedSetExpression TranslateFunction(EdmFunction function)
    {
      return base.TranslateFunction(function);
    }

#endregion

    /// <summary>
    /// A parameter used as the row limit is marked replaceable; constants and other limit
    /// expressions pass through unchanged.
    /// </summary>
    public override EntityExpression TranslateLimit(DbLimitExpression linqExpression)
    {
      var converted = (LimitExpression)base.TranslateLimit(linqExpression);
      if (converted.Limit.In(EntityExpressionKind.ParameterReference))
        ((ParameterReferenceExpression)converted.Limit).IsReplaceable = true;
      return converted;
    }

    protected override SqlFragment CreateSqlFragment()
    {
      return base.CreateSqlFragment();
    }

    /// <summary>
    /// For the Identity target kind a parameter tested for null is wrapped in a cast to its own
    /// primitive and database type; other values and other targets are unchanged.
    /// </summary>
    public override EntityExpression TranslateIsNull(DbIsNullExpression linqExpression)
    {
      IsNullExpression converted = (IsNullExpression)base.TranslateIsNull(linqExpression);
      if (Context.ServerType == Db2TargetKind.Identity)
      {
        EntityExpression valueExpression = converted.Value;
        ParameterReferenceExpression parameterExpression = valueExpression as ParameterReferenceExpression;
        if (parameterExpression != null)
        {
          Devart.Common.Entity.CastExpression newExpression = new Devart.Common.Entity.CastExpression(
            valueExpression, parameterExpression.PrimitiveTypeKind, parameterExpression.DatabaseSpecificType);
          converted.Value = newExpression;
        }
      }
      return converted;
    }

    public Db2ExpressionTranslator(ProviderManifest manifest) : base(manifest)
    {
    }

    /// <summary>
    /// The cast assumes ServerVersion is always a Db2VersionInfo for this translator; anything else
    /// throws InvalidCastException.
    /// </summary>
    protected Db2VersionInfo Context
    {
      get { return (Db2VersionInfo)ServerVersion; }
    }

    protected override string ProviderName
    {
      get { return "Devart.Data.DB2"; }
    }

  }
}

namespace Devart.Common.Entity
{
  internal static class EdmFunctionNames
  {
    public const string Edm = "Edm";
    public const string Abs = "Abs";
    public const string AddDays = "AddDays";
    public const string AddHours = "AddHours";
    public const string AddMilliseconds = "AddMilliseconds";
    public const string AddMicroseconds = "AddMicroseconds";
    public const string AddMinutes = "AddMinutes";
    public const string AddMonths = "AddMonths";
    public const string AddNanoseconds = "AddNanoseconds";
    public const string AddSeconds = "AddSeconds";
    public const string AddYears = "AddYears";
    public const string BitwiseAnd = "BitwiseAnd";
    public const string BitwiseNot = "BitwiseNot";
    public const string BitwiseOr = "BitwiseOr";
    public const string BitwiseXor = "BitwiseXor";
    public const string Ceiling = "Ceiling";
    public const string Concat = "Concat";
    public const string Contains = "Contains";
    public const string CreateDateTime = "CreateDateTime";
    public const string CreateDateTimeOffset = "CreateDateTimeOffset";
    public const string CreateTime = "CreateTime";
    public const string CurrentDateTime = "CurrentDateTime";
    public const string CurrentUtcDateTime = "CurrentUtcDateTime";
    public const string CurrentDateTimeOffset = "CurrentDateTimeOffset";
    public const string Day = "Day";
    public const string DayOfYear = "DayOfYear";
    public const string DiffDays = "DiffDays";
    public const string DiffHours = "DiffHours";
    public const string DiffMicroseconds = "DiffMicroseconds";
    public const string DiffMilliseconds = "DiffMilliseconds";
    public const string DiffMinutes = "DiffMinutes";
    public const string DiffMonths = "DiffMonths";
    public const string DiffNanoseconds = "DiffNanoseconds";
    public const string DiffSeconds = "DiffSeconds";
    public const string DiffYears = "DiffYears";
    public const string EndsWith = "EndsWith";
    public const string StringEquals = "StringEquals";
    public const string Floor = "Floor";
    public const string GetTotalOffsetMinutes = "GetTotalOffsetMinutes";
    public const string Hour = "Hour";
    public const string IndexOf = "IndexOf";
    public const string Left = "Left";
    public const string Length = "Length";
    public const string LTrim = "LTrim";
    public const string Millisecond = "Millisecond";
    public const string Minute = "Minute";
    public const string Month = "Month";
    public const string NewGuid = "NewGuid";
    public const string Power = "Power";
    public const string Replace = "Replace";
    public const string Reverse = "Reverse";
    public const string Round = "Round";
    public const string RTrim = "RTrim";
    public const string Right = "Right";
    public const string Second = "Second";
    public const string Substring = "Substring";
    public const string ToLower = "ToLower";
    public const string ToUpper = "ToUpper";
    public const string Trim = "Trim";
    public const string Truncate = "Truncate";
    public const string TruncateTime = "TruncateTime";
    public const string StartsWith = "StartsWith";
    public const string Year = "Year";
  }

  internal static class AggregateNames
  {
    public const string Sum = "Sum";
    public const string Min = "Min";
    public const string Max = "Max";
    public const string Avg = "Avg";
    public const string Count = "Count";
    public const string BigCount = "BigCount";
    public const string StDev = "StDev";
    public const string StDevP = "StDevP";
    public const string Var = "Var";
    public const string VarP = "VarP";
  }

  internal static class SqlServerFunctionNames
  {
    public const string SqlServer = "SqlServer";
    /// <summary>
    /// Every name below is this prefix plus the function name, for example "SqlServer_" + "ACOS"
    /// gives "SqlServer_ACOS".
    /// </summary>
    public const string SqlServerPrefix = "SqlServer_";
    public const string SqlServerAcos = SqlServerPrefix + "ACOS";
    public const string SqlServerAscii = SqlServerPrefix + "ASCII";
    public const string SqlServerAsin = SqlServerPrefix + "ASIN";
    public const string SqlServerAtan = SqlServerPrefix + "ATAN";
    public const string SqlServerAtn2 = SqlServerPrefix + "ATN2";
    public const string SqlServerChar = SqlServerPrefix + "CHAR";
    public const string SqlServerCos = SqlServerPrefix + "COS";
    public const string SqlServerCurrentUser = SqlServerPrefix + "CURRENT_USER";
    public const string SqlServerDatalength = SqlServerPrefix + "DATALENGTH";
    public const string SqlServerDatepart = SqlServerPrefix + "DATEPART";
    public const string SqlServerExp = SqlServerPrefix + "EXP";
    public const string SqlServerRand = SqlServerPrefix + "RAND";
    public const string SqlServerSign = SqlServerPrefix + "SIGN";
    public const string SqlServerSin = SqlServerPrefix + "SIN";
    public const string SqlServerSoundex = SqlServerPrefix + "SOUNDEX";
    public const string SqlServerSqrt = SqlServerPrefix + "SQRT";
    public const string SqlServerStr = SqlServerPrefix + "STR";
    public const string SqlServerTan = SqlServerPrefix + "TAN";
  }

  internal static class ConditionFunctionNames
  {
    public const string ContainsCondition = "ContainsCondition";
    public const string EndsWithCondition = "EndsWithCondition";
    public const string StartsWithCondition = "StartsWithCondition";
  }


  internal static class FunctionNames
  {
    internal static class StringMethodNames
    {
      public const string IsNullOrWhiteSpace = "IsNullOrWhiteSpace";
    }

    internal static class DateTimeMemberNames
    {
      public const string DayOfWeek = "DayOfWeek";
      public const string Ticks = "Ticks";
      public const string Today = "Today";
    }

    internal static class MathMethodNames
    {
      public const string MathMax = "Math.Max";
      public const string MathMin = "Math.Min";
      public const string Sqrt = "Sqrt";
      public const string Log = "Log";
      public const string Log2 = "Log2";
      public const string Log10 = "Log10";
      public const string Sin = "Sin";
      public const string Cos = "Cos";
      public const string Tan = "Tan";
      public const string Asin = "Asin";
      public const string Acos = "Acos";
      public const string Atan = "Atan";
      public const string Atan2 = "Atan2";
      public const string SinH = "SinH";
      public const string CosH = "CosH";
      public const string TanH = "TanH";
    }

    internal static class IpAddressMethodNames
    {
      public const string IpAddressParse = "IPAddress.Parse";
    }

    internal static class PhysicalAddressMethodNames
    {
      public const string PhysicalAddressParse = "PhysicalAddress.Parse";
    }

    internal static class DictionaryMethodNames
    {
      public const string AddRange = "Dictionary.AddRange";
      public const string Contains = "Dictionary.Contains";
      public const string ContainsKey = "Dictionary.ContainsKey";
      public const string Count = "Dictionary.Count";
      public const string GetItem = "Dictionary.GetItem";
      public const string IsEmpty = "Dictionary.IsEmpty";
    }
  }
}

namespace Devart.Data.DB2.Entity
{
  namespace Configuration
    {

      /// <summary>
      /// Configuration key names specific to this provider; keys shared across providers live in
      /// ConfigKeys.
      /// </summary>
      internal static class Db2ConfigKeys
      {
        internal const string EntityNamespace = "Devart.Data.DB2.Entity";

        internal const string UseNonUnicodeStrings = "UseNonUnicodeStrings";
        internal const string UseNonLobStrings = "UseNonLobStrings";
        internal const string UseDateTimeAsDate = "UseDateTimeAsDate";
        internal const string CaseInsensitiveComparison = "CaseInsensitiveComparison";

        internal const string Authorization = "Authorization";

        internal const string TableTablespace = "TableTablespace";
        internal const string IndexTablespace = "IndexTablespace";
        internal const string LongTablespace = "LongTablespace";

        internal const string NumericIdentityBehavior = "NumericIdentityBehavior";
      }


    /// <summary>
    /// Defines options for insert of identity value.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="NumericIdentityBehavior"/> enumeration is used to specify allowed 
    /// options for insert of identity value.
    /// </para>
    /// </remarks>
    /// 
    public enum NumericIdentityBehavior
    {
      /// <summary>
      /// Specifies that a model object do not inserts the identity value 
      /// and lets the database automatically generate values.
      /// </summary>
      GeneratedAlwaysAsIdentity,

      /// <summary>
      /// Specifies that a model object inserts the identity value for the column if the column is set in the application.
      /// </summary>
      GeneratedByDefaultAsIdentity,

      /// <summary>
      /// Specifies that a model object always inserts the identity value.
      /// </summary>
      None
    }

    /// <summary>
    /// Defines options for insert DEFAULT keyword to identity column.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="InsertNullBehaviour"/> enumeration is used to specify allowed 
    /// options for insert DEFAULT keyword to identity column.
    /// </para>
    /// </remarks>
    /// 
    public enum InsertNullBehaviour
    {
      /// <summary>
      /// Specifies that Entity Framework will always insert value from the model instance when the model instance is being inserted or updated. 
      /// Null values are inserted as NULL. The property inserts a null keyword whether or not the value that it represents is set to null.
      /// </summary>
      InsertNull,

      /// <summary>
      /// Specifies that Entity Framework will insert a NULL value if value from the model instance is not set. If value from the model instance is Null 
      /// it will be inserted as NULL. 
      /// </summary>
      InsertDefaultOrNull,

      /// <summary>
      /// Specifies that Entity Framework will insert column default value if value from the model instance is not set. If model instance value is set from the 
      /// model instance, it will be used and its null value is inserted as NULL omitting default value. 
      /// </summary>
      InsertDefaultOrOmit,

      /// <summary>
      /// Specifies that Entity Framework will always apply DB2 Server default values for columns which value is not set in the model instance 
      /// or model instance is not specified at all. Null values are inserted as NULL. It doesn't insert null literal into insert statement.
      /// </summary>
      Omit
    }

      /// <summary>
      /// Determines which SQL is to be generated to drop the database or schema
      /// </summary>
      public enum DeleteDatabaseBehaviour
      {
        /// <summary>
        /// Only the objects from the model will be dropped. Default behavior.
        /// </summary>
        ModelObjectsOnly,
        /// <summary>
        /// All objects from the model and the additional objects will be dropped.
        /// </summary>
        AllSchemaObjects,
        /// <summary>
        /// All objects in schema will be dropped. 
        /// </summary>
        Schema
      }

    /// <summary>
    /// A list of complex optimizations of SQL statements
    /// </summary>
    [Flags]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum QueryOptimizations
    {
      /// <summary>
      /// Disables all possible optimizations
      /// </summary>
      None = 0,

      /// <summary>
      /// Collapses all simple projections (select of all columns from a subselect without an order by).
      /// </summary>
      SubQueryElimination = 1,

      /// <summary>
      /// Enables all possible optimizations
      /// </summary>
      Default = SubQueryElimination
    }
    }
}
namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents an enumeration of all kinds of db-independent command trees.
  /// </summary>
  public enum DbCommandTreeKind
  {
    /// <summary>
    /// Represents a <see cref="System.Data.Common.CommandTrees.DbQueryCommandTree"/> command tree form.
    /// </summary>
    Query = 0,
    /// <summary>
    /// Represents a <see cref="System.Data.Common.CommandTrees.DbUpdateCommandTree"/> command tree form.
    /// </summary>
    Update = 1,
    /// <summary>
    /// Represents a <see cref="System.Data.Common.CommandTrees.DbInsertCommandTree"/> command tree form.
    /// </summary>
    Insert = 2,
    /// <summary>
    /// Represents a <see cref="System.Data.Common.CommandTrees.DbDeleteCommandTree"/> command tree form.
    /// </summary>
    Delete = 3,
    /// <summary>
    /// Function has no matching command tree class documented alongside the other kinds.
    /// </summary>
    Function = 4,
  }

  /// <summary>
  /// Represents an enumeration of db-independent primitive types kinds.
  /// </summary>
  public enum PrimitiveTypeKind
  {
    /// <summary>
    /// Represents the default primitive type kind.
    /// </summary>
    Default = 0,
    /// <summary>
    /// Represents a Binary primitive type kind.
    /// </summary>
    Binary = 1,
    /// <summary>
    /// Represents a Boolean primitive type kind.
    /// </summary>
    Boolean = 2,
    /// <summary>
    /// Represents a Byte primitive type kind.
    /// </summary>
    Byte = 3,
    /// <summary>
    /// Represents a DateTime primitive type kind.
    /// </summary>
    DateTime = 4,
    /// <summary>
    /// Represents a Decimal primitive type kind.
    /// </summary>
    Decimal = 5,
    /// <summary>
    /// Represents a Double primitive type kind.
    /// </summary>
    Double = 6,
    /// <summary>
    /// Represents a Guid primitive type kind.
    /// </summary>
    Guid = 7,
    /// <summary>
    /// Represents a Single primitive type kind.
    /// </summary>
    Single = 8,
    /// <summary>
    /// Represents an SByte primitive type kind.
    /// </summary>
    SByte = 9,
    /// <summary>
    /// Represents an Int16 primitive type kind.
    /// </summary>
    Int16 = 10,
    /// <summary>
    /// Represents an Int32 primitive type kind.
    /// </summary>
    Int32 = 11,
    /// <summary>
    /// Represents an Int64 primitive type kind.
    /// </summary>
    Int64 = 12,
    /// <summary>
    /// Represents a String primitive type kind.
    /// </summary>
    String = 13,
    /// <summary>
    /// Represents a Time primitive type kind.
    /// </summary>
    Time = 14,
    /// <summary>
    /// Represents a DateTimeOffset primitive type kind.
    /// </summary>
    DateTimeOffset = 15,
    /// <summary>
    /// Represents a Geometry primitive type kind.
    /// </summary>
    Geometry = 16,
    /// <summary>
    /// Represents a Geography primitive type kind.
    /// </summary>
    Geography = 17,
    /// <summary>
    /// Represents a collection type kind.
    /// </summary>
    CollectionType = 1001,
    /// <summary>
    /// An enum stored as its number, and an enum stored as its name (used by the EF Core provider).
    /// </summary>
    Enum = 1002,
    EnumAsString = 1003
  }

  /// <summary>
  /// Column metadata exposed as getter and setter method pairs instead of properties.
  /// </summary>
  internal interface IModelElement : IChildExpressions, ColumnInfo
  {
    string Name();
    void SetName(string value);
    string Alias();
    bool IsKey();
    void SetIsKey(bool value);
    bool IsNullable();
    void SetIsNullable(bool value);
    bool IsIdentity();
    void SetIsIdentity(bool value);
    bool IsComputed();
    void SetIsComputed(bool value);
  }

  internal interface IChildExpressions : ColumnInfo
  {
    string Label();
    void SetLabel(string value);
    List<EntityExpression> Children();
  }

  internal interface IColumnSpec : IChildExpressions, ColumnInfo
  {
    string SchemaName();
    void SetSchemaName(string value);
    string TableName();
    void SetTableName(string value);
    bool HasDefault();
    void SetHasDefault(bool value);
    string DefaultValue();
    void SetDefaultValue(string value);
  }

  internal enum SortDirection
  {
    Ascending = 0,
    Descending = 1,
    Unspecified = 2
  }

  /// <summary>
  /// Flags enum, so values combine bitwise.
  /// </summary>
  [Flags]
  internal enum ColumnFlags
  {
    None = 0,
    Nullable = 1,
    Unique = 2,
    /// <summary>
    /// NullableUnique equals Nullable | Unique, that is 1 | 2 = 3, so it can be tested with either
    /// flag.
    /// </summary>
    NullableUnique = 3
  }

  internal static class ConfigKeys
  {
    internal const string SqlFormatting = "SqlFormatting";
    internal const string ExtraSpaces = "ExtraSpaces";
    internal const string MultilineStatements = "MultilineStatements";
    internal const string Indenting = "Indenting";
    internal const string Identation = "Identation";
    internal const string ColumnListStacking = "ColumnListStacking";
    internal const string QueryOptions = "QueryOptions";
    internal const string NoEscapeLike = "NoEscapeLike";
    internal const string CaseInsensitiveLike = "CaseInsensitiveLike";
    internal const string CaseInsensitiveComparison = "CaseInsensitiveComparison";
    internal const string UseCSharpNullComparisonBehavior = "UseCSharpNullComparisonBehavior";
    internal const string DmlOptions = "DmlOptions";
    internal const string EmptyUpdates = "EmptyUpdates";
    internal const string InsertNullBehaviour = "InsertNullBehaviour";
    internal const string ParametersAsLiterals = "ParametersAsLiterals";
    internal const string ReuseParameters = "ReuseParameters";
    internal const string BatchUpdates = "BatchUpdates";
    internal const string Enabled = "Enabled";
    internal const string BatchSize = "BatchSize";
    internal const string AsynchronousBatch = "AsynchronousBatch";
    internal const string ConcurrencyCheck = "ConcurrencyCheck";
    internal const string CodeFirstOptions = "CodeFirstOptions";
    internal const string AddTableNameInDefaultIndexName = "AddTableNameInDefaultIndexName";
    internal const string DisableIndexQuoting = "DisableIndexQuoting";
    internal const string RemoveSchemaFromDefaultConstraintName = "RemoveSchemaFromDefaultConstraintName";
    internal const string TruncateLongDefaultNames = "TruncateLongDefaultNames";
    internal const string Workarounds = "Workarounds";
    internal const string IgnoreSchemaName = "IgnoreSchemaName";
    internal const string IgnoreDboSchemaName = "IgnoreDboSchemaName";
    internal const string DisableQuoting = "DisableQuoting";
    internal const string UseInvariantProviderManifestToken = "UseInvariantProviderManifestToken";
    internal const string ProviderManifestToken = "ProviderManifestToken";
    internal const string DatabaseScript = "DatabaseScript";
    internal const string Schema = "Schema";
    internal const string DeleteDatabaseBehaviour = "DeleteDatabaseBehaviour";
    internal const string PrimaryKey = "PrimaryKey";
    internal const string ForeignKey = "ForeignKey";
    internal const string IndexCreation = "IndexCreation";
    internal const string Table = "Table";
    internal const string Tablespace = "Tablespace";
    internal const string Column = "Column";
    internal const string Index = "Index";
    internal const string Add = "Add";
    internal const string Remove = "Remove";
    internal const string Clear = "Clear";
    internal const string Xmlns = "xmlns";
  }

  internal enum ScriptStatementKind
  {
    CreateTable = 0,
    DropTable = 1,
    AlterTable = 2,
    CreateIndex = 3,
    DropIndex = 4,
    Comment = 5
  }

  internal interface ISchemaNames
  {
    string DatabaseName();
    void SetDatabaseName(string value);
    string TableName();
    void SetTableName(string value);
    string ColumnName();
    void SetColumnName(string value);
  }

  internal interface IStatementWriter
  {
    void WriteStatement(ScriptContext context, ExpressionContext expressionContext);
  }

  internal interface ICommandBuilder
  {
    void Append(BatchCommand command);
    void Build();
  }

  internal interface IConnectionCommandBuilder : ICommandBuilder
  {
    ICommandBuilder ForConnection(DbConnectionBase connection);
  }

  internal enum ConstraintKind
  {
    None = 0,
    PrimaryKey = 1,
    ForeignKey = 2,
    Index = 3
  }

  public enum LikeType
  {
    None,
    StartsWith,
    Contains,
    EndsWith
  }

  /// <summary>
  /// Defines options for deleting of database.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The <see cref="DeleteDatabaseBehaviour"/> enumeration is used to specify allowed 
  /// options for deleting of database.
  /// </para>
  /// </remarks>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public enum DeleteDatabaseBehaviour
  {
    /// <summary>
    /// Only the objects from the model will be dropped. Default behavior.
    /// </summary>
    ModelObjectsOnly,

    /// <summary>
    /// All objects from the model and the additional objects will be dropped.
    /// </summary>
    AllSchemaObjects,

    /// <summary>
    /// All objects in schema will be dropped. 
    /// </summary>
    Schema,

    /// <summary>
    /// All objects in database will be dropped. 
    /// </summary>
    Database
  }


  /// <summary>
  /// Defines options for insert DEFAULT keyword to identity column.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The <see cref="InsertNullBehaviour"/> enumeration is used to specify allowed 
  /// options for insert DEFAULT keyword to identity column.
  /// </para>
  /// </remarks>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public enum InsertNullBehaviour
  {
    /// <summary>
    /// Specifies that Entity Framework will always insert value from the model instance when the model instance is being inserted or updated. 
    /// Null values are inserted as NULL. The property inserts a null keyword whether or not the value that it represents is set to null.
    /// </summary>
    InsertNull,

    /// <summary>
    /// Specifies that Entity Framework will insert a NULL value if value from the model instance is not set. If value from the model instance is Null 
    /// it will be inserted as NULL. 
    /// </summary>
    InsertDefaultOrNull,

    /// <summary>
    /// Specifies that Entity Framework will insert column default value if value from the model instance is not set. If model instance value is set from the 
    /// model instance, it will be used and its null value is inserted as NULL omitting default value. 
    /// </summary>
    InsertDefaultOrOmit,

    /// <summary>
    /// Specifies that Entity Framework will always apply DB2 Server default values for columns which value is not set in the model instance 
    /// or model instance is not specified at all. Null values are inserted as NULL. It doesn't insert null literal into insert statement.
    /// </summary>
    Omit
  }
}
namespace Devart.Data.DB2.Entity
{
  static class Db2TypeNames
  {
    public const string Smallint = "smallint";
    public const string Integer = "integer";
    public const string Bigint = "bigint";

    public const string Real = "real";
    public const string Float = "float";
    public const string Double = "double";
    public const string Decfloat = "decfloat";
    public const string Decimal = "decimal";
    public const string Numeric = "numeric";

    public const string Char = "char";
    public const string Varchar = "varchar";
    public const string LongVarchar = "long varchar";
    public const string Clob = "clob";
    public const string Graphic = "graphic";
    public const string Vargraphic = "vargraphic";
    public const string LongVargraphic = "long vargraphic";
    public const string Dbclob = "dbclob";
    public const string Xml = "xml";

    public const string CharForBitData = "char for bit data";
    public const string VarcharForBitData = "varchar for bit data";
    public const string LongVarcharForBitData = "long varchar for bit data";
    public const string Blob = "blob";

    public const string Binary = "binary";
    public const string Varbinary = "varbinary";

    public const string Timestamp = "timestamp";
    public const string Date = "date";
    public const string Time = "time";
    public const string TimestampWithTimeZone = "timestamp with time zone";
    public const string Datalink = "datalink";
    public const string Rowid = "rowid";

    public const string Byte = "byte";
    public const string Sbyte = "sbyte";
    public const string Guid = "guid";
    public const string Boolean = "boolean";
    public const string YesNoCharAsBoolean = "yes no char as boolean";

    public const string DbclobMax = "dbclob(max)";
    public const string BlobMax = "blob(max)";
  }

  /// <summary>
  /// Values start at 1, so a zero-initialised field holds no named kind.
  /// </summary>
  internal enum Db2TargetKind
  {
    Default = 1,
    Identity = 2,
    Sequence = 3
  }

}
namespace Devart.Common.Entity
{

  /// <summary>
  /// Represents an IN expression whose operand is a property and whose values are typed arguments.
  /// </summary>
  internal class TypedInExpression : InExpression, ColumnInfo
  {
    /// <summary>
    /// Leaves the operand null and the value list empty; the source and values must be filled
    /// before the type members are read.
    /// </summary>
    public TypedInExpression()
    {
    }

    public PropertyExpression GetSource()
    {
      return (PropertyExpression)GetOperand();
    }

    public void SetSource(PropertyExpression value)
    {
      base.SetOperand(value);
    }

    /// <summary>
    /// The primitive kind of the whole IN list is taken from its first value only; later values are
    /// not consulted.
    /// </summary>
    public PrimitiveTypeKind GetPrimitiveKind()
    {
      return GetFirstValue().PrimitiveTypeKind;
    }

    PrimitiveTypeKind ColumnInfo.PrimitiveTypeKind
    {
      get { return GetPrimitiveKind(); }
      set { SetPrimitiveKind(value); }
    }

    /// <summary>
    /// The type is always derived from the values, so setting it directly is not supported.
    /// </summary>
    public void SetPrimitiveKind(PrimitiveTypeKind value)
    {
      throw new NotSupportedException();
    }

    public int GetDatabaseType()
    {
      return GetFirstValue().DatabaseSpecificType;
    }

    int ColumnInfo.DatabaseSpecificType
    {
      get { return GetDatabaseType(); }
      set { SetDatabaseType(value); }
    }

    public void SetDatabaseType(int value)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// An IN list with no values has no type to report and throws instead of returning a default.
    /// </summary>
    private ArgumentExpression GetFirstValue()
    {
      if (GetValues().Count == 0)
        throw new InvalidOperationException("Empty Arguments collection.");
      // The first value is cast to ArgumentExpression; a different expression kind there throws
      // InvalidCastException.
      return (ArgumentExpression)GetValues()[0];
    }
  }

  /// <summary>
  /// Represents an IN expression.
  /// </summary>
  internal class InExpression : EntityExpression
  {
    private EntityExpression operand;
    private List<EntityExpression> values;

    /// <summary>
    /// Constructs a new instance of the <see cref="InExpression"/> class.
    /// </summary>
    public InExpression() : this(null, new List<EntityExpression>())
    {
    }

    /// <summary>
    /// Constructs a new instance of the <see cref="InExpression"/> class with the specified operand and arguments.
    /// </summary>
    /// <param name="left">The operand of this expression.</param>
    /// <param name="aArguments">The arguments of the constructed expression.</param>
    public InExpression(EntityExpression left, List<EntityExpression> aArguments)
      : base(DbExpressionKind.In)
    {
      SetOperand(left);
      SetValues(aArguments);
    }

    /// <summary>
    /// Gets the operand.
    /// </summary>
    public EntityExpression GetOperand()
    {
      return operand;
    }

    /// <summary>
    /// Sets the operand.
    /// </summary>
    public void SetOperand(EntityExpression value)
    {
      operand = value;
    }

    /// <summary>
    /// Gets the arguments.
    /// </summary>
    public List<EntityExpression> GetValues()
    {
      // Returns the live list, so callers add values directly to it; SetValues is private and only
      // used at construction.
      return values;
    }

    private void SetValues(List<EntityExpression> value)
    {
      values = value;
    }

    public override void AcceptVisitor(ExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T AcceptResultVisitor<T>(IResultVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override EntityExpression Rewrite(IExpressionRewriter visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Represents a property retrieval in an SQL-tree.
  /// </summary>
  internal class PropertyExpression : TypedExpression
  {
    private EntityExpression instance;
    private bool isNullable;
    private string propertyName;

    /// <summary>
    /// Creates a new <see cref="PropertyExpression"/> instance with the specified name of the property.
    /// </summary>
    /// <param name="aPropertyName">A string that specifies the name of the property.</param>
    /// <param name="instance">The instance expression of the property.</param>
    public PropertyExpression(string aPropertyName, EntityExpression instance) : this(aPropertyName, instance, PrimitiveTypeKind.Default, TypedExpression.DefaultSize)
    {
    }
    
    /// <summary>
    /// Creates a new <see cref="PropertyExpression"/> instance with the specified name of the property and primitive type kind.
    /// </summary>
    /// <param name="aPropertyName">A string that specifies the name of the property.</param>
    /// <param name="instance">The instance expression of the property.</param>
    /// <param name="aPropertyType">A <see cref="PrimitiveTypeKind"/> object that specifies the primitive type kind of the property.</param>
    public PropertyExpression(string aPropertyName, EntityExpression instance, PrimitiveTypeKind aPropertyType) : this(aPropertyName, instance, aPropertyType, TypedExpression.DefaultSize)
    {
    }

    /// <summary>
    /// Creates a new <see cref="PropertyExpression"/> instance with the specified name of the property and primitive type kind.
    /// </summary>
    /// <param name="aPropertyName">A string that specifies the name of the property.</param>
    /// <param name="instance">The instance expression of the property.</param>
    /// <param name="aPropertyType">A <see cref="PrimitiveTypeKind"/> object that specifies the primitive type kind of the property.</param>
    /// <param name="size">The database specific type of the property.</param>
    public PropertyExpression(string aPropertyName, EntityExpression instance, PrimitiveTypeKind aPropertyType, int size) :base(DbExpressionKind.Property, aPropertyType, size)
    {
      PropertyName = aPropertyName;
      Instance = instance;
    }

    /// <summary>
    /// Gets or sets an expression instance that is to be retrieved for this property.
    /// </summary>
    public EntityExpression Instance
    {
      get { return instance; }
      set { instance = value; }
    }

    public static KeyValuePair<string, EntityExpression> ToKeyValuePair(PropertyExpression value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      return value.CreateKeyValuePair();
    }

    /// <summary>
    /// Gets a new <see cref="System.Collections.Generic.KeyValuePair{TKey,TValue}"/> instance.
    /// </summary>
    /// <returns>A new <see cref="System.Collections.Generic.KeyValuePair{TKey,TValue}"/> instance.</returns>
    public KeyValuePair<string, EntityExpression> CreateKeyValuePair()
    {
      return new KeyValuePair<string, EntityExpression>(PropertyName, this);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the column is nullable.
    /// </summary>
    public bool IsNullable
    {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public string PropertyName
    {
      get { return propertyName; }
      set { propertyName = value; }
    }

    /// <summary>
    /// Returns null without an instance and an empty string when the instance is neither a variable
    /// reference nor a property.
    /// </summary>
    public string Owner
    {
      get
      {
        if (Instance == null)
          return null;

        StringBuilder builder = new StringBuilder(100);
        if (Instance.In(DbExpressionKind.VariableReference))
        {
          VariableReferenceExpression variable = (VariableReferenceExpression)Instance;
          builder.Append(variable.VariableName);
        }
        else if (Instance.In(DbExpressionKind.Property))
        {
          PropertyExpression property = (PropertyExpression)Instance;
          builder.Append(property.PropertyName);
        }
        return builder.ToString();
      }
    }

    /// <summary>
    /// Yields "owner.PropertyName" when an owner name exists, for example "t" and "Name" give
    /// "t.Name"; with no instance or an empty owner only the property name is returned.
    /// </summary>
    public string Identity
    {
      get
      {
        if (Instance == null)
          return PropertyName;

        StringBuilder builder = new StringBuilder(100);
        string owner = Owner;
        // An empty owner, which the Owner getter returns for unsupported instance kinds, must not
        // produce a leading dot.
        if (!string.IsNullOrEmpty(owner))
        {
          builder.Append(owner);
          builder.Append('.');
        }
        builder.Append(PropertyName);
        return builder.ToString();
      }
    }

    public override void AcceptVisitor(ExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T AcceptResultVisitor<T>(IResultVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override EntityExpression Rewrite(IExpressionRewriter visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// A cast expression that casts all values in the associated expression to a specified type.
  /// </summary>
  internal class CastExpression : TypedExpression
  {
    private EntityExpression operand;
    private bool requiresCheck;

    /// <summary>
    /// Creates a new <see cref="CastExpression"/> instance with the specified instance expression.
    /// </summary>
    /// <param name="aInstance">An <see cref="EntityExpression"/> that defines the instance expression to cast.</param>
    public CastExpression(EntityExpression aInstance) : this(aInstance, PrimitiveTypeKind.Default, TypedExpression.DefaultSize)
    {
    }

    /// <summary>
    /// Creates a new <see cref="CastExpression"/> instance with the specified instance expression and primitive type kind.
    /// </summary>
    /// <param name="aInstance">An <see cref="EntityExpression"/> that defines the instance expression to cast.</param>
    /// <param name="castToType">A <see cref="PrimitiveTypeKind"/> object that defines the primitive type kind to which values are to be cast.</param>
    public CastExpression(EntityExpression aInstance, PrimitiveTypeKind castToType) : this(aInstance, castToType, TypedExpression.DefaultSize)
    {
    }

    /// <summary>
    /// Creates a new <see cref="CastExpression"/> instance with the specified instance expression and primitive type kind.
    /// </summary>
    /// <param name="aInstance">An <see cref="EntityExpression"/> that defines the instance expression to cast.</param>
    /// <param name="castToType">A <see cref="PrimitiveTypeKind"/> object that defines the primitive type kind to which values are to be cast.</param>
    /// <param name="size">The database specific type to which values are to be cast.</param>
    public CastExpression(EntityExpression aInstance, PrimitiveTypeKind castToType, int size)
      : base(DbExpressionKind.Cast, castToType, size)
    {
      SetOperand(aInstance);
    }

    /// <summary>
    /// Gets the instance expression that is to be cast to another primitive type.
    /// </summary>
    public EntityExpression GetOperand()
    {
      return operand;
    }

    /// <summary>
    /// Sets the instance expression that is to be cast to another primitive type.
    /// </summary>
    public void SetOperand(EntityExpression value)
    {
      operand = value;
    }

    /// <summary>
    /// Only stores the flag; the cast itself does not act on it.
    /// </summary>
    internal bool RequiresCheck()
    {
      return requiresCheck;
    }

    internal void SetRequiresCheck(bool value)
    {
      requiresCheck = value;
    }


    public override void AcceptVisitor(ExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T AcceptResultVisitor<T>(IResultVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override EntityExpression Rewrite(IExpressionRewriter visitor)
    {
      return visitor.Visit(this);
    }
  }

  /// <summary>
  /// Represents a filter expression
  /// that also has a predicate associated with it.
  /// </summary>
  internal class FilterExpression : EntityExpression
  {
    /// <summary>
    /// The predicate is held as ColumnInitializer, not as a general expression.
    /// </summary>
    private ColumnInitializer predicate;
    private EntityExpression input;

    /// <summary>
    /// Creates a new <see cref="FilterExpression"/> instance with the specified filter predicate and
    /// inner expression.
    /// </summary>
    /// <param name="predicate">The filter predicate.</param>
    /// <param name="input">An <see cref="EntityExpression"/> that specifies the inner expression.</param>
    public FilterExpression(ColumnInitializer predicate, EntityExpression input)
      : base(DbExpressionKind.Filter)
    {
      // Predicate and input are stored as given; neither is checked for null.
      SetPredicate(predicate);
      SetInput(input);
    }

    /// <summary>
    /// Gets the filter predicate to be applied.
    /// </summary>
    public ColumnInitializer GetPredicate()
    {
      return predicate;
    }

    /// <summary>
    /// Sets the filter predicate to be applied.
    /// </summary>
    public void SetPredicate(ColumnInitializer value)
    {
      predicate = value;
    }

    /// <summary>
    /// Gets the inner expression to which the filter predicate should be applied.
    /// </summary>
    public EntityExpression GetInput()
    {
      return input;
    }

    /// <summary>
    /// Sets the inner expression to which the filter predicate should be applied.
    /// </summary>
    public void SetInput(EntityExpression value)
    {
      input = value;
    }

    public override void AcceptVisitor(ExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T AcceptResultVisitor<T>(IResultVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override EntityExpression Rewrite(IExpressionRewriter visitor)
    {
      return visitor.Visit(this);
    }
  }


}
