namespace Devart.Data.DB2.Entity {
	using System;
	using System.Data.Common;
	using System.Data;
	using global::Devart.Common;
	using global::Devart.Common.Entity;
	using System.Linq;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	
	/// <summary>
	/// Wraps a DB2 command so that parameters can be written into the SQL text as literals just
	/// before execution and the rest converted to provider values.
	/// </summary>
	internal class DB2ParameterInliningCommand : DbCommandWrapper, ICloneable {
		private ConnectionTransaction entityTransaction;
		private Db2LiteralFormatter commandContext;
		
		public DB2ParameterInliningCommand(DbCommandBase command) : base(command) {
		}
		
		protected override DataReaderWrapper CreateDataReader(CommandBehavior behavior) {
			if (GetWrappedCommand().Parameters.Count > 0) {
				BindParameters();
			}
			// The reader is always opened with CommandBehavior.Default, whatever behavior was
			// asked for.
			return new DB2EntityDataReader(GetWrappedCommand().ExecuteReader(CommandBehavior.Default), GetTypeMappings());
		}
		
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
			try {
				return base.ExecuteDbDataReader(behavior);
			} finally {
				// Runs after the reader is created, or after execution throws, so remaining
				// parameters are converted back while the reader may still be open.
				UnbindParameters();
			}
		}
		
		public DB2EntityDataReader ExecuteTypedReader() {
            return (DB2EntityDataReader)this.ExecuteDbDataReader(CommandBehavior.Default);
		}
		
		public override object ExecuteScalar() {
			if (GetWrappedCommand().Parameters.Count > 0) {
				BindParameters();
			}
			try {
				return base.ExecuteScalar();
			} finally {
				UnbindParameters();
			}
		}
		
		public override int ExecuteNonQuery() {
			if (GetWrappedCommand().Parameters.Count > 0) {
				BindParameters();
			}
			try {
				return base.ExecuteNonQuery();
			} finally {
				UnbindParameters();
			}
		}
				
		private void BindParameters() {
			Dictionary<string, string> literals = new Dictionary<string, string>();
			// Walks backwards because inlined parameters are removed from the collection during
			// the loop.
			for (int i = GetWrappedCommand().Parameters.Count - 1; i >= 0; i--) {
				// A parameter that is not the provider's (a program's own DB2Parameter) is sent as it is.
				DB2EntityParameter parameter = GetWrappedCommand().Parameters[i] as DB2EntityParameter;
				// A parameter is inlined when the global query option is set or the parameter
				// itself is marked replaceable.
				if (parameter != null && (ProviderRegistry.GetQueryOptions().InlineParameters || parameter.IsReplaceable)) {
					// The provider names a parameter as the text holds it, prefix included ("@p0").
					literals[parameter.ParameterName] = parameter.Value == null || parameter.Value is DBNull ? "NULL" :
						CommandContext().FormatPrimitiveValue(parameter.Value, parameter.PrimitiveTypeKind, (int)parameter.DB2EntityDbType);
					GetWrappedCommand().Parameters.Remove(parameter);
				}
			}
			
			// One pass over the text: each name is replaced whole by its own literal ("@p1" is not
			// taken from "@p10"), a written literal is not read again, and a string constant that
			// the text holds ('tag @p0', a doubled quote inside) is left as it is.
			if (literals.Count > 0) {
				string names = string.Join("|", literals.Keys.Select(Regex.Escape));
				GetWrappedCommand().CommandText = Regex.Replace(GetWrappedCommand().CommandText, "'[^']*'|(?:" + names + ")(?![\\w@$#])",
					match => match.Value[0] == '\'' ? match.Value : literals[match.Value]);
			}
			
			if(GetWrappedCommand().Parameters.Count > 0) {
				DB2ParameterBinder.Instance.ConvertToProviderValues(GetWrappedCommand().Parameters.Cast<DbParameter>(), ServerVersion);
			}
		}
		
		private void UnbindParameters() {
			if (GetWrappedCommand().Parameters.Count > 0) {
				DB2ParameterBinder.Instance.ConvertFromProviderValues(GetWrappedCommand().Parameters.Cast<DbParameter>(), ServerVersion);
			}
		}
		
		protected override DbTransaction DbTransaction {
			get {
				// Hands back the wrapping transaction only while it still wraps the command's
				// current transaction; otherwise the stale wrapper is dropped.
				DbTransaction tx = base.DbTransaction;
	            if (this.entityTransaction != null)
	            {
	                if (this.entityTransaction.InternalTransaction() == tx)
	                {
						return entityTransaction;
					}
				    entityTransaction = null;
				}
				
				return tx;
			}
		}
		
		protected override void SetWrappedTransaction(DbTransaction tx) {
            if (this.entityTransaction != tx)
            {
				entityTransaction = (ConnectionTransaction)tx;
				// The wrapped command gets the inner transaction, since it cannot accept the
				// wrapper type.
				base.SetWrappedTransaction(entityTransaction != null ? entityTransaction.InternalTransaction() : null);
			}
		}
		
		public override object Clone() {
			ICloneable clonable = GetWrappedCommand() as ICloneable;
			if (clonable == null) {
				throw new InvalidOperationException("Clonable command waiting.");
			}
			
            // Parameters are copied before cloning so the clone gets independent parameter objects
            // instead of shared ones; a program's own DB2Parameter is cloned as it is.
            System.Collections.Generic.List<ICloneable> parameters = Parameters.Cast<ICloneable>().ToList();
			DbCommandBase clonableClone = (DbCommandBase)clonable.Clone();
            if (clonableClone is DB2Command)
            {
                DB2Command command = (DB2Command)clonableClone;
                command.Parameters.Clear();
                foreach (ICloneable parameter in parameters)
                {
                    ((DbParameterCollection)command.Parameters).Add(parameter.Clone());
                }
            }
			DB2ParameterInliningCommand clone = new DB2ParameterInliningCommand(clonableClone);
			// The literal formatter is shared with the clone, not copied.
			clone.SetCommandContext(this.CommandContext());
            return clone;
		}
		
		object ICloneable.Clone() {
			return (DbCommandWrapper)Clone();
		}
		
		protected override System.Data.Common.DbParameter CreateDbParameter() {
			return new DB2EntityParameter();
		}
		
		/// <summary>
		/// The server version the parameter values are converted for: that of the command's
		/// literal formatter.
		/// </summary>
		private ProviderVersionBase ServerVersion {
			get { return this.CommandContext().VersionInfo; }
		}

		/// <summary>
		/// The literal formatter of the server of the command's connection, made when first asked
		/// for (at execution, on the open connection) unless a clone shares its original's.
		/// </summary>
		internal Db2LiteralFormatter CommandContext() {
			if (this.commandContext == null)
				this.commandContext = new Db2LiteralFormatter(DB2VersionDetector.Instance.DetectServer(GetWrappedCommand().Connection));
			return this.commandContext;
		}
		
		internal void SetCommandContext(Db2LiteralFormatter value) {
			this.commandContext = value;
		}
	}
}
