/*
 * Registers the DB2 implementations of EF Core's relational services in a service collection. Each
 * TryAdd registers a service only when it has no registration yet, so services added before this
 * call take precedence. TryAddCoreServices then fills every remaining service with EF Core's
 * defaults, which is why it comes last.
 */
using System;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.Extensions.DependencyInjection;

namespace Devart.Data.DB2.Entity
{
  internal static class DB2ServiceCollectionExtensions
  {
    public static IServiceCollection AddDB2EntityServices(this IServiceCollection services)
    {
      ArgumentValidator.ThrowIfNull((object) services, "services");
      // ISingletonOptions is resolved through the ProviderOptions2 singleton, which is itself
      // registered as DB2SingletonOptions. Code that resolves either interface from a provider
      // therefore gets the same instance, so state stored by Initialize is visible to later
      // GetServerVersion calls.
      new EntityFrameworkRelationalServicesBuilder(services).TryAdd<IConventionSetBuilder, DB2ConventionSetBuilder>().TryAdd<IMemberTranslator, Db2MemberTranslator>().TryAdd<ICompositeMethodCallTranslator, Db2MethodCallTranslator>().TryAdd<ISelectExpressionFactory, EntitySelectExpressionFactory>().TryAdd<IQueryCompilationContextFactory, DB2QueryCompilationContextFactory>().TryAdd<IEntityQueryModelVisitorFactory, Db2QueryModelVisitorFactory>().TryAdd<IRelationalTypeMapper, DB2TypeMapper>().TryAdd<IDatabaseProvider, DatabaseProvider<DB2OptionsExtension>>().TryAdd<IValueGeneratorSelector, EntityValueGeneratorSelector>().TryAdd<IValueGeneratorCache, DB2ValueGeneratorCache>().TryAdd<ISqlGenerationHelper, DB2SqlGenerationHelper>().TryAdd<IModelSource, DB2ModelSource>().TryAdd<IMigrationsAnnotationProvider, DB2MigrationsAnnotationProvider>().TryAdd<IModelValidator, DB2ModelValidator>().TryAdd<IUpdateSqlGenerator, Db2UpdateSqlGenerator>().TryAdd<IModificationCommandBatchFactory, DB2ModificationBatchFactory>().TryAdd<IRelationalConnection, DB2RelationalConnection>().TryAdd<IMigrationsSqlGenerator, global::Devart.Data.DB2.Entity.Migrations.DB2EntityMigrationSqlGenerator>().TryAdd<IRelationalDatabaseCreator, DB2DatabaseCreator>().TryAdd<IHistoryRepository, DB2HistoryRepository>().TryAdd<IQuerySqlGeneratorFactory, DB2QuerySqlGeneratorFactory>().TryAdd<ISingletonOptions, ProviderOptions2>((Func<IServiceProvider, ProviderOptions2>) (provider => provider.GetService<ProviderOptions2>())).TryAddProviderSpecificServices((Action<ServiceCollectionMap>) (map => map.TryAddSingleton<ProviderOptions2, DB2SingletonOptions>())).TryAddCoreServices();
      return services;
    }
  }
}
