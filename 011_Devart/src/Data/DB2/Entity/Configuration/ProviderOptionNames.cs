/*
 * Holds the names of DB2 provider options as internal string constants. The class has no state or
 * behaviour, and each value equals the constant's own name except ProviderNamespace.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions.Internal;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;
using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators.Internal;
using Microsoft.EntityFrameworkCore.Query.ExpressionVisitors;
using Microsoft.EntityFrameworkCore.Query.ExpressionVisitors.Internal;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;


namespace Devart.Data.DB2.Entity.Configuration
{
    internal static class ProviderOptionNames
    {
      /// <summary>
      /// The value is the namespace one level above this class's own
      /// Devart.Data.DB2.Entity.Configuration. It is a literal, so renaming that namespace does not
      /// update it.
      /// </summary>
      internal const string ProviderNamespace = "Devart.Data.DB2.Entity";

      internal const string UseNonUnicodeStrings = "UseNonUnicodeStrings";

      internal const string UseNonLobStrings = "UseNonLobStrings";

      internal const string UseDateTimeAsDate= "UseDateTimeAsDate";

      internal const string CaseInsensitiveComparison = "CaseInsensitiveComparison";

      internal const string Authorization = "Authorization";

      internal const string TableTablespace = "TableTablespace";

      internal const string IndexTablespace = "IndexTablespace";

      internal const string LongTablespace = "LongTablespace";

      internal const string NumericIdentityBehavior = "NumericIdentityBehavior";
    }
}
