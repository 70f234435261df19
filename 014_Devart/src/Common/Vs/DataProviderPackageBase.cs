/*
 * The async Visual Studio package base of a data provider: after the shell's own initialisation it
 * hands the menu command service to the provider's add-in, and it answers the About box's
 * product calls (IVsInstalledProduct) from the product name, version, edition and description
 * that the provider's package supplies.
 */
using System;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;

using Devart.Common.Addin;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Common.Vs
{
  public abstract class DataProviderPackageBase : AsyncPackage, IVsInstalledProduct
  {
    /// <summary>
    /// Resource ids of the About box icon and the splash bitmap in the package's resources.
    /// </summary>
    internal const uint AboutBoxIconId = 101;
    internal const uint SplashBitmapId = 300;

    /// <summary>
    /// The add-in, created by GetAddin on first request.
    /// </summary>
    protected AddinBase driverHelper;

    protected DataProviderPackageBase()
    {
    }

    /// <summary>
    /// The add-in gets the package as its service provider and its commands go to the menu command
    /// service, in the command set of the package id.
    /// </summary>
    protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
    {
      await base.InitializeAsync(cancellationToken, progress);

      AddinBase addin = GetAddin();
      if (addin != null)
      {
        IMenuCommandService commands = await GetServiceAsync(typeof(IMenuCommandService)) as IMenuCommandService;
        addin.Initialize(this, commands, GetPackageId());
      }
    }

    protected abstract Guid GetPackageId();
    protected abstract string GetProductName();
    protected abstract string GetProductDescription();
    protected abstract string GetProductVersion();
    protected abstract AddinBase GetAddin();
    protected abstract string GetProductShortName();
    protected abstract string GetProductMajorVersion();
    protected abstract string GetEditionName();

    #region IVsInstalledProduct

    public int IdBmpSplash(out uint pIdBmp)
    {
      pIdBmp = SplashBitmapId;
      return VSConstants.S_OK;
    }

    public int IdIcoLogoForAboutbox(out uint pIdIco)
    {
      pIdIco = AboutBoxIconId;
      return VSConstants.S_OK;
    }

    public int OfficialName(out string pbstrName)
    {
      pbstrName = GetProductName();
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The version with the edition, e.g. "4.1.10.0 Trial".
    /// </summary>
    public int ProductID(out string pbstrPID)
    {
      pbstrPID = GetProductVersion() + " " + GetEditionName();
      return VSConstants.S_OK;
    }

    public int ProductDetails(out string pbstrProductDetails)
    {
      pbstrProductDetails = GetProductDescription();
      return VSConstants.S_OK;
    }

    #endregion
  }
}
