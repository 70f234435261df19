using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
	/// <summary>
	/// Represents a command wrapper that executes statements against a DB2 database.
	/// </summary>
	internal partial class Db2CommandWrapper : BatchCommand, ICloneable
	{
    private Db2LiteralFormatter valueConverter;
    private string originalCommandText;
    private List<KeyValuePair<int, DbParameter>> replacedParameters;

		#region Constructor

    public Db2CommandWrapper(
      DbCommandBase sourceCommand,
      CommandTree context,
      List<ColumnInfo> commandList,
      CommandResult queryMaterializer)
      : base(sourceCommand, context, commandList)
    {
      SetCommandResult(queryMaterializer);
    }

		#endregion

    /// <summary>
    /// The behavior argument is ignored; the reader always runs with CommandBehavior.Default.
    /// </summary>
    protected override TypedDataReaderBase CreateReader(CommandBehavior behavior)
		{
      if (GetNativeCommand().Parameters.Count > 0)
      {
        ReplaceVariableReferences();
      }
      return new Db2TypedDataReader(GetNativeCommand().ExecuteReader(CommandBehavior.Default), GetColumns());
		}

    /// <summary>
    /// Restoring here runs after the reader is created, or after execution throws, so prepared
    /// parameter values are put back before the caller reads results.
    /// </summary>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      try
      {
        return base.ExecuteDbDataReader(behavior);
      }
      finally
      {
        ReplaceBackVariableReferences();
      }
    }

		public Db2TypedDataReader ExecuteDb2Reader()
		{
			return (Db2TypedDataReader)ExecuteDbDataReader(CommandBehavior.Default);
		}


    public override object ExecuteScalar()
		{
			if (GetNativeCommand().Parameters.Count > 0)
			{
        ReplaceVariableReferences();
			}
      // Substitution must happen before execution so that inlined literals reach the server in the
      // SQL text.
      try
      {
        return base.ExecuteScalar();
      }
      finally
      {
        // Runs even if execution throws, so parameter values do not stay in their prepared form.
        ReplaceBackVariableReferences();
      }
		}

    public override int ExecuteNonQuery()
		{
      if (GetNativeCommand().Parameters.Count > 0)
      {
        ReplaceVariableReferences();
      }
      try
      {
        return base.ExecuteNonQuery();
      }
      finally
      {
        ReplaceBackVariableReferences();
      }

		}

    /// <summary>
    /// This function finds and replaces constant parameters that are contained in CommandText.
    /// Finded parameters are removed until ReplaceBackVariableReferences puts them and the text back
    /// </summary>
    private void ReplaceVariableReferences()
    {
      originalCommandText = GetNativeCommand().CommandText;
      replacedParameters = new List<KeyValuePair<int, DbParameter>>();
      // Walks backwards because matching parameters are removed from the collection inside the
      // loop.
      for (int i = GetNativeCommand().Parameters.Count - 1; i >= 0; i--)
      {
        Db2Parameter parameter = (Db2Parameter)GetNativeCommand().Parameters[i];
          if (EntityProviderConfig.GetCurrent().IsConstantParameterAlwaysReplaceableMode() || parameter.IsReplaceable)
          {
            // Whole-name replacement: a name that is a prefix of another, such as @p1 and @p10,
            // leaves the longer one intact.
            string paramName = "@" + parameter.ParameterName;
            string paramValue = GetValueConverter().FormatLiteralValue(parameter.Value, parameter.PrimitiveTypeKind, (int)parameter.DB2EntityDbType);

            GetNativeCommand().CommandText = Regex.Replace(GetNativeCommand().CommandText, Regex.Escape(paramName) + @"(?!\w)", m => paramValue);

            // Removed parameters are restored after execution, so a second execution takes their
            // current values.
            replacedParameters.Add(new KeyValuePair<int, DbParameter>(i, parameter));
            GetNativeCommand().Parameters.Remove(parameter);
          }
      }

      // Only parameters still bound, those not inlined, get their values prepared.
      if (GetNativeCommand().Parameters.Count > 0)
      {
        Db2ParameterTypeMapper.Instance.PrepareParameterValues(GetNativeCommand().Parameters.Cast<DbParameter>(), options);
      }
    }

    private void ReplaceBackVariableReferences()
    {
      if (GetNativeCommand().Parameters.Count > 0)
      {
        Db2ParameterTypeMapper.Instance.RestoreParameterValues(GetNativeCommand().Parameters.Cast<DbParameter>(), options);
      }
      if (replacedParameters != null)
      {
        GetNativeCommand().CommandText = originalCommandText;
        for (int i = replacedParameters.Count - 1; i >= 0; i--)
          GetNativeCommand().Parameters.Insert(replacedParameters[i].Key, replacedParameters[i].Value);
        replacedParameters = null;
      }
    }

		public override object Clone()
		{
			ICloneable cloneable = GetNativeCommand() as ICloneable;
			if (cloneable == null)
			{
				throw new InvalidOperationException("Clonable command waiting.");
			}
      // Parameters are captured before cloning so the clone receives fresh copies instead of
      // shared parameter objects.
      List<Db2Parameter> originalParameters = Parameters.Cast<Db2Parameter>().ToList();
      DbCommandBase clonedCommand = (DbCommandBase)cloneable.Clone();

			if (clonedCommand is DB2Command)
			{
				DB2Command db2clone = (DB2Command)clonedCommand;
				// The clone's own parameter list is cleared and refilled so that no parameter
				// instance is shared between commands.
				db2clone.Parameters.Clear();

				foreach (Db2Parameter original in originalParameters)
				{
					db2clone.Parameters.Add(original.Clone());
				}
			}

			Db2CommandWrapper result = new Db2CommandWrapper(clonedCommand, GetCommandTree(), GetColumns(), GetCommandResult());
			// The formatter is shared by reference with the original, not copied.
			result.SetValueConverter(GetValueConverter());

			return result;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		protected override DbParameter CreateDbParameter()
		{
			return new Db2Parameter();
		}

    protected override PrimitiveTypeProvider CreateDialect()
		{
			return DB2PrimitiveTypeProvider.Instance;
		}

    public override VersionInfo GetOptions()
    {
      return options;
    }

    internal Db2LiteralFormatter GetValueConverter()
    {
      return valueConverter;
    }

    internal void SetValueConverter(Db2LiteralFormatter value)
    {
      valueConverter = value;
    }
  }
}
