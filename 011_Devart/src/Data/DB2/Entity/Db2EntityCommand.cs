/*
 * Entity-layer command over a DB2 provider command. Before execution it inlines parameters into
 * the SQL text as literals when the global setting asks for it or the parameter is replaceable.
 * Any remaining parameters go to a shared helper with BeginExecute, and after execution to
 * EndExecute. Readers are wrapped in Db2DataReader tied to the entity connection. The current
 * transaction is tracked as an EntityTransaction wrapper whose inner transaction is set on the
 * inner command.
 */
namespace Devart.Data.DB2.Entity
{
	using global::Devart.Common;
	using global::Devart.Common.Entity;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Linq;

	internal partial class Db2EntityCommand : EntityCommandBase, System.ICloneable
	{
		public Db2EntityCommand(DbCommandBase command) : base(command)
		{
		}

		protected override EntityDataReader CreateEntityReader(CommandBehavior behavior)
		{
			if (base.InnerCommand.Parameters.Count > 0)
			{
				PrepareParameters();
			}
			// The inner reader is always opened with CommandBehavior.Default, whatever behavior
			// was requested.
			return new Db2DataReader(base.InnerCommand.ExecuteReader(CommandBehavior.Default), EntityConnection);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			DbDataReader r = base.ExecuteDbDataReader(behavior);
			CompleteParameters();
			return r;
		}

		/// <summary>
		/// Throws InvalidCastException if the base returns a reader of another type.
		/// </summary>
		public Db2DataReader ExecuteTypedReader()
		{
			return (Db2DataReader)ExecuteDbDataReader(CommandBehavior.Default);
		}

		public override object ExecuteScalar()
		{
			if (base.InnerCommand.Parameters.Count > 0)
			{
				PrepareParameters();
			}
			object result = base.ExecuteScalar();
			CompleteParameters();
			return result;
		}

		public override int ExecuteNonQuery()
		{
			if (base.InnerCommand.Parameters.Count > 0)
			{
				PrepareParameters();
			}
			int result = base.ExecuteNonQuery();
			CompleteParameters();
			return result;
		}

		private void PrepareParameters()
		{
			// Walks backward because matched parameters are removed during the loop; walking
			// forward would skip the item after each removal.
			for (int index = base.InnerCommand.Parameters.Count - 1; index >= 0; --index)
			{
				Db2Parameter parameter = (Db2Parameter)base.InnerCommand.Parameters[index];
				if (ProviderSettings.Instance.InlineAllParameters || parameter.IsReplaceable)
				{
					string find = "@" + parameter.ParameterName;
					// The converter turns the value into SQL literal text, using the parameter's
					// primitive kind and DB2 type code.
					string replace = ValueConverter.ToLiteral(parameter.Value, parameter.PrimitiveTypeKind, (int)parameter.DB2EntityDbType);
					base.InnerCommand.CommandText = base.InnerCommand.CommandText.Replace(find, replace);
					base.InnerCommand.Parameters.Remove(parameter);
				}
			}
			// Only parameters still bound after inlining reach the helper, together with this
			// command's visitor.
			if (base.InnerCommand.Parameters.Count > 0)
				ParameterHelper.Instance.BeginExecute(base.InnerCommand.Parameters.Cast<DbParameter>(), (IParameterVisitor)_parameterVisitor);
		}

		private void CompleteParameters()
		{
			// Runs after execution, so it sees the parameters left once PrepareParameters has
			// removed the inlined ones.
			if (base.InnerCommand.Parameters.Count > 0)
				ParameterHelper.Instance.EndExecute(base.InnerCommand.Parameters.Cast<DbParameter>(), (IParameterVisitor)_parameterVisitor);
		}

		protected override DbTransaction CurrentTransaction
		{
			get
			{
				DbTransaction transaction = base.CurrentTransaction;
				// The cached wrapper is returned only while its inner transaction is still the one
				// the base reports. Otherwise the stale wrapper is dropped and the raw transaction
				// is returned.
				if (_transaction != null)
				{
					if (_transaction.InternalTransaction == transaction)
					{
						return _transaction;
					}
					_transaction = null;
				}
				return transaction;
			}
			set
			{
				if (_transaction != value)
				{
					// The cast throws if a non-EntityTransaction is assigned. Null clears both the
					// wrapper and the inner command's transaction.
					_transaction = (EntityTransaction)value;
					base.SetInnerTransaction(_transaction != null ? _transaction.InternalTransaction : null);
				}
			}
		}

		public override object Clone()
		{
			var @this = base.InnerCommand as System.ICloneable;
			if (@this == null)
			{
				throw new System.InvalidOperationException("Clonable command waiting.");
			}
			// The parameters are captured before cloning, so the clone can be refilled with each
			// parameter's Clone result.
			List<Db2Parameter> oldParameters = Parameters.Cast<Db2Parameter>().ToList();
			DbCommandBase clone = (DbCommandBase)@this.Clone();
			// The parameters are rebuilt only for a DB2Command clone; any other clone keeps the
			// collection its own Clone produced.
			if (clone is DB2Command)
			{
				var improvedClone = (DB2Command)clone;
				improvedClone.Parameters.Clear();
				foreach (var oldParameter in oldParameters)
				{
					improvedClone.Parameters.Add(oldParameter.Clone());
				}
			}
			var result = new Db2EntityCommand(clone);
			// Carries over the converter so the clone turns parameters into literals the same way.
			result.ValueConverter = ValueConverter;
			return result;
		}

		object System.ICloneable.Clone()
		{
			return Clone();
		}

		protected override DbParameter CreateDbParameter()
		{
			return new Db2Parameter();
		}

		internal ParameterConverter ValueConverter
		{
			get
			{
				return _valueConverter;
			}
			set
			{
				_valueConverter = value;
			}
		}
	}
}
