/*
 * Registers the DB2 source adapter with the SSIS data flow. Its editor is found through an
 * assembly-qualified name built from ProductInfo constants, so the assembly name and file version
 * must match the design assembly. All pipeline behavior comes from SourceComponentBase; only
 * Helper is supplied here.
 */
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline;

namespace Devart.SSIS.DB2;

/// <summary>
/// Represents a Devart DB2 source component.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
[DtsPipelineComponent(DisplayName = @"Devart DB2 Source",
           ComponentType = ComponentType.SourceAdapter,
           Description = @"Extracts data from the DB2 database.",
           LocalizationType = typeof(DB2Source),
           UITypeName = @"Devart.SSIS.DB2.Design.DB2SourceComponentUI, " + ProductInfo.AssemblyName + @", Version="
           + ProductInfo.FileVersion + @", Culture=Neutral, PublicKeyToken=09af7300eec23701",
           IconResource = @"Devart.SSIS.DB2.Images.db2source.ico",
           CurrentVersion = 0)]
public class DB2Source : Common.SourceComponentBase
{
    internal override Common.ComponentHelper Helper
    {
        // Returns the same helper as the DB2 connection manager, so the source and the manager
        // share one ComponentHelper instance.
        get { return ConnectionEditorHost.Helper; }
    }
}
