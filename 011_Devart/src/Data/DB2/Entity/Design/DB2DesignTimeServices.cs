/*
 * Registers the DB2 implementations of Entity Framework Core design-time services as singletons:
 * database model reading, scaffolding code generation and type mapping. ProviderOptions2 is bound
 * to DB2FallbackOptions. ISingletonOptions is resolved through that same registration, so both
 * service types share one instance.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace Devart.Data.DB2.Entity.Design
{
    public class DB2DesignTimeServices : IDesignTimeServices
    {
        public void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
        {
            serviceCollection
                .AddSingleton<IDatabaseModelFactory, DB2DatabaseModelFactory>()
                .AddSingleton<IScaffoldingProviderCodeGenerator, DB2ProviderCodeGenerator>()
                .AddSingleton<IRelationalTypeMapper, DB2TypeMapper>()
                .AddSingleton<IAnnotationCodeGenerator, AnnotationCodeGenerator>()
                .AddSingleton<ISingletonOptions, ProviderOptions2>(p => p.GetService<ProviderOptions2>())
                .AddSingleton<ProviderOptions2, DB2FallbackOptions>();
        }
    }
}
