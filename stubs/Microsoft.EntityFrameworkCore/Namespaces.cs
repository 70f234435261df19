/* Stand-in: namespaces of EF Core 2.2 that the DB2 provider's files import without taking a type from
   them here. */
namespace Microsoft.EntityFrameworkCore.ChangeTracking { internal static class NamespaceMarker { } }
namespace Microsoft.EntityFrameworkCore.Metadata.ValueGeneration { internal static class NamespaceMarker { } }
namespace Microsoft.EntityFrameworkCore.ValueGeneration.Internal { internal static class NamespaceMarker { } }
namespace Microsoft.EntityFrameworkCore.Query.ExpressionTranslators.Internal { internal static class NamespaceMarker { } }
namespace Microsoft.EntityFrameworkCore.Query.ExpressionVisitors.Internal { internal static class NamespaceMarker { } }
namespace Microsoft.EntityFrameworkCore.Query.Sql.Internal { internal static class NamespaceMarker { } }
namespace Microsoft.Extensions.Logging.Abstractions.Internal { internal static class NamespaceMarker { } }
