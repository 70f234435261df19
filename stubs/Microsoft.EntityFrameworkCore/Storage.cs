/* Stand-in for EF Core 2.2 storage (Microsoft.EntityFrameworkCore.Storage*): type mappings and the type
   mapper, SQL generation helper, relational command builders and commands, the relational connection,
   the database creator base and value converters. Only what the DB2 provider calls; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Microsoft.EntityFrameworkCore.Storage.ValueConversion
{
  public abstract class ValueConverter
  {
    protected ValueConverter(System.Linq.Expressions.LambdaExpression convertToProviderExpression, System.Linq.Expressions.LambdaExpression convertFromProviderExpression)
    {
      ConvertToProviderExpression = convertToProviderExpression;
      ConvertFromProviderExpression = convertFromProviderExpression;
    }

    public abstract Func<object, object> ConvertToProvider { get; }
    public abstract Func<object, object> ConvertFromProvider { get; }
    public virtual System.Linq.Expressions.LambdaExpression ConvertToProviderExpression { get; }
    public virtual System.Linq.Expressions.LambdaExpression ConvertFromProviderExpression { get; }
    public abstract Type ModelClrType { get; }
    public abstract Type ProviderClrType { get; }
  }

  public class ValueConverter<TModel, TProvider> : ValueConverter
  {
    private readonly Func<TModel, TProvider> to;
    private readonly Func<TProvider, TModel> from;

    public ValueConverter(System.Linq.Expressions.Expression<Func<TModel, TProvider>> convertToProviderExpression, System.Linq.Expressions.Expression<Func<TProvider, TModel>> convertFromProviderExpression)
      : base(convertToProviderExpression, convertFromProviderExpression)
    {
      to = convertToProviderExpression.Compile();
      from = convertFromProviderExpression.Compile();
    }

    public override Func<object, object> ConvertToProvider => v => v == null ? null : (object)to((TModel)v);
    public override Func<object, object> ConvertFromProvider => v => v == null ? null : (object)from((TProvider)v);
    public override Type ModelClrType => typeof(TModel);
    public override Type ProviderClrType => typeof(TProvider);
  }
}

namespace Microsoft.EntityFrameworkCore.Storage
{
  public abstract class CoreTypeMapping
  {
    protected CoreTypeMapping(Type clrType, ValueConverter converter)
    {
      ClrType = clrType;
      Converter = converter;
    }

    public virtual Type ClrType { get; }
    public virtual ValueConverter Converter { get; }
    public abstract CoreTypeMapping Clone(ValueConverter converter);
  }

  /* A store type with its CLR type: it writes literals and makes parameters. */
  public abstract class RelationalTypeMapping : CoreTypeMapping
  {
    public readonly struct RelationalTypeMappingParameters
    {
      public RelationalTypeMappingParameters(string storeType, Type clrType, ValueConverter converter, DbType? dbType, bool unicode, int? size, bool fixedLength)
      {
        StoreType = storeType;
        ClrType = clrType;
        Converter = converter;
        DbType = dbType;
        Unicode = unicode;
        Size = size;
        FixedLength = fixedLength;
      }

      public string StoreType { get; }
      public Type ClrType { get; }
      public ValueConverter Converter { get; }
      public DbType? DbType { get; }
      public bool Unicode { get; }
      public int? Size { get; }
      public bool FixedLength { get; }

      public RelationalTypeMappingParameters WithStoreTypeAndSize(string storeType, int? size) => new RelationalTypeMappingParameters(storeType, ClrType, Converter, DbType, Unicode, size, FixedLength);
      /// <summary>
      /// The given converter replaces the current one here, and ClrType stays as it was. EF Core
      /// composes the new converter with the current one instead.
      /// </summary>
      public RelationalTypeMappingParameters WithComposedConverter(ValueConverter converter) => new RelationalTypeMappingParameters(StoreType, ClrType, converter ?? Converter, DbType, Unicode, Size, FixedLength);
    }

    protected RelationalTypeMapping(RelationalTypeMappingParameters parameters)
      : base(parameters.ClrType, parameters.Converter)
    {
      Parameters = parameters;
    }

    protected RelationalTypeMapping(string storeType, Type clrType, DbType? dbType = null, bool unicode = false, int? size = null)
      : this(new RelationalTypeMappingParameters(storeType, clrType, null, dbType, unicode, size, false))
    {
    }

    protected virtual RelationalTypeMappingParameters Parameters { get; }
    public virtual string StoreType => Parameters.StoreType;
    public virtual DbType? DbType => Parameters.DbType;
    public virtual bool IsUnicode => Parameters.Unicode;
    public virtual int? Size => Parameters.Size;
    public virtual bool IsFixedLength => Parameters.FixedLength;
    protected virtual string SqlLiteralFormatString => "{0}";

    public abstract RelationalTypeMapping Clone(string storeType, int? size);

    /* Makes a parameter of the command with the mapping's DbType, size and nullability. */
    public virtual DbParameter CreateParameter(DbCommand command, string name, object value, bool? nullable = null)
    {
      var parameter = command.CreateParameter();
      parameter.Direction = ParameterDirection.Input;
      parameter.ParameterName = name;
      if (Converter != null)
        value = Converter.ConvertToProvider(value);
      else if (value is Enum)
        value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
      parameter.Value = value ?? DBNull.Value;
      if (nullable.HasValue)
        parameter.IsNullable = nullable.Value;
      if (DbType.HasValue)
        parameter.DbType = DbType.Value;
      if (Size.HasValue)
        parameter.Size = Size.Value;
      ConfigureParameter(parameter);
      return parameter;
    }

    protected virtual void ConfigureParameter(DbParameter parameter)
    {
    }

    public virtual string GenerateProviderValueSqlLiteral(object value) => GenerateSqlLiteral(value);

    public virtual string GenerateSqlLiteral(object value)
    {
      if (Converter != null)
        value = Converter.ConvertToProvider(value);
      return value == null ? "NULL" : GenerateNonNullSqlLiteral(value);
    }

    protected virtual string GenerateNonNullSqlLiteral(object value) => string.Format(CultureInfo.InvariantCulture, SqlLiteralFormatString, value);
  }

  public readonly struct RelationalTypeMappingInfo
  {
    public RelationalTypeMappingInfo(Type clrType, string storeTypeName, bool? unicode, int? size)
    {
      ClrType = clrType;
      StoreTypeName = storeTypeName;
      IsUnicode = unicode;
      Size = size;
    }

    public Type ClrType { get; }
    public string StoreTypeName { get; }
    public bool? IsUnicode { get; }
    public int? Size { get; }
  }

  public interface IRelationalTypeMapper
  {
    RelationalTypeMapping FindMapping(IProperty property);
    RelationalTypeMapping FindMapping(Type clrType);
    RelationalTypeMapping FindMapping(string storeType);
    bool IsTypeMapped(Type clrType);
    void ValidateTypeName(string storeType);
  }

  public sealed class TypeMapperDependencies
  {
    public TypeMapperDependencies()
    {
    }
  }

  public sealed class RelationalTypeMapperDependencies
  {
    public RelationalTypeMapperDependencies()
    {
    }
  }

  /* Finds mappings in the provider's CLR type and store type maps. */
  public abstract class RelationalTypeMapper : IRelationalTypeMapper
  {
    protected RelationalTypeMapper(RelationalTypeMapperDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual RelationalTypeMapperDependencies Dependencies { get; }

    protected abstract IReadOnlyDictionary<Type, RelationalTypeMapping> ClrTypeMap();
    protected abstract IReadOnlyDictionary<string, RelationalTypeMapping> StoreTypeMap();

    protected virtual string GetColumnType(IProperty property) => property.Relational().ColumnType;

    public virtual RelationalTypeMapping FindMapping(IProperty property)
    {
      var storeType = GetColumnType(property);
      return (storeType != null ? FindMapping(storeType) : null) ?? FindCustomMapping(property) ?? FindDefaultMapping(property);
    }

    protected virtual RelationalTypeMapping FindDefaultMapping(IProperty property) => FindMapping(property.ClrType);

    protected virtual RelationalTypeMapping FindCustomMapping(IProperty property) => FindMapping(Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType);

    public virtual RelationalTypeMapping FindMapping(Type clrType)
    {
      clrType = Nullable.GetUnderlyingType(clrType) ?? clrType;
      if (clrType.IsEnum)
        clrType = Enum.GetUnderlyingType(clrType);
      return ClrTypeMap().TryGetValue(clrType, out var m) ? m : null;
    }

    /* A store type with a size, e.g. "VARCHAR(20)", takes the mapping of its base name with that size. */
    public virtual RelationalTypeMapping FindMapping(string storeType)
    {
      if (StoreTypeMap().TryGetValue(storeType, out var m))
        return m;
      var open = storeType.IndexOf('(');
      if (open > 0 && StoreTypeMap().TryGetValue(storeType.Substring(0, open).Trim(), out m))
      {
        var close = storeType.IndexOf(')', open);
        var inner = close > open ? storeType.Substring(open + 1, close - open - 1) : string.Empty;
        int size;
        return int.TryParse(inner.Split(',')[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out size) ? m.Clone(storeType, size) : m.Clone(storeType, m.Size);
      }
      return null;
    }

    public virtual bool IsTypeMapped(Type clrType) => FindMapping(clrType) != null;

    public virtual void ValidateTypeName(string storeType)
    {
    }
  }

  public interface ISqlGenerationHelper
  {
    string StatementTerminator { get; }
    string BatchTerminator { get; }
    string GenerateParameterName(string name);
    void GenerateParameterName(StringBuilder builder, string name);
    string GenerateParameterNamePlaceholder(string name);
    void GenerateParameterNamePlaceholder(StringBuilder builder, string name);
    string EscapeLiteral(string literal);
    void EscapeLiteral(StringBuilder builder, string literal);
    string EscapeIdentifier(string identifier);
    void EscapeIdentifier(StringBuilder builder, string identifier);
    string DelimitIdentifier(string identifier);
    void DelimitIdentifier(StringBuilder builder, string identifier);
    string DelimitIdentifier(string name, string schema);
    void DelimitIdentifier(StringBuilder builder, string name, string schema);
  }

  public sealed class RelationalSqlGenerationHelperDependencies
  {
    public RelationalSqlGenerationHelperDependencies()
    {
    }
  }

  public class RelationalSqlGenerationHelper : ISqlGenerationHelper
  {
    public RelationalSqlGenerationHelper(RelationalSqlGenerationHelperDependencies dependencies)
    {
    }

    public virtual string StatementTerminator => ";";
    public virtual string BatchTerminator => Environment.NewLine;
    public virtual string GenerateParameterName(string name) => name.StartsWith("@", StringComparison.Ordinal) ? name : "@" + name;
    public virtual void GenerateParameterName(StringBuilder builder, string name) => builder.Append(GenerateParameterName(name));
    public virtual string GenerateParameterNamePlaceholder(string name) => GenerateParameterName(name);
    public virtual void GenerateParameterNamePlaceholder(StringBuilder builder, string name) => builder.Append(GenerateParameterNamePlaceholder(name));
    public virtual string EscapeLiteral(string literal) => literal.Replace("'", "''");
    public virtual void EscapeLiteral(StringBuilder builder, string literal) => builder.Append(EscapeLiteral(literal));
    public virtual string EscapeIdentifier(string identifier) => identifier.Replace("\"", "\"\"");
    public virtual void EscapeIdentifier(StringBuilder builder, string identifier) => builder.Append(EscapeIdentifier(identifier));
    public virtual string DelimitIdentifier(string identifier) => "\"" + EscapeIdentifier(identifier) + "\"";
    public virtual void DelimitIdentifier(StringBuilder builder, string identifier) => builder.Append(DelimitIdentifier(identifier));
    public virtual string DelimitIdentifier(string name, string schema) => (!string.IsNullOrEmpty(schema) ? DelimitIdentifier(schema) + "." : string.Empty) + DelimitIdentifier(name);
    public virtual void DelimitIdentifier(StringBuilder builder, string name, string schema) => builder.Append(DelimitIdentifier(name, schema));
  }

  public interface IRelationalParameter
  {
    string InvariantName { get; }
    void AddDbParameter(DbCommand command, object value);
    void AddDbParameter(DbCommand command, IReadOnlyDictionary<string, object> parameterValues);
  }

  /* A parameter whose value is taken by its invariant name from the values given at execution. */
  public class TypeMappedRelationalParameter : IRelationalParameter
  {
    public TypeMappedRelationalParameter(string invariantName, string name, RelationalTypeMapping relationalTypeMapping, bool? nullable)
    {
      InvariantName = invariantName;
      Name = name;
      RelationalTypeMapping = relationalTypeMapping;
      IsNullable = nullable;
    }

    public virtual string InvariantName { get; }
    public virtual string Name { get; }
    public virtual RelationalTypeMapping RelationalTypeMapping { get; }
    public virtual bool? IsNullable { get; }

    public virtual void AddDbParameter(DbCommand command, object value) =>
      command.Parameters.Add(RelationalTypeMapping.CreateParameter(command, Name, value, IsNullable));

    public virtual void AddDbParameter(DbCommand command, IReadOnlyDictionary<string, object> parameterValues)
    {
      if (!parameterValues.TryGetValue(InvariantName, out var value))
        throw new InvalidOperationException("No value provided for required parameter '" + InvariantName + "'.");
      AddDbParameter(command, value);
    }
  }

  public interface IRelationalParameterBuilder
  {
    IReadOnlyList<IRelationalParameter> Parameters { get; }
    void AddParameter(string invariantName, string name, RelationalTypeMapping typeMapping, bool nullable);
    void AddParameter(string invariantName, string name, IProperty property);
  }

  public class RelationalParameterBuilder : IRelationalParameterBuilder
  {
    private readonly List<IRelationalParameter> parameters = new List<IRelationalParameter>();
    private readonly IRelationalTypeMapper typeMapper;

    public RelationalParameterBuilder(IRelationalTypeMapper typeMapper)
    {
      this.typeMapper = typeMapper;
    }

    public virtual IReadOnlyList<IRelationalParameter> Parameters => parameters;

    public virtual void AddParameter(string invariantName, string name, RelationalTypeMapping typeMapping, bool nullable) =>
      parameters.Add(new TypeMappedRelationalParameter(invariantName, name, typeMapping, nullable));

    /* The property's value converter (HasConversion) goes with its mapping, so the parameter gets the converted value. */
    public virtual void AddParameter(string invariantName, string name, IProperty property)
    {
      var mapping = typeMapper.FindMapping(property);
      var converter = property.GetValueConverter();
      if (converter != null && mapping.Converter == null)
        mapping = (RelationalTypeMapping)mapping.Clone(converter);
      parameters.Add(new TypeMappedRelationalParameter(invariantName, name, mapping, property.IsNullable));
    }
  }

  /* Text with indentation, used to write commands line by line. */
  public class IndentedStringBuilder
  {
    private readonly StringBuilder builder = new StringBuilder();
    private int indent;
    private bool indentPending = true;

    public virtual int Length => builder.Length;

    public virtual IndentedStringBuilder Append(object o)
    {
      DoIndent();
      builder.Append(o);
      return this;
    }

    public virtual IndentedStringBuilder AppendLine()
    {
      builder.AppendLine();
      indentPending = true;
      return this;
    }

    public virtual IndentedStringBuilder AppendLine(object o)
    {
      var text = o?.ToString() ?? string.Empty;
      if (text.Length != 0)
        DoIndent();
      builder.AppendLine(text);
      indentPending = true;
      return this;
    }

    public virtual IndentedStringBuilder AppendLines(object o)
    {
      // Lines are split on '\n' here, so text ending in a line break gives one more empty line
      // than in EF Core, which reads lines as a StringReader does. For "a\n" this stub writes "a",
      // a line break and another line break, while EF Core writes only "a" and one line break.
      foreach (var line in (o?.ToString() ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
        AppendLine(line);
      return this;
    }

    public virtual IndentedStringBuilder IncrementIndent()
    {
      indent++;
      return this;
    }

    public virtual IndentedStringBuilder DecrementIndent()
    {
      if (indent > 0)
        indent--;
      return this;
    }

    public virtual IDisposable Indent()
    {
      IncrementIndent();
      return new Indenter(this);
    }

    public virtual IndentedStringBuilder Clear()
    {
      builder.Clear();
      indent = 0;
      indentPending = true;
      return this;
    }

    public override string ToString() => builder.ToString();

    private void DoIndent()
    {
      if (indentPending && indent > 0)
        builder.Append(' ', indent * 4);
      indentPending = false;
    }

    private sealed class Indenter : IDisposable
    {
      private readonly IndentedStringBuilder owner;
      public Indenter(IndentedStringBuilder owner) { this.owner = owner; }
      public void Dispose() => owner.DecrementIndent();
    }
  }

  public interface IRelationalCommandBuilder
  {
    IndentedStringBuilder Instance { get; }
    IRelationalParameterBuilder ParameterBuilder { get; }
    IRelationalCommand Build();
  }

  public static class RelationalCommandBuilderExtensions
  {
    public static IRelationalCommandBuilder Append(this IRelationalCommandBuilder commandBuilder, object o)
    {
      commandBuilder.Instance.Append(o);
      return commandBuilder;
    }

    public static IRelationalCommandBuilder AppendLine(this IRelationalCommandBuilder commandBuilder)
    {
      commandBuilder.Instance.AppendLine();
      return commandBuilder;
    }

    public static IRelationalCommandBuilder AppendLine(this IRelationalCommandBuilder commandBuilder, object o)
    {
      commandBuilder.Instance.AppendLine(o);
      return commandBuilder;
    }

    public static IRelationalCommandBuilder AppendLines(this IRelationalCommandBuilder commandBuilder, object o)
    {
      commandBuilder.Instance.AppendLines(o);
      return commandBuilder;
    }

    public static IDisposable Indent(this IRelationalCommandBuilder commandBuilder) => commandBuilder.Instance.Indent();

    public static IRelationalCommandBuilder IncrementIndent(this IRelationalCommandBuilder commandBuilder)
    {
      commandBuilder.Instance.IncrementIndent();
      return commandBuilder;
    }

    public static IRelationalCommandBuilder DecrementIndent(this IRelationalCommandBuilder commandBuilder)
    {
      commandBuilder.Instance.DecrementIndent();
      return commandBuilder;
    }

    public static int GetLength(this IRelationalCommandBuilder commandBuilder) => commandBuilder.Instance.Length;

    public static IRelationalCommandBuilder AddParameter(this IRelationalCommandBuilder commandBuilder, string invariantName, string name, RelationalTypeMapping typeMapping, bool nullable)
    {
      commandBuilder.ParameterBuilder.AddParameter(invariantName, name, typeMapping, nullable);
      return commandBuilder;
    }

    public static IRelationalCommandBuilder AddParameter(this IRelationalCommandBuilder commandBuilder, string invariantName, string name, IProperty property)
    {
      commandBuilder.ParameterBuilder.AddParameter(invariantName, name, property);
      return commandBuilder;
    }
  }

  public interface IRelationalCommand
  {
    string CommandText { get; }
    IReadOnlyList<IRelationalParameter> Parameters { get; }
    int ExecuteNonQuery(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues);
    object ExecuteScalar(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues);
    RelationalDataReader ExecuteReader(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues);
  }

  /* Runs its text on the connection's DbConnection with the given parameter values. */
  public class RelationalCommand : IRelationalCommand
  {
    public RelationalCommand(string commandText, IReadOnlyList<IRelationalParameter> parameters)
    {
      CommandText = commandText;
      Parameters = parameters;
    }

    public virtual string CommandText { get; }
    public virtual IReadOnlyList<IRelationalParameter> Parameters { get; }

    protected virtual DbCommand CreateCommand(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
    {
      var command = connection.DbConnection.CreateCommand();
      command.CommandText = CommandText;
      if (connection.CurrentTransaction != null)
        command.Transaction = connection.CurrentTransaction.GetDbTransaction();
      if (connection.CommandTimeout.HasValue)
        command.CommandTimeout = connection.CommandTimeout.Value;
      if (Parameters.Count > 0)
      {
        if (parameterValues == null)
          throw new InvalidOperationException("The command has parameters but no values were given.");
        foreach (var parameter in Parameters)
          parameter.AddDbParameter(command, parameterValues);
      }
      return command;
    }

    public virtual int ExecuteNonQuery(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
    {
      connection.Open();
      try
      {
        using (var command = CreateCommand(connection, parameterValues))
          return command.ExecuteNonQuery();
      }
      finally
      {
        connection.Close();
      }
    }

    public virtual object ExecuteScalar(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
    {
      connection.Open();
      try
      {
        using (var command = CreateCommand(connection, parameterValues))
          return command.ExecuteScalar();
      }
      finally
      {
        connection.Close();
      }
    }

    public virtual RelationalDataReader ExecuteReader(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
    {
      connection.Open();
      var command = CreateCommand(connection, parameterValues);
      try
      {
        return new RelationalDataReader(connection, command, command.ExecuteReader());
      }
      catch
      {
        command.Dispose();
        connection.Close();
        throw;
      }
    }
  }

  public class RelationalDataReader : IDisposable
  {
    private readonly IRelationalConnection connection;
    private readonly DbCommand command;
    private bool disposed;

    public RelationalDataReader(IRelationalConnection connection, DbCommand command, DbDataReader reader)
    {
      this.connection = connection;
      this.command = command;
      DbDataReader = reader;
    }

    public virtual DbDataReader DbDataReader { get; }
    public virtual bool Read() => DbDataReader.Read();

    public virtual void Dispose()
    {
      if (disposed)
        return;
      disposed = true;
      DbDataReader.Dispose();
      command.Dispose();
      connection?.Close();
    }
  }

  public class RelationalCommandBuilder : IRelationalCommandBuilder
  {
    public RelationalCommandBuilder(IRelationalTypeMapper typeMapper)
    {
      ParameterBuilder = new RelationalParameterBuilder(typeMapper);
    }

    public virtual IndentedStringBuilder Instance { get; } = new IndentedStringBuilder();
    public virtual IRelationalParameterBuilder ParameterBuilder { get; }
    public virtual IRelationalCommand Build() => new RelationalCommand(Instance.ToString(), ParameterBuilder.Parameters);
    public override string ToString() => Instance.ToString();
  }

  public interface IRelationalCommandBuilderFactory
  {
    IRelationalCommandBuilder Create();
  }

  public class RelationalCommandBuilderFactory : IRelationalCommandBuilderFactory
  {
    private readonly IRelationalTypeMapper typeMapper;

    public RelationalCommandBuilderFactory(IRelationalTypeMapper typeMapper)
    {
      this.typeMapper = typeMapper;
    }

    public virtual IRelationalCommandBuilder Create() => new RelationalCommandBuilder(typeMapper);
  }

  public class RawSqlCommand
  {
    public RawSqlCommand(IRelationalCommand relationalCommand, IReadOnlyDictionary<string, object> parameterValues)
    {
      RelationalCommand = relationalCommand;
      ParameterValues = parameterValues;
    }

    public virtual IRelationalCommand RelationalCommand { get; }
    public virtual IReadOnlyDictionary<string, object> ParameterValues { get; }
  }

  public interface IRawSqlCommandBuilder
  {
    IRelationalCommand Build(string sql);
    RawSqlCommand Build(string sql, IEnumerable<object> parameters);
  }

  /* Builds a command from SQL text; the values given fill placeholders {0}, {1}... as parameters p0, p1... */
  public class RawSqlCommandBuilder : IRawSqlCommandBuilder
  {
    private readonly IRelationalCommandBuilderFactory factory;
    private readonly ISqlGenerationHelper helper;
    private readonly IRelationalTypeMapper typeMapper;

    public RawSqlCommandBuilder(IRelationalCommandBuilderFactory factory, ISqlGenerationHelper helper, IRelationalTypeMapper typeMapper)
    {
      this.factory = factory;
      this.helper = helper;
      this.typeMapper = typeMapper;
    }

    public virtual IRelationalCommand Build(string sql)
    {
      var b = factory.Create();
      b.Append(sql);
      return b.Build();
    }

    public virtual RawSqlCommand Build(string sql, IEnumerable<object> parameters)
    {
      var b = factory.Create();
      var names = new List<string>();
      var values = new Dictionary<string, object>();
      var i = 0;
      foreach (var value in parameters)
      {
        var name = "p" + i++;
        names.Add(helper.GenerateParameterNamePlaceholder(name));
        values[name] = value;
        // Every value gets a mapping by its CLR type here, a DbParameter value included, and null
        // takes the string mapping. EF Core adds a DbParameter value to the command as it is and
        // gives null a mapping of its own.
        b.AddParameter(name, helper.GenerateParameterName(name), value == null ? typeMapper.FindMapping(typeof(string)) : typeMapper.FindMapping(value.GetType()), true);
      }
      b.Append(string.Format(CultureInfo.InvariantCulture, sql, names.ToArray()));
      return new RawSqlCommand(b.Build(), values);
    }
  }

  public interface IRelationalValueBufferFactoryFactory
  {
  }

  public class RelationalValueBufferFactoryFactory : IRelationalValueBufferFactoryFactory
  {
  }

  public interface IDatabaseProvider
  {
    string Name { get; }
    bool IsConfigured(IDbContextOptions options);
  }

  /* The provider is named after the assembly of its options extension. */
  public class DatabaseProvider<TOptionsExtension> : IDatabaseProvider where TOptionsExtension : class, IDbContextOptionsExtension
  {
    public DatabaseProvider()
    {
    }

    public virtual string Name => typeof(TOptionsExtension).Assembly.GetName().Name;
    public virtual bool IsConfigured(IDbContextOptions options) => options.FindExtension<TOptionsExtension>() != null;
  }

  public interface IDbContextTransaction : IDisposable
  {
    Guid TransactionId { get; }
    void Commit();
    void Rollback();
  }

  public class RelationalTransaction : IDbContextTransaction, IInfrastructure<DbTransaction>
  {
    private readonly IRelationalConnection connection;
    private readonly bool transactionOwned;

    public RelationalTransaction(IRelationalConnection connection, DbTransaction transaction, bool transactionOwned)
    {
      this.connection = connection;
      DbTransaction = transaction;
      this.transactionOwned = transactionOwned;
    }

    public virtual Guid TransactionId { get; } = Guid.NewGuid();
    public virtual DbTransaction DbTransaction { get; }
    DbTransaction IInfrastructure<DbTransaction>.Instance => DbTransaction;

    public virtual void Commit()
    {
      DbTransaction.Commit();
      connection.CommitTransaction();
    }

    public virtual void Rollback()
    {
      DbTransaction.Rollback();
      connection.RollbackTransaction();
    }

    public virtual void Dispose()
    {
      // Disposing only disposes an owned DbTransaction here. EF Core's RelationalTransaction also
      // clears itself from the connection on dispose. Here a transaction that is disposed without
      // Commit or Rollback stays the connection's CurrentTransaction, and the next
      // BeginTransaction then throws.
      if (transactionOwned)
        DbTransaction.Dispose();
    }
  }

  public static class DbContextTransactionExtensions
  {
    public static DbTransaction GetDbTransaction(this IDbContextTransaction transaction) =>
      ((IInfrastructure<DbTransaction>)transaction).Instance;
  }

  public interface IRelationalConnection : IDisposable
  {
    string ConnectionString { get; }
    DbConnection DbConnection { get; }
    Guid ConnectionId { get; }
    int? CommandTimeout { get; set; }
    IDbContextTransaction CurrentTransaction { get; }
    bool IsMultipleActiveResultSetsEnabled { get; }
    bool Open(bool errorsExpected = false);
    bool Close();
    IDbContextTransaction BeginTransaction();
    IDbContextTransaction BeginTransaction(IsolationLevel isolationLevel);
    IDbContextTransaction UseTransaction(DbTransaction transaction);
    void CommitTransaction();
    void RollbackTransaction();
  }

  public sealed class RelationalConnectionDependencies
  {
    public RelationalConnectionDependencies(IDbContextOptions contextOptions)
    {
      ContextOptions = contextOptions;
    }

    public IDbContextOptions ContextOptions { get; }
  }

  /* Holds the connection the options name (or one it makes from the connection string), opens it on
     first use and closes it when the last user is done. */
  public abstract class RelationalConnection : IRelationalConnection
  {
    private readonly string connectionString;
    private readonly Lazy<DbConnection> connection;
    private readonly bool connectionOwned;
    private int openedCount;
    private bool openedInternally;

    protected RelationalConnection(RelationalConnectionDependencies dependencies)
    {
      Dependencies = dependencies;
      var extension = RelationalOptionsExtension.Extract(dependencies.ContextOptions);
      CommandTimeout = extension.CommandTimeout;
      if (extension.Connection != null)
      {
        connection = new Lazy<DbConnection>(() => extension.Connection);
        connectionString = extension.Connection.ConnectionString;
        connectionOwned = false;
      }
      else
      {
        // With neither a connection nor a connection string in the options, the stub goes on with
        // a null string and fails only when CreateDbConnection or Open uses it. EF Core throws at
        // this point.
        connectionString = extension.ConnectionString;
        connection = new Lazy<DbConnection>(CreateDbConnection);
        connectionOwned = true;
      }
    }

    protected virtual RelationalConnectionDependencies Dependencies { get; }
    protected abstract DbConnection CreateDbConnection();
    public virtual string ConnectionString => connectionString;
    public virtual DbConnection DbConnection => connection.Value;
    public virtual Guid ConnectionId { get; } = Guid.NewGuid();
    public virtual int? CommandTimeout { get; set; }
    public virtual IDbContextTransaction CurrentTransaction { get; protected set; }
    public virtual bool IsMultipleActiveResultSetsEnabled => false;
    protected virtual bool SupportsAmbientTransactions => false;

    public virtual bool Open(bool errorsExpected = false)
    {
      if (DbConnection.State == ConnectionState.Broken)
        DbConnection.Close();
      var opened = false;
      if (DbConnection.State != ConnectionState.Open)
      {
        DbConnection.Open();
        opened = true;
        if (openedCount == 0)
          openedInternally = true;
      }
      openedCount++;
      return opened;
    }

    public virtual bool Close()
    {
      if ((openedCount == 0 || openedCount > 0 && --openedCount == 0) && openedInternally && CurrentTransaction == null)
      {
        if (DbConnection.State != ConnectionState.Closed)
        {
          DbConnection.Close();
          openedInternally = false;
          return true;
        }
        openedInternally = false;
      }
      return false;
    }

    public virtual IDbContextTransaction BeginTransaction() => BeginTransaction(IsolationLevel.Unspecified);

    public virtual IDbContextTransaction BeginTransaction(IsolationLevel isolationLevel)
    {
      if (CurrentTransaction != null)
        throw new InvalidOperationException("The connection is already in a transaction.");
      Open();
      CurrentTransaction = new RelationalTransaction(this, DbConnection.BeginTransaction(isolationLevel), true);
      return CurrentTransaction;
    }

    public virtual IDbContextTransaction UseTransaction(DbTransaction transaction)
    {
      if (transaction == null)
      {
        if (CurrentTransaction != null)
          CurrentTransaction = null;
        return null;
      }
      // No check here that the DbTransaction belongs to this connection or that no transaction is
      // current, so a current one is silently replaced. EF Core throws in both cases.
      Open();
      CurrentTransaction = new RelationalTransaction(this, transaction, false);
      return CurrentTransaction;
    }

    public virtual void CommitTransaction()
    {
      // This only forgets the transaction and closes the connection once. It does not commit the
      // DbTransaction, so it is right only after RelationalTransaction.Commit has committed it. In
      // EF Core this method commits the current transaction and throws when there is none.
      CurrentTransaction = null;
      Close();
    }

    public virtual void RollbackTransaction()
    {
      // Like CommitTransaction above, this does not roll back the DbTransaction itself. EF Core's
      // version rolls back the current transaction and throws when there is none.
      CurrentTransaction = null;
      Close();
    }

    public virtual void Dispose()
    {
      CurrentTransaction?.Dispose();
      CurrentTransaction = null;
      if (connectionOwned && connection.IsValueCreated)
        DbConnection.Dispose();
    }
  }

  public interface IDatabaseCreator
  {
    bool EnsureDeleted();
    bool EnsureCreated();
  }

  public interface IRelationalDatabaseCreator : IDatabaseCreator
  {
    bool Exists();
    bool HasTables();
    void Create();
    void Delete();
    void CreateTables();
    string GenerateCreateScript();
  }

  public sealed class RelationalDatabaseCreatorDependencies
  {
    public RelationalDatabaseCreatorDependencies(IModel model, IRelationalConnection connection, Migrations.IMigrationsModelDiffer modelDiffer, Migrations.IMigrationsSqlGenerator migrationsSqlGenerator, Migrations.IMigrationCommandExecutor migrationCommandExecutor, Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Database.Command> commandLogger)
    {
      Model = model;
      Connection = connection;
      ModelDiffer = modelDiffer;
      MigrationsSqlGenerator = migrationsSqlGenerator;
      MigrationCommandExecutor = migrationCommandExecutor;
      CommandLogger = commandLogger;
    }

    public IModel Model { get; }
    public IRelationalConnection Connection { get; }
    public Migrations.IMigrationsModelDiffer ModelDiffer { get; }
    public Migrations.IMigrationsSqlGenerator MigrationsSqlGenerator { get; }
    public Migrations.IMigrationCommandExecutor MigrationCommandExecutor { get; }
    public Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Database.Command> CommandLogger { get; }

    public RelationalDatabaseCreatorDependencies With(IModel model) =>
      new RelationalDatabaseCreatorDependencies(model, Connection, ModelDiffer, MigrationsSqlGenerator, MigrationCommandExecutor, CommandLogger);
  }

  /* Creates the tables from the differ's operations through the migrations SQL generator. */
  public abstract class RelationalDatabaseCreator : IRelationalDatabaseCreator
  {
    protected RelationalDatabaseCreator(RelationalDatabaseCreatorDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    public virtual RelationalDatabaseCreatorDependencies Dependencies { get; }

    public abstract bool Exists();
    public abstract void Create();
    public abstract void Delete();
    protected abstract bool HasTables();
    bool IRelationalDatabaseCreator.HasTables() => HasTables();

    protected virtual IReadOnlyList<Migrations.MigrationCommand> GetCreateTablesCommands() =>
      Dependencies.MigrationsSqlGenerator.Generate(Dependencies.ModelDiffer.GetDifferences(null, Dependencies.Model), Dependencies.Model);

    public virtual void CreateTables() => Dependencies.MigrationCommandExecutor.ExecuteNonQuery(GetCreateTablesCommands(), Dependencies.Connection);

    public virtual string GenerateCreateScript()
    {
      var sb = new StringBuilder();
      foreach (var command in GetCreateTablesCommands())
        sb.Append(command.CommandText).AppendLine();
      return sb.ToString();
    }

    public virtual bool EnsureDeleted()
    {
      if (!Exists())
        return false;
      Delete();
      return true;
    }

    public virtual bool EnsureCreated()
    {
      if (!Exists())
      {
        Create();
        CreateTables();
        return true;
      }
      if (!HasTables())
      {
        CreateTables();
        return true;
      }
      return false;
    }
  }
}
