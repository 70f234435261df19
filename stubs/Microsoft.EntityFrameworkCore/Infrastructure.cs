/* Stand-in for EF Core 2.2 options and infrastructure: DbContextOptions and their builders, the relational
   options extension, the services builder that registers a provider's services over the relational
   defaults, DbContext with its DatabaseFacade. Only what the DB2 provider calls; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.EntityFrameworkCore.Infrastructure
{
  public interface IDbContextOptionsExtension
  {
    bool ApplyServices(IServiceCollection services);
    long GetServiceProviderHashCode();
    void Validate(IDbContextOptions options);
    string LogFragment { get; }
  }

  public interface IDbContextOptions
  {
    IEnumerable<IDbContextOptionsExtension> Extensions { get; }
    TExtension FindExtension<TExtension>() where TExtension : class, IDbContextOptionsExtension;
  }

  public interface IDbContextOptionsBuilderInfrastructure
  {
    void AddOrUpdateExtension<TExtension>(TExtension extension) where TExtension : class, IDbContextOptionsExtension;
  }

  /* Options a singleton service takes from the context options when the service provider is built. */
  public interface ISingletonOptions
  {
    void Initialize(IDbContextOptions options);
    void Validate(IDbContextOptions options);
  }

  public interface IInfrastructure<T>
  {
    T Instance { get; }
  }

  public abstract class RelationalOptionsExtension : IDbContextOptionsExtension
  {
    private string connectionString;
    private DbConnection connection;
    private int? commandTimeout;
    private int? maxBatchSize;
    private bool useRelationalNulls;
    private string migrationsAssembly;
    private string migrationsHistoryTableName;
    private string migrationsHistoryTableSchema;

    protected RelationalOptionsExtension()
    {
    }

    protected RelationalOptionsExtension(RelationalOptionsExtension copyFrom)
    {
      connectionString = copyFrom.connectionString;
      connection = copyFrom.connection;
      commandTimeout = copyFrom.commandTimeout;
      maxBatchSize = copyFrom.maxBatchSize;
      useRelationalNulls = copyFrom.useRelationalNulls;
      migrationsAssembly = copyFrom.migrationsAssembly;
      migrationsHistoryTableName = copyFrom.migrationsHistoryTableName;
      migrationsHistoryTableSchema = copyFrom.migrationsHistoryTableSchema;
    }

    protected abstract RelationalOptionsExtension Clone();

    public virtual string ConnectionString => connectionString;
    public virtual DbConnection Connection => connection;
    public virtual int? CommandTimeout => commandTimeout;
    public virtual int? MaxBatchSize => maxBatchSize;
    public virtual bool UseRelationalNulls => useRelationalNulls;
    public virtual string MigrationsAssembly => migrationsAssembly;
    public virtual string MigrationsHistoryTableName => migrationsHistoryTableName;
    public virtual string MigrationsHistoryTableSchema => migrationsHistoryTableSchema;

    public virtual RelationalOptionsExtension WithConnectionString(string connectionString)
    {
      var clone = Clone();
      clone.connectionString = connectionString;
      return clone;
    }

    public virtual RelationalOptionsExtension WithConnection(DbConnection connection)
    {
      var clone = Clone();
      clone.connection = connection;
      return clone;
    }

    public virtual RelationalOptionsExtension WithCommandTimeout(int? commandTimeout)
    {
      var clone = Clone();
      clone.commandTimeout = commandTimeout;
      return clone;
    }

    public virtual RelationalOptionsExtension WithMaxBatchSize(int? maxBatchSize)
    {
      var clone = Clone();
      clone.maxBatchSize = maxBatchSize;
      return clone;
    }

    public virtual RelationalOptionsExtension WithUseRelationalNulls(bool useRelationalNulls)
    {
      var clone = Clone();
      clone.useRelationalNulls = useRelationalNulls;
      return clone;
    }

    public virtual RelationalOptionsExtension WithMigrationsHistoryTableName(string name, string schema)
    {
      var clone = Clone();
      clone.migrationsHistoryTableName = name;
      clone.migrationsHistoryTableSchema = schema;
      return clone;
    }

    public static RelationalOptionsExtension Extract(IDbContextOptions options)
    {
      var extensions = options.Extensions.OfType<RelationalOptionsExtension>().ToList();
      if (extensions.Count == 0)
        throw new InvalidOperationException("No relational database providers are configured.");
      if (extensions.Count > 1)
        throw new InvalidOperationException("Multiple relational database providers are configured.");
      return extensions[0];
    }

    public abstract bool ApplyServices(IServiceCollection services);

    public virtual long GetServiceProviderHashCode() => 0;

    public virtual void Validate(IDbContextOptions options)
    {
    }

    public virtual string LogFragment => connectionString ?? string.Empty;
  }

  public abstract class RelationalDbContextOptionsBuilder<TBuilder, TExtension>
    where TBuilder : RelationalDbContextOptionsBuilder<TBuilder, TExtension>
    where TExtension : RelationalOptionsExtension, new()
  {
    protected RelationalDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
    {
      OptionsBuilder = optionsBuilder ?? throw new ArgumentNullException(nameof(optionsBuilder));
    }

    protected virtual DbContextOptionsBuilder OptionsBuilder { get; }

    public virtual TBuilder MaxBatchSize(int maxBatchSize) => WithOption(e => (TExtension)e.WithMaxBatchSize(maxBatchSize));
    public virtual TBuilder CommandTimeout(int? commandTimeout) => WithOption(e => (TExtension)e.WithCommandTimeout(commandTimeout));
    public virtual TBuilder UseRelationalNulls(bool useRelationalNulls = true) => WithOption(e => (TExtension)e.WithUseRelationalNulls(useRelationalNulls));
    public virtual TBuilder MigrationsHistoryTable(string tableName, string schema = null) => WithOption(e => (TExtension)e.WithMigrationsHistoryTableName(tableName, schema));

    /* Replaces the registered extension by a changed copy. */
    protected virtual TBuilder WithOption(Func<TExtension, TExtension> setAction)
    {
      ((IDbContextOptionsBuilderInfrastructure)OptionsBuilder).AddOrUpdateExtension(setAction(OptionsBuilder.Options.FindExtension<TExtension>() ?? new TExtension()));
      return (TBuilder)this;
    }
  }

  /* Adds services to a collection with TryAdd, so that services registered before win. */
  public class ServiceCollectionMap
  {
    public ServiceCollectionMap(IServiceCollection serviceCollection)
    {
      ServiceCollection = serviceCollection;
    }

    public virtual IServiceCollection ServiceCollection { get; }

    public virtual ServiceCollectionMap TryAddSingleton<TService, TImplementation>() where TService : class where TImplementation : class, TService
    {
      ServiceCollection.TryAddSingleton<TService, TImplementation>();
      return this;
    }

    public virtual ServiceCollectionMap TryAddScoped<TService, TImplementation>() where TService : class where TImplementation : class, TService
    {
      ServiceCollection.TryAddScoped<TService, TImplementation>();
      return this;
    }
  }

  public class EntityFrameworkRelationalServicesBuilder
  {
    /* The lifetime of each service EF Core knows; services not listed are scoped. */
    private static readonly Dictionary<Type, ServiceLifetime> Lifetimes = new Dictionary<Type, ServiceLifetime>
    {
      { typeof(ISqlGenerationHelper), ServiceLifetime.Singleton },
      { typeof(IRelationalTypeMapper), ServiceLifetime.Singleton },
      { typeof(IDatabaseProvider), ServiceLifetime.Singleton },
      { typeof(IRelationalCommandBuilderFactory), ServiceLifetime.Singleton },
      { typeof(ISingletonOptions), ServiceLifetime.Singleton },
      { typeof(Metadata.IRelationalAnnotationProvider), ServiceLifetime.Singleton },
      { typeof(Migrations.IMigrationsAnnotationProvider), ServiceLifetime.Singleton },
      { typeof(IModelSource), ServiceLifetime.Singleton },
      { typeof(IModelValidator), ServiceLifetime.Singleton },
      { typeof(Update.IUpdateSqlGenerator), ServiceLifetime.Singleton },
      { typeof(ValueGeneration.IValueGeneratorCache), ServiceLifetime.Singleton },
      { typeof(Query.ExpressionTranslators.IMemberTranslator), ServiceLifetime.Singleton },
      { typeof(Query.ExpressionTranslators.ICompositeMethodCallTranslator), ServiceLifetime.Singleton },
      { typeof(Query.Sql.IQuerySqlGeneratorFactory), ServiceLifetime.Singleton },
      { typeof(Query.Expressions.ISelectExpressionFactory), ServiceLifetime.Singleton },
    };

    public EntityFrameworkRelationalServicesBuilder(IServiceCollection serviceCollection)
    {
      ServiceCollection = serviceCollection ?? throw new ArgumentNullException(nameof(serviceCollection));
    }

    protected IServiceCollection ServiceCollection { get; }

    /// <summary>
    /// A service type missing from this table is given the scoped lifetime here, whereas EF Core
    /// looks each service up in its own full table of services and throws for a type that is not
    /// one of them.
    /// </summary>
    private static ServiceLifetime LifetimeOf(Type serviceType) => Lifetimes.TryGetValue(serviceType, out var l) ? l : ServiceLifetime.Scoped;

    public virtual EntityFrameworkRelationalServicesBuilder TryAdd<TService, TImplementation>() where TService : class where TImplementation : class, TService
    {
      ServiceCollection.TryAdd(new ServiceDescriptor(typeof(TService), typeof(TImplementation), LifetimeOf(typeof(TService))));
      return this;
    }

    public virtual EntityFrameworkRelationalServicesBuilder TryAdd<TService, TImplementation>(Func<IServiceProvider, TImplementation> factory) where TService : class where TImplementation : class, TService
    {
      ServiceCollection.TryAdd(new ServiceDescriptor(typeof(TService), factory, LifetimeOf(typeof(TService))));
      return this;
    }

    public virtual EntityFrameworkRelationalServicesBuilder TryAddProviderSpecificServices(Action<ServiceCollectionMap> serviceMap)
    {
      serviceMap(new ServiceCollectionMap(ServiceCollection));
      return this;
    }

    /* The relational defaults the provider's services are built on. */
    public virtual EntityFrameworkRelationalServicesBuilder TryAddCoreServices()
    {
      var s = ServiceCollection;
      s.TryAddSingleton<IRelationalCommandBuilderFactory, RelationalCommandBuilderFactory>();
      s.TryAddSingleton<IRawSqlCommandBuilder, RawSqlCommandBuilder>();
      s.TryAddSingleton<Metadata.IRelationalAnnotationProvider, RelationalAnnotationProvider>();
      s.TryAddSingleton<IRelationalValueBufferFactoryFactory, RelationalValueBufferFactoryFactory>();
      s.TryAddSingleton<Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Database.Command>, Diagnostics.DiagnosticsLogger<DbLoggerCategory.Database.Command>>();
      s.TryAddSingleton<Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Database.Connection>, Diagnostics.DiagnosticsLogger<DbLoggerCategory.Database.Connection>>();
      s.TryAddSingleton<Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Model.Validation>, Diagnostics.DiagnosticsLogger<DbLoggerCategory.Model.Validation>>();
      s.TryAddSingleton<Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Migrations>, Diagnostics.DiagnosticsLogger<DbLoggerCategory.Migrations>>();
      s.TryAddSingleton<Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Model>, Diagnostics.DiagnosticsLogger<DbLoggerCategory.Model>>();
      s.TryAddSingleton<Microsoft.Extensions.Logging.ILoggerFactory, Microsoft.Extensions.Logging.LoggerFactory>();
      s.TryAddSingleton<TypeMapperDependencies>();
      s.TryAddSingleton<RelationalTypeMapperDependencies>();
      s.TryAddSingleton<RelationalSqlGenerationHelperDependencies>();
      s.TryAddSingleton<ModelSourceDependencies>();
      s.TryAddSingleton<ModelValidatorDependencies>();
      s.TryAddSingleton<RelationalModelValidatorDependencies>();
      s.TryAddSingleton<Migrations.MigrationsAnnotationProviderDependencies>();
      s.TryAddSingleton<Update.UpdateSqlGeneratorDependencies>();
      s.TryAddSingleton<ValueGeneration.ValueGeneratorCacheDependencies>();
      s.TryAddSingleton<Query.Sql.QuerySqlGeneratorDependencies>();
      s.TryAddSingleton<Query.Expressions.SelectExpressionDependencies>();
      s.TryAddSingleton<Query.ExpressionTranslators.RelationalCompositeMemberTranslatorDependencies>();
      s.TryAddSingleton<Query.ExpressionTranslators.RelationalCompositeMethodCallTranslatorDependencies>();
      s.TryAddSingleton<Metadata.Conventions.Internal.RelationalConventionSetBuilderDependencies>();
      s.TryAddScoped<RelationalConnectionDependencies>();
      s.TryAddScoped<RelationalDatabaseCreatorDependencies>();
      s.TryAddScoped<Migrations.HistoryRepositoryDependencies>();
      s.TryAddScoped<ValueGeneration.ValueGeneratorSelectorDependencies>();
      s.TryAddScoped<Migrations.IMigrationsModelDiffer, Migrations.Internal.MigrationsModelDiffer>();
      s.TryAddScoped<Migrations.IMigrationCommandExecutor, Migrations.MigrationCommandExecutor>();
      s.TryAddScoped<ICurrentDbContext, CurrentDbContext>();
      s.TryAddScoped<Metadata.IModel>(p => p.GetRequiredService<IModelSource>().GetModel(p.GetRequiredService<ICurrentDbContext>().Context, null, null));
      return this;
    }
  }

  public interface ICurrentDbContext
  {
    DbContext Context { get; }
  }

  public class CurrentDbContext : ICurrentDbContext
  {
    public CurrentDbContext(DbContext context)
    {
      Context = context;
    }

    public virtual DbContext Context { get; }
  }

  public class DatabaseFacade : IInfrastructure<IServiceProvider>
  {
    private readonly DbContext context;

    public DatabaseFacade(DbContext context)
    {
      this.context = context;
    }

    IServiceProvider IInfrastructure<IServiceProvider>.Instance => context.ContextServices;

    /* The provider's name: the name of the assembly that holds its options extension. */
    public virtual string ProviderName => context.ContextServices.GetService<IDatabaseProvider>()?.Name;

    public virtual bool EnsureCreated() => context.ContextServices.GetRequiredService<IRelationalDatabaseCreator>().EnsureCreated();
    public virtual bool EnsureDeleted() => context.ContextServices.GetRequiredService<IRelationalDatabaseCreator>().EnsureDeleted();
  }
}

namespace Microsoft.EntityFrameworkCore
{
  public class DbContextOptions : IDbContextOptions
  {
    private readonly Dictionary<Type, IDbContextOptionsExtension> extensions;

    public DbContextOptions()
      : this(new Dictionary<Type, IDbContextOptionsExtension>())
    {
    }

    protected DbContextOptions(IReadOnlyDictionary<Type, IDbContextOptionsExtension> extensions)
    {
      this.extensions = extensions.ToDictionary(p => p.Key, p => p.Value);
    }

    public virtual IEnumerable<IDbContextOptionsExtension> Extensions => extensions.Values;

    public virtual TExtension FindExtension<TExtension>() where TExtension : class, IDbContextOptionsExtension =>
      extensions.TryGetValue(typeof(TExtension), out var e) ? (TExtension)e : null;

    public virtual DbContextOptions WithExtension<TExtension>(TExtension extension) where TExtension : class, IDbContextOptionsExtension
    {
      var copy = new Dictionary<Type, IDbContextOptionsExtension>(extensions);
      copy[typeof(TExtension)] = extension;
      return new DbContextOptions(copy);
    }
  }

  public class DbContextOptionsBuilder : IDbContextOptionsBuilderInfrastructure
  {
    public DbContextOptionsBuilder()
      : this(new DbContextOptions())
    {
    }

    public DbContextOptionsBuilder(DbContextOptions options)
    {
      Options = options;
    }

    public virtual DbContextOptions Options { get; private set; }

    public virtual bool IsConfigured => Options.Extensions.Any(e => e.ApplyServices(new ServiceCollection()));

    void IDbContextOptionsBuilderInfrastructure.AddOrUpdateExtension<TExtension>(TExtension extension)
    {
      Options = Options.WithExtension(extension);
    }
  }

  public static class DbLoggerCategory
  {
    public const string Name = "Microsoft.EntityFrameworkCore";

    public class Database
    {
      public class Command
      {
      }

      public class Connection
      {
      }

      public class Transaction
      {
      }
    }

    public class Model
    {
      public class Validation
      {
      }
    }

    public class Migrations
    {
    }

    public class Query
    {
    }

    public class Scaffolding
    {
    }

    public class Update
    {
    }
  }

  /* A context over the options: its services are those the options' extensions register, resolved in a
     scope of their own. */
  public class DbContext : IDisposable, IInfrastructure<IServiceProvider>
  {
    private IServiceScope scope;

    public DbContext(DbContextOptions options)
    {
      Options = options ?? throw new ArgumentNullException(nameof(options));
    }

    protected DbContext()
      : this(new DbContextOptions())
    {
    }

    public virtual DbContextOptions Options { get; private set; }

    protected internal virtual void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
    }

    internal IServiceProvider ContextServices
    {
      get
      {
        if (scope == null)
        {
          // The service provider is built for this context alone, on first use. EF Core instead
          // caches the internal provider across contexts whose options match, so here
          // GetServiceProviderHashCode has no effect and each context gets fresh singletons.
          var builder = new DbContextOptionsBuilder(Options);
          OnConfiguring(builder);
          Options = builder.Options;
          var services = new ServiceCollection();
          services.AddSingleton<IDbContextOptions>(Options);
          services.AddSingleton(Options);
          services.AddScoped(p => this);
          foreach (var extension in Options.Extensions)
            extension.ApplyServices(services);
          var provider = services.BuildServiceProvider();
          foreach (var singletonOptions in provider.GetServices<ISingletonOptions>())
            singletonOptions.Initialize(Options);
          scope = provider.CreateScope();
        }
        return scope.ServiceProvider;
      }
    }

    IServiceProvider IInfrastructure<IServiceProvider>.Instance => ContextServices;

    /// <summary>
    /// A new facade on each read, where EF Core keeps one facade per context and returns it every
    /// time.
    /// </summary>
    public virtual DatabaseFacade Database => new DatabaseFacade(this);

    public virtual void Dispose()
    {
      // Clearing the scope lets a later use of this context build its services again. EF Core
      // instead throws ObjectDisposedException on any use of a disposed context.
      scope?.Dispose();
      scope = null;
    }
  }

  public static class AccessorExtensions
  {
    /// <summary>
    /// A service that is not registered gives null here, unlike EF Core, which throws
    /// InvalidOperationException when it cannot resolve the service.
    /// </summary>
    public static TService GetService<TService>(this IInfrastructure<IServiceProvider> accessor) =>
      (TService)accessor.Instance.GetService(typeof(TService));
  }

  public static class RelationalDatabaseFacadeExtensions
  {
    public static DbConnection GetDbConnection(this DatabaseFacade databaseFacade) =>
      ((IInfrastructure<IServiceProvider>)databaseFacade).Instance.GetRequiredService<IRelationalConnection>().DbConnection;
  }
}
