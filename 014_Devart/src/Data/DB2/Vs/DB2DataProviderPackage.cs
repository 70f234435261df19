/*
 * Defines a Visual Studio package for the DB2 data provider. It registers DB2ProviderObjectFactory
 * as an asynchronous service and supplies fixed product name, description, version and edition
 * strings. InitializeAsync first runs the base initialization and then adds the service with
 * CreateService as its creator, so the factory is built only when something requests it. GetAddin
 * creates the DB2 add-in on first use and returns the same instance after that.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using Devart.Common.Addin;
using Devart.Common.Vs;
using Devart.Common.Vs.DDEX;
using Devart.Data.DB2.Addin;
using Devart.Data.DB2.Vs.DDEX;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Data.DB2.Vs
{
  /// <summary>
  /// The two ProvideAutoLoad attributes load the package in the background whether or not a
  /// solution is open. ProvideService with IsAsyncQueryable matches the asynchronous AddService
  /// call made in InitializeAsync.
  /// </summary>
  [ProvideAutoLoad(UIContextGuids80.NoSolution, PackageAutoLoadFlags.BackgroundLoad)]
  [ProvideAutoLoad(VSConstants.UICONTEXT.SolutionExists_string, PackageAutoLoadFlags.BackgroundLoad)]
  [ComVisible(true)]
  [ProvideMenuResource(1000, 1)]
  [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
  [Guid("083DEC05-561E-4C73-AE3A-3304C3FB4E8E")]
  [ProvideService(typeof(DB2ProviderObjectFactory), ServiceName = "DB2 Provider Object Factory", IsAsyncQueryable = true)]
  class DB2DataProviderPackage : DataProviderPackageBase, IVsInstalledProduct
  {
    public DB2DataProviderPackage()
      : base() { }

    protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
    {
      // The base initialization must finish before the service is added. The final true argument
      // promotes the service so it can be requested outside this package.
      await base.InitializeAsync(cancellationToken, progress);

      ((IAsyncServiceContainer)this).AddService(typeof(DB2ProviderObjectFactory), CreateService, true);
    }

    private Task<object> CreateService(IAsyncServiceContainer container,
      CancellationToken cancellationToken, Type serviceType)
    {
      // Only the factory type gets an instance; any other requested type yields a null result.
      if (serviceType == typeof(DB2ProviderObjectFactory))
      {
        return Task.FromResult(new DB2ProviderObjectFactory() as object);
      }
      return Task.FromResult(null as object);
    }

    protected override Guid GetPackageId()
    {
      return PackageIds.guidDB2DataProviderPackagePkg;
    }
    protected override string GetProductName()
    {
      return "Devart dotConnect for DB2";
    }
    protected override string GetProductDescription()
    {
      return "Devart dotConnect for DB2" + Environment.NewLine + 
             "Copyright © " + "2013" + "-" + "2024" + " Devart. All rights reserved." + Environment.NewLine + 
             "Web: " + "https://www.dbconnector.example/db2/" + Environment.NewLine + 
             "Support:support@dbconnector.example";
    }

    protected override string GetProductVersion()
    {
      return "4.1.10.0";
    }

    protected override AddinBase GetAddin()
    {
      // The add-in is created once and cached in driverHelper, so every later call returns that
      // same object.
      if (driverHelper == null)
        driverHelper = new DB2Addin();

      return driverHelper;
    }
    protected override string GetProductShortName()
    {
      return "dotConnect for DB2";
    }
    protected override string GetProductMajorVersion()
    {
      // Passes the full version string and 2 to TruncateVersion, so the result follows any change
      // made to GetProductVersion.
      return global::Devart.Common.Utils.TruncateVersion(GetProductVersion(), 2);
    }
    protected override string GetEditionName()
    {
      return "Trial";
    }
  }
}
