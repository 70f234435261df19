/*
 * Links an SSIS pipeline component's runtime connections to the package's connection managers, and
 * pulls the designer host, component metadata and pipeline object out of a property-grid type
 * descriptor context. BindRuntimeConnections sets each runtime connection's ConnectionManager from
 * the Connections collection, and ClearRuntimeConnections sets every one of them back to null. The
 * context lookups check for an instance whose type is named "PipelinePropertiesWrapper" and read
 * its fields or properties by reflection. Reflection failures are swallowed, so callers get null
 * instead of an exception.
 */
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace Devart.SSIS.Common.Design
{
  internal class PipelineConnectionHelper
  {
    public static ConnectionManager GetFirstConnectionManager(IDTSComponentMetaData100 vMetaData, Connections connectionsService)
    {
      ConnectionManager obj = null;
      // Only the first runtime connection is examined. An empty collection, a blank ID or an ID
      // missing from connectionsService all give null rather than an exception.
      if (vMetaData.RuntimeConnectionCollection.Count > 0)
      {
        IDTSRuntimeConnection100 dtsRuntimeConnection100 = vMetaData.RuntimeConnectionCollection[0];
        if (!string.IsNullOrEmpty(dtsRuntimeConnection100.ConnectionManagerID) && connectionsService.Contains(dtsRuntimeConnection100.ConnectionManagerID))
          obj = connectionsService[dtsRuntimeConnection100.ConnectionManagerID];
      }
      return obj;
    }

    /// <summary>
    /// Attach Connection Manager Wrappers to MetaData
    /// </summary>
    public static void BindRuntimeConnections(IDTSComponentMetaData100 vMetaData, Connections connectionsService)
    {
      foreach (IDTSRuntimeConnection100 dtsRuntimeConnection100 in vMetaData.RuntimeConnectionCollection)
      {
        // Entries with an empty ID are skipped and keep the manager they already had. A non-empty
        // ID is used as an index with no Contains check, so it must exist in connectionsService.
        if (!string.IsNullOrEmpty(dtsRuntimeConnection100.ConnectionManagerID))
          dtsRuntimeConnection100.ConnectionManager = DtsConvert.GetExtendedInterface(connectionsService[dtsRuntimeConnection100.ConnectionManagerID]);
      }
    }

    /// <summary>
    /// Detach Connection Manager Wrappers from MetaData
    /// </summary>
    public static void ClearRuntimeConnections(IDTSComponentMetaData100 vMetaData)
    {
      // Every entry is reset, whatever its ID, so this also clears managers that the bind step
      // skipped.
      foreach (IDTSRuntimeConnection100 dtsRuntimeConnection100 in vMetaData.RuntimeConnectionCollection)
        dtsRuntimeConnection100.ConnectionManager = (IDTSConnectionManager100) null;
    }

    /// <summary>
    /// Получает службу дизайнера
    /// </summary>
    public static IDesignerHost GetDesignerHost(ITypeDescriptorContext context)
    {
      // Uses the context's container when it is a host, and otherwise falls back to asking the
      // context for the service.
      IDesignerHost designerHost = context.Container as IDesignerHost;
      if (designerHost == null)
        designerHost = (IDesignerHost) context.GetService(typeof (IDesignerHost));
      // For the wrapper type, the host returned by GetService on its private pipelineDesigner
      // replaces the one found above. If reflection throws, the earlier value is kept.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          object obj1 = context.Instance.GetType().InvokeMember("pipelineDesigner", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, (Binder) null, context.Instance, new object[0]);
          designerHost = (IDesignerHost) obj1.GetType().InvokeMember("GetService", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, (Binder) null, obj1, new object[1]{ (object) typeof (IDesignerHost) });
        }
        catch
        {
        }
      }
      return designerHost;
    }

    /// <summary>
    /// Получает Metadata компонента
    /// </summary>
    public static IDTSComponentMetaData100 GetComponentMetadata(ITypeDescriptorContext context)
    {
      IDTSComponentMetaData100 dtsComponentMetadatA10 = (IDTSComponentMetaData100) null;
      // The wrapper type is read from its private metadata field. Any other instance goes through
      // up to three public routes in turn: its own DtsComponentMetadata if it is an IComponent,
      // then BrowsableObject.DtsComponentMetadata, then SelectedObject.DtsComponentMetadata.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          dtsComponentMetadatA10 = (IDTSComponentMetaData100) context.Instance.GetType().InvokeMember("metadata", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, (Binder) null, context.Instance, new object[0]);
        }
        catch
        {
        }
      }
      else
      {
        if (context.Instance is IComponent)
        {
          try
          {
            dtsComponentMetadatA10 = (IDTSComponentMetaData100) context.Instance.GetType().InvokeMember("DtsComponentMetadata", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, context.Instance, new object[0]);
          }
          catch
          {
          }
        }
        // Each later route runs only while no metadata has been found yet, so the first route that
        // succeeds wins.
        if (dtsComponentMetadatA10 == null)
        {
          try
          {
            object obj1 = context.Instance.GetType().InvokeMember("BrowsableObject", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, context.Instance, new object[0]);
            if (obj1 != null)
              dtsComponentMetadatA10 = (IDTSComponentMetaData100) obj1.GetType().InvokeMember("DtsComponentMetadata", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, obj1, new object[0]);
          }
          catch
          {
          }
        }
        if (dtsComponentMetadatA10 == null)
        {
          try
          {
            object obj1 = context.Instance.GetType().InvokeMember("SelectedObject", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, context.Instance, new object[0]);
            if (obj1 != null)
              dtsComponentMetadatA10 = (IDTSComponentMetaData100) obj1.GetType().InvokeMember("DtsComponentMetadata", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, (Binder) null, obj1, new object[0]);
          }
          catch
          {
          }
        }
      }
      // Null when every route failed or returned null.
      return dtsComponentMetadatA10;
    }

    /// <summary>
    /// Получает имя свойства компонента из контекста
    /// </summary>
    public static string GetPropertyName(ITypeDescriptorContext context)
    {
      // Both context and its PropertyDescriptor must be non-null, or this throws.
      return context.PropertyDescriptor.Name;
    }

    /// <summary>
    /// Получает объект интерфейса компонента из контекста
    /// </summary>
    public static IDTSObject100 GetPipelineObject(ITypeDescriptorContext context)
    {
      IDTSObject100 dtsObject100 = (IDTSObject100) null;
      // Only the wrapper type is handled, and any other instance gives null.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          dtsObject100 = (IDTSObject100) context.Instance.GetType().InvokeMember("pipelineObject", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, (Binder) null, context.Instance, new object[0]);
        }
        catch
        {
        }
      }
      return dtsObject100;
    }
  }
}
