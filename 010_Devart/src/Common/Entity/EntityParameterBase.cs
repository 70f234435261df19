/*
 * Holds option objects, command tree types and host process detection. ModificationSettings starts
 * with Enabled false from SettingsBase and owns one GenerationSettings; callers change options by
 * setting its properties. QueryCommandTree and FunctionCommandTree report their Kind, and HasBody
 * tells callers whether a function tree carries a body. ToolDetector classifies the host process
 * by its lower-cased name on first read and keeps the result in a static field shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using Devart.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Defaults set by the constructor: batching on, generated values not returned, and nulls
  /// inserted as nulls; Enabled stays false from the base constructor.
  /// </summary>
  internal class ModificationSettings : SettingsBase
  {
    private GenerationSettings settings;
    private InsertNullBehaviour nullBehaviour;
    private bool returnGeneratedValues;
    private bool useBatching;

    public ModificationSettings()
    {
      // Settings has a private setter, so this instance is the only one a ModificationSettings
      // ever holds; callers change its properties instead of replacing it.
      Settings = new GenerationSettings();
      ReturnGeneratedValues = false;
      UseBatching = true;
      NullBehaviour = InsertNullBehaviour.InsertNull;
    }

    public GenerationSettings Settings
    {
      get { return settings; }
      private set { settings = value; }
    }

    public InsertNullBehaviour NullBehaviour
    {
      get { return nullBehaviour; }
      set { nullBehaviour = value; }
    }

    public bool ReturnGeneratedValues
    {
      get { return returnGeneratedValues; }
      set { returnGeneratedValues = value; }
    }

    public bool UseBatching
    {
      get { return useBatching; }
      set { useBatching = value; }
    }
  }

  /// <summary>
  /// The base constructor runs before any derived constructor, so every settings object starts with
  /// Enabled false until a caller sets it.
  /// </summary>
  internal abstract class SettingsBase
  {
    private bool enabled;

    public SettingsBase()
    {
      Enabled = false;
    }

    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }
  }

  internal abstract class CommandTree
  {
    public abstract DbCommandTreeKind Kind { get; }

    /// <summary>
    /// False unless overridden; FunctionCommandTree reports true only when it holds a non-null
    /// Body.
    /// </summary>
    public virtual bool HasBody
    {
      get
      {
        return false;
      }
    }
  }

  internal partial class QueryCommandTree : CommandTree
  {
    private CommandTreeExpression root;
    private int depth;

    public QueryCommandTree(CommandTreeExpression rootExpression, List<ParameterReferenceExpression> parameterList)
    {
      Root = rootExpression;
      Parameters = parameterList;
    }

    public CommandTreeExpression Root
    {
      get { return root; }
      set { root = value; }
    }

    public List<ParameterReferenceExpression> Parameters
    {
      get { return parameters; }
      private set { parameters = value; }
    }

    public override DbCommandTreeKind Kind
    {
      get
      {
        return DbCommandTreeKind.Query;
      }
    }

    /// <summary>
    /// The constructor does not set Depth, so it is 0 until a caller assigns it.
    /// </summary>
    public int Depth
    {
      get { return depth; }
      set { depth = value; }
    }
  }

  internal static class ToolDetector
  {
    /// <summary>
    /// Detect runs only while this equals NotDetected; once it holds another value, later reads of
    /// Tool return the stored value without detecting again.
    /// </summary>
    private static HostToolKind tool;

    public static HostToolKind Tool
    {
      get
      {
        if (tool == HostToolKind.NotDetected)
        {
          Detect();
        }
        return tool;
      }
    }

    private static void Detect()
    {
      string process = null;
      try
      {
        // If reading the current process fails for any reason, the tool is recorded as Unknown and
        // name matching is skipped.
        process = GetProcessName();
      }
      catch (Exception)
      {
        tool = HostToolKind.Unknown;
        return;
      }

      // Names are compared after lower-casing, so a process named EdmGen yields edmgen and maps to
      // EdmGen; any name not listed falls to Application.
      if (process == "devenv" || process == "entitydeveloper" || process == "entitydeveloper.vshost")
      {
        tool = HostToolKind.Designer;
      }
      else
        if (process == "edmgen" || process == "edmgen2")
        {
          tool = HostToolKind.EdmGen;
        }
        else
          if (process == "migrate" || process == "ef6")
          {
            tool = HostToolKind.Migrations;
          }
          else
          {
            tool = HostToolKind.Application;
          }
    }

    private static string GetProcessName()
    {
      System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

      string ret = currentProcess.ProcessName;
      // When ProcessName is null or empty, the main module's file name without extension is used
      // instead, lower-cased the same way.
      if (string.IsNullOrEmpty(ret))
        ret = System.IO.Path.GetFileNameWithoutExtension(currentProcess.MainModule.FileName).ToLowerInvariant();
      else
        ret = ret.ToLowerInvariant();

      return ret;
    }
  }

  /// <summary>
  /// Defaults set by the constructor: nulls not allowed, Timeout 30, case-insensitive, no default
  /// schema, metadata included.
  /// </summary>
  internal class GenerationSettings
  {
    private bool allowNullValues;
    private int timeout;
    private bool caseSensitive;
    private bool useDefaultSchema;
    private bool includeMetadata;

    public GenerationSettings()
    {
      AllowNullValues = false;
      Timeout = 30;
      CaseSensitive = false;
      UseDefaultSchema = false;
      IncludeMetadata = true;
    }

    public bool AllowNullValues
    {
      get { return allowNullValues; }
      set { allowNullValues = value; }
    }

    public int Timeout
    {
      get { return timeout; }
      set { timeout = value; }
    }

    public bool CaseSensitive
    {
      get { return caseSensitive; }
      set { caseSensitive = value; }
    }

    public bool UseDefaultSchema
    {
      get { return useDefaultSchema; }
      set { useDefaultSchema = value; }
    }

    public bool IncludeMetadata
    {
      get { return includeMetadata; }
      set { includeMetadata = value; }
    }
  }

  internal partial class FunctionCommandTree : CommandTree
  {
    private CommandTreeExpression body;

    /// <summary>
    /// Body may be null, and HasBody then reports false.
    /// </summary>
    internal FunctionCommandTree(JoinedSetExpression commandExpression, CommandTreeExpression bodyExpression)
    {
      Command = commandExpression;
      Body = bodyExpression;
    }

    public JoinedSetExpression Command
    {
      get { return command; }
      set { command = value; }
    }

    public CommandTreeExpression Body
    {
      get { return body; }
      set { body = value; }
    }

    public override DbCommandTreeKind Kind
    {
      get
      {
        return DbCommandTreeKind.Function;
      }
    }

    public override bool HasBody
    {
      get
      {
        return this.Body != null;
      }
    }
  }
}
