/*
 * Holds the provider's singleton options and works out the server version on demand from the
 * options extension captured by Initialize. Initialize must run before the first GetServerVersion,
 * because the version is created from the stored extension. Validate only checks the options it is
 * given and stores nothing.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Devart.Common.Entity
{
  internal abstract class SingletonOptionsBase : ProviderOptions2, ISingletonOptions
  {
    protected abstract RelationalOptionsExtension FindOptionsExtension(IDbContextOptions contextOptions);

    protected abstract ProviderVersionBase CreateServerVersion(RelationalOptionsExtension extension);

    public SingletonOptionsBase()
    {
      // The Lazy is bound here but does no work until GetServerVersion first reads its Value.
      this.lazyServerVersion = new Lazy<ProviderVersionBase>(new Func<ProviderVersionBase>(this.LoadServerVersion));
    }

    public void Initialize(IDbContextOptions contextOptions)
    {
      this.optionsExtension = this.FindOptionsExtension(contextOptions);
    }

    public void Validate(IDbContextOptions contextOptions)
    {
      // Checks the extension found in the options passed in.
      RelationalOptionsExtension extension = this.FindOptionsExtension(contextOptions);
      if (extension == null || (string.IsNullOrEmpty(extension.ConnectionString) && extension.Connection == null))
        throw new InvalidOperationException("No connection or connection string.");
    }

    public ProviderVersionBase GetServerVersion()
    {
      try
      {
        if (this.lazyServerVersion != null)
          return this.lazyServerVersion.Value;
        if (this.serverVersion == null)
          this.serverVersion = this.CreateServerVersion(this.optionsExtension);
        return this.serverVersion;
      }
      catch
      {
        // In its default mode, Lazy caches any exception its factory throws, so the Lazy is
        // dropped here. Later calls fall to the serverVersion path and retry CreateServerVersion
        // until one call succeeds.
        this.lazyServerVersion = (Lazy<ProviderVersionBase>) null;
        throw;
      }
    }

    ProviderVersionBase ProviderOptions2.GetServerVersion()
    {
      return this.GetServerVersion();
    }

    private ProviderVersionBase LoadServerVersion()
    {
      return this.CreateServerVersion(this.optionsExtension);
    }

    private ProviderVersionBase serverVersion;
    private Lazy<ProviderVersionBase> lazyServerVersion;
    private RelationalOptionsExtension optionsExtension;
  }
}
