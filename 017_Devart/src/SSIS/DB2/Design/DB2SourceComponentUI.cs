/*
 * The type DB2Source names in its UITypeName: the designer creates it, hands it the component's
 * metadata and calls Edit, which shows the DB2 source editor as a dialog.
 */
using System;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.DB2.Design;

public class DB2SourceComponentUI : IDtsComponentUI
{
    private IDTSComponentMetaData100 metaData;
    private IServiceProvider serviceProvider;

    public void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider)
    {
        metaData = dtsComponentMetadata;
        this.serviceProvider = serviceProvider;
    }

    public bool Edit(IWin32Window parentWindow, Variables variables, Connections connections)
    {
        // The editor edits the component's saved command, so it opens as not new.
        using (Form editor = ConnectionEditorHost.Helper.CreateEditor(serviceProvider, metaData, variables, connections, false))
        {
            return editor.ShowDialog(parentWindow) == DialogResult.OK;
        }
    }
}
