/*
 * Registers a Visual Studio data provider package for DB2. On initialization it adds a service for
 * DB2ProviderObjectFactory that is built only when first requested, then hands off to the base
 * class's initialization. The remaining overrides give the base class fixed product strings, the
 * command set GUID and an add-in helper that is cached after first use.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Resources;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Data.DB2.Addin;
using Devart.Common;
using Devart.Common.Addin;
using Devart.Data.DB2.Vs.DDEX;
using Devart.Common.Vs;

namespace Devart.Data.DB2.Vs
{
  /// <summary>
  /// This is the class that implements the package exposed by this assembly.
  /// </summary>
  [ProvideMenuResource(1000, 1)]
  [ProvideLoadKey("Standard", "1.0", "dotConnect for DB2", "Devart Software Development", 1006)]
  [DefaultRegistryRoot("Microsoft\\VisualStudio\\10.0")]
  [ComVisible(true)]
  [Guid("083DEC05-561E-4C73-AE3A-3304C3FB4E8E")]
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [ProvideService(typeof(DB2ProviderObjectFactory), ServiceName="DB2 Provider Object Factory")]
  internal class DB2DataProviderPackage : DataProviderPackageBase, IVsInstalledProduct
  {

    /// <summary>
    /// Default constructor of the package.
    /// </summary>
    public DB2DataProviderPackage()
    {
    }

    /// <summary>
    /// The ServiceCreatorCallback delays building the factory until the service is first requested,
    /// and the final true promotes the registration to the parent service container.
    /// </summary>
    protected override void InitializePackage()
    {
      ((IServiceContainer)this).AddService(typeof(DB2ProviderObjectFactory), new ServiceCreatorCallback(this.CreateService), true);
      base.InitializePackage();
    }

    private object CreateService(IServiceContainer container, Type serviceType)
    {
      // Only the factory type is recognized; a request for any other type gets null.
      if (serviceType == typeof(DB2ProviderObjectFactory))
      {
        return new DB2ProviderObjectFactory();
      }
      return null;
    }

    protected override System.Guid GuidVsPackageCmdSet
    {
      get { return GuidList.guidDB2Vs_CmdSet; }
    }

    protected override string ProviderName
    {
      get { return "Devart dotConnect for DB2"; }
    }

    protected override string ProviderDetails
    {
      get { return "Devart dotConnect for DB2\r\nCopyright © 2013-2020 Devart. All rights reserved.\r\nWeb: http://www.vendor.example/dotconnect/db2\r\nSupport:support@vendor.example"; }
    }

    protected override string ProviderID
    {
      get { return "2.6.951.0"; }
    }

    protected override AddinHelperBase AddinHelper
    {
      get
      {
        // The helper is created on first access and the same instance is returned on every later
        // read.
        if (addinHelper == null)
        {
          addinHelper = new DB2AddinHelper();
        }
        return addinHelper;
      }
    }

    protected override string ProductShortName
    {
      get { return "dotConnect for DB2"; }
    }

    protected override string ShortVersion
    {
      // Passes the same version literal that ProviderID returns, with 2 as the count argument.
      get { return Utils.TruncateVersion("2.6.951.0", 2); }
    }

    protected override string EditionName
    {
      get { return "Trial"; }
    }
  }
}
