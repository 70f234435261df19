/*
 * Presents a provider-specific DbCommandBase as a plain DbCommand. Execution and every property go
 * to the wrapped command, and data readers come from the subclass's CreateDataReader. The wrapped
 * command is held strongly until Dispose. After Dispose it is either dropped to a weak reference,
 * if any Execute method ran, or disposed, if none did. When no wrapped command can be reached,
 * property access goes to a shared stub command instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Common.Entity
{
	internal abstract class DbCommandWrapper : DbCommand, ICloneable
	{
		/// <summary>
		/// Set by ExecuteDbDataReader, ExecuteScalar and ExecuteNonQuery. Dispose reads it to
		/// decide whether to dispose the wrapped command or only weaken the reference to it.
		/// </summary>
		private bool commandUsed;

		private DbCommandBase wrappedCommand;

		private WeakReference wrappedCommandReference;

		private List<IKindedValue> typeMappings;

		protected abstract DataReaderWrapper CreateDataReader(CommandBehavior behavior);

		public abstract object Clone();

		protected DbCommandWrapper(DbCommandBase command)
		{
			SetWrappedCommand(command);
		}

		public DbCommandBase GetWrappedCommand()
		{
			// The strong reference wins. After Dispose only the weak one is left, and this returns
			// null once the command has been collected.
			if (wrappedCommand != null)
			{
				return wrappedCommand;
			}
			if (wrappedCommandReference != null && wrappedCommandReference.IsAlive)
			{
				return wrappedCommandReference.Target as DbCommandBase;
			}
			return null;
		}

		private void SetWrappedCommand(DbCommandBase command)
		{
			wrappedCommand = command;
		}

		public List<IKindedValue> GetTypeMappings()
		{
			return typeMappings;
		}

		public DbConnectionBase GetWrappedConnection()
		{
			// Returns null when the wrapped command's connection is not a DbConnectionBase.
			return DbConnection as DbConnectionBase;
		}

		public void SetWrappedConnection(DbConnectionBase connection)
		{
			DbConnection = connection;
		}

		private DbCommandBase GetExecutingCommand()
		{
			return GetWrappedCommand();
		}

		private void BeforeExecute()
		{
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			commandUsed = true;
			BeforeExecute();
			// The subclass builds the reader, so this class never calls ExecuteReader on the
			// wrapped command itself.
			return CreateDataReader(behavior);
		}

		public override object ExecuteScalar()
		{
			commandUsed = true;
			BeforeExecute();
			return GetWrappedCommand().ExecuteScalar();
		}

		public override int ExecuteNonQuery()
		{
			commandUsed = true;
			return GetExecutingCommand().ExecuteNonQuery();
		}

		public override void Cancel()
		{
			// Unlike the properties, these methods do not use the stub fallback, so they need a
			// live wrapped command.
			GetWrappedCommand().Cancel();
		}

		public override void Prepare()
		{
			GetWrappedCommand().Prepare();
		}

		protected override DbConnection DbConnection
		{
			get
			{
				return GetTargetCommand().Connection;
			}
			set
			{
				GetTargetCommand().Connection = value;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get
			{
				return GetTargetCommand().Parameters;
			}
		}

		protected override DbTransaction DbTransaction
		{
			get
			{
				return GetTargetCommand().Transaction;
			}
			set
			{
				SetWrappedTransaction(value);
			}
		}

		/// <summary>
		/// Hands a transaction to the wrapped command; a subclass that wraps transactions unwraps
		/// it here.
		/// </summary>
		protected virtual void SetWrappedTransaction(DbTransaction tx)
		{
			GetTargetCommand().Transaction = tx;
		}

		public override bool DesignTimeVisible
		{
			get
			{
				return GetTargetCommand().DesignTimeVisible;
			}
			set
			{
				GetTargetCommand().DesignTimeVisible = value;
			}
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get
			{
				return GetTargetCommand().UpdatedRowSource;
			}
			set
			{
				GetTargetCommand().UpdatedRowSource = value;
			}
		}

		public override string CommandText
		{
			get
			{
				return GetTargetCommand().CommandText;
			}
			set
			{
				GetTargetCommand().CommandText = value;
			}
		}

		public override int CommandTimeout
		{
			get
			{
				return GetTargetCommand().CommandTimeout;
			}
			set
			{
				GetTargetCommand().CommandTimeout = value;
			}
		}

		public override CommandType CommandType
		{
			get
			{
				return GetTargetCommand().CommandType;
			}
			set
			{
				GetTargetCommand().CommandType = value;
			}
		}

		private DbCommand GetTargetCommand()
		{
			DbCommand command = GetWrappedCommand();
			// The stub keeps getters and setters working after Dispose or collection; values set
			// then go to the shared stub, not to a real command.
			if (command != null)
			{
				return command;
			}
			return StubCommand.GetInstance();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && GetWrappedCommand() != null)
			{
				base.Dispose(disposing);
				// A used command is only weakened, not disposed, and stays reachable through
				// GetWrappedCommand while it is still alive. An unused one is disposed here.
				if (commandUsed)
				{
					wrappedCommandReference = new WeakReference(wrappedCommand);
					SetWrappedCommand(null);
				}
				else
				{
					GetWrappedCommand().Dispose();
					SetWrappedCommand(null);
				}
			}
		}
	}
}
