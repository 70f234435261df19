namespace Devart.SSIS.DB2;

/// <summary>
/// Product and file version information.
/// </summary>
public class ProductInfo
{
    /// <summary>
    /// Suffix of tasks and connections assembly name.
    /// </summary>
    internal const string VersionSuffix = ".150";
    /// <summary>
    /// SSIS version string.
    /// </summary>
    internal const string SsisVersionName = "SSIS 2019";

    /// <summary>
    /// Base product version.
    /// </summary>
    public const string VersionBase = "1.0.0";

    /// <summary>
    /// Full product version.
    /// </summary>
    public const string Version = ProductInfo.VersionBase + ".0";

    /// <summary>
    /// Assembly name.
    /// </summary>
    internal const string AssemblyName = @"Devart.SSIS.DB2.150";

    /// <summary>
    /// Assembly version.
    /// </summary>
    internal const string FileVersion = ProductInfo.Version;

    /// <summary>
    /// Minimum version.
    /// </summary>
    internal const string MinimumVersion = "0.0.0";

    /// <summary>
    /// Component name.
    /// </summary>
    internal const string ProductName = "dotConnect for DB2";

    /// <summary>
    /// Component version.
    /// </summary>
    internal const string FullProductName = "dotConnect for DB2  SSIS 2019";

    /// <summary>
    /// Copyright.
    /// </summary>
    internal const string Copyright = "Copyright © Devart 2013-2024. All rights reserved.";
}
