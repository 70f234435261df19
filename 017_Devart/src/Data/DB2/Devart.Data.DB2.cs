/*
 * Wraps a DB2 connection for use by package components. Opening first checks a license, then opens
 * the base connection and flushes pending messages from the native session; failures go to error
 * handlers and can reset a zombied transaction before being rethrown. Transactions start in
 * BeginTransactionCore, which needs an open connection backed by a ConnectionSession and records
 * the result in currentTransaction, while BeginDB2TransactionLevel wraps it in a retry loop. The
 * user, password, server and database setters close the connection before rewriting the connection
 * string, so a change takes effect on the next open. ProductInfo holds name, version and support
 * constants.
 */
namespace Devart.Data.DB2;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.EnterpriseServices;
using System.Runtime.CompilerServices;
using System.Threading;
using global::Devart.Common;
using IBoxedValue = global::Devart.Common.Devart.Data.InternalHelpers.IBoxedValue;
using IBM.Data.DB2;

	[DesignTimeVisible(true)]
	[LicenseProvider(typeof(ConnectionLicenseProvider))]
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[DesignerSerializer("Devart.Data.DB2.Design.DB2ConnectionSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[ToolboxItem(true)]
	[LocalizedDescription("DbConnection_Description")]
	[Designer("Devart.Data.DB2.Design.DB2ConnectionDesigner, Devart.Data.DB2.Design")]
public partial class DB2Connection : ConnectionOptions, IDbConnection, IDisposable, ICloneable
{
		/// <summary>
		/// The type's license is checked here only at design time; at run time the check happens in
		/// OpenConnection instead.
		/// </summary>
		public DB2Connection() : base((ConnectionOptions2) DB2ConnectionFactory.Instance2)
		{
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				LicenseManager.IsValid(typeof(DB2Connection));
			}
		}

		public DB2Connection(string connectionString)
			: this()
		{
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Copy constructor used by CloneConnection; the source connection is handed to the base
		/// constructor.
		/// </summary>
		internal DB2Connection(DB2Connection connection)
			: base(connection)
		{
		}

		public static void ClearPool()
			=> DB2ConnectionFactory.Instance2.ClearAllPools();

		public static void ReturnToPool(DB2Connection connection)
			=> DB2ConnectionFactory.Instance2.ClearPool(connection);

		public override void OpenConnection()
		{
			// The license check comes before any open, so a missing license fails with
			// ArgumentException without opening anything.
			CheckLicense();
			try
			{
				base.Open();
				// This runs only after a successful base open, because GetNativeConnection throws
				// InvalidOperationException when no ConnectionSession exists.
				GetNativeConnection().FlushPendingMessages();
			}
			catch (DB2BulkException e)
			{
				// Error handlers are told first, then any zombied transaction is reset; the
				// exception is then rethrown with its stack intact.
				RaiseError(e);
				ResetTransactionState();
				IBoxedValue.TraceOpenError(e, this);
				throw;
			}
		}

		IDbCommand IDbConnection.CreateCommand()
			=> CreateDbCommand();

		public DB2Command CreateDB2Command()
			=> (DB2Command)CreateDbCommand();

		protected override DbCommand CreateDbCommand()
		{
			DB2Command command = (DB2Command)base.CreateDbCommand();
			DB2ConnectionStringBuilder builder = GetConnectionStringBuilder();
			// The builder can be null before a connection string is set, and the command then
			// keeps its default timeout.
			if (builder != null)
			{
				command.CommandTimeout = builder.GetDefaultCommandTimeout();
			}
			return command;
		}

		public override void ChangeDatabase(string database)
		{
			// A live session is required, and the builder's database is updated only after the
			// session call succeeds, so a failure leaves the stored name unchanged.
			EnsureOpen();
			using (EnsureMonitor().BeginScope())
			{
				try
				{
					GetOpenSession().ChangeDatabase(database);
					GetConnectionStringBuilder().SetDatabase(database);
					return;
				}
				catch (Exception ee)
				{
					// The converted exception is reported to EnsureMonitor() with stage b and action a, but
					// the original exception is what gets rethrown.
					Exception e = DB2BulkException.a(ee);
					EnsureMonitor().HandleException(this, ExceptionStage.b, ExceptionAction.a, e);
					throw;
				}
			}
		}

		IDbTransaction IDbConnection.BeginTransaction()
			=> BeginDB2Transaction();

		IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il)
			=> BeginDB2TransactionLevel(il);

		protected override DbTransaction BeginDbTransaction(IsolationLevel il)
			=> BeginTransactionCore(il);

		private DB2Transaction BeginTransactionCore(IsolationLevel isolationLevel)
		{
			try
			{
				EnsureOpen();
				ConnectionSession session = GetOpenSession() as ConnectionSession;
				if (session == null)
				{
					throw new InvalidOperationException(ErrorMessages.GetMessage("ConnectionNotInit"));
				}
				IDbTransaction nativeTransaction = session.BeginNativeTransaction(isolationLevel);
				CommonUtils.a(nativeTransaction, "nativeTransaction");
				// The transaction is created between paired base.a and base.b calls with the same
				// state-change value, and handlers a and b are attached to its start and end.
				base.BeforeOperation(ConnectionStateChange.a);
				currentTransaction = new DB2Transaction(this, nativeTransaction);
				base.AfterOperation(ConnectionStateChange.a);
				currentTransaction.a(new TransactionStartHandler(OnTransactionStart));
				currentTransaction.AddEndHandler(new TransactionEndHandler(OnTransactionEnd));
				return currentTransaction;
			}
			catch (DB2Exception ex)
			{
				// Only DB2Exception is converted; other exceptions, such as the
				// InvalidOperationException for a closed connection, pass through unchanged.
				throw DB2BulkException.a(ex);
			}
		}

		/// <summary>
		/// Defaults to ReadCommitted isolation.
		/// </summary>
		public DB2Transaction BeginDB2Transaction()
			=> BeginDB2TransactionLevel(IsolationLevel.ReadCommitted);

		public DB2Transaction BeginDB2TransactionLevel(IsolationLevel il)
		{
			using (EnsureMonitor().BeginScope(true))
			{
				// Retries with no limit: each failure is converted and passed to EnsureMonitor() with stage d
				// and default action b, and the loop repeats unless action a comes back. If
				// conversion produced a different object, that object is thrown; if it returned
				// the same exception, the original is rethrown with its stack.
				while (true)
				{
					try
					{
						return (DB2Transaction)BeginTransaction(il);
					}
					catch (Exception e)
					{
						Exception ex = DB2BulkException.a(e);
						ExceptionAction action = EnsureMonitor().HandleException(this, ExceptionStage.d, ExceptionAction.b, ex);
						if (action == ExceptionAction.a)
						{
							if (ex != e)
							{
								throw ex;
							}
							throw;
						}
					}
				}
			}
		}

		public void EnlistDistributedTransaction(ITransaction dtcTransaction)
		{
			// Both enlistment paths need an open connection and pass straight to the native
			// session without touching currentTransaction.
			EnsureOpen();
			GetNativeConnection().EnlistDistributed(dtcTransaction);
		}

		public override void EnlistTransaction(System.Transactions.Transaction transaction)
		{
			EnsureOpen();
			GetNativeConnection().EnlistSystemTransaction(transaction);
		}

		internal void RaiseInfoMessage(object sender, InfoMessageEventArgs args)
		{
			InfoMessageHandler handler = (InfoMessageHandler)Events[InfoMessageEventKey];
			if (handler != null)
			{
				// Handlers get the current command as sender, not the connection, so the sender is
				// null when no command is set.
				handler.Invoke(currentCommand, args);
			}
		}

		internal void ReleaseTransaction(DB2Transaction transaction)
		{
			// Clears only when the given transaction is still current, so a stale transaction
			// ending late cannot clear a newer one.
			if (currentTransaction == transaction)
			{
				currentTransaction = null;
			}
		}

		private void EnsureOpen()
		{
			if (State != ConnectionState.Open)
			{
				throw new InvalidOperationException(ErrorMessages.GetMessage("ConnMustOpen"));
			}
		}

		private void SetConnectionStringValue(string key, object value)
		{
			// The builder is rebuilt from ConnectionString, and the password from GetPassword is
			// written back before the new value, so the rewritten string carries it.
			DB2ConnectionStringBuilder builder = new DB2ConnectionStringBuilder(ConnectionString);
			builder["Password"] = GetPassword();
			builder[key] = value;
			ConnectionString = builder.ConnectionString;
		}

		private void CheckLicense()
		{
			// allowExceptions is false, so a failed lookup returns null and is turned into an
			// ArgumentException here.
			License license = ConnectionLicenseProvider.a().GetLicense(LicenseManager.CurrentContext, typeof(DB2Connection), this, false);
			if (license == null)
			{
				throw new ArgumentException(ByteArrayDecoder.b(new byte[]
				{
					87, 140, 29, 22, 18, 67, 238, 81, 42, 109,
					67, 229, 60, 247, 173, 206, 158, 209, 174, 73,
					86, 31, 248, 217, 131, 85, 135, 100, 24, 136,
					235, 162, 220, 150, 240, 220, 3, 118, 96, 45,
					128, 219, 99, 24, 103, 41, 6, 126, 33, 191,
					180, 164, 244, 82, 77, 147, 106, 187, 177, 147,
					33, 136, 117, 238, 215, 54, 34, 129, 219, 144,
					13, 176, 234, 71, 28, 8, 147, 220, 65, 51,
					42, 122, 175, 221, 30, 246, 232, 198, 74, 76,
					175, 176, 106, 226, 138, 157, 71, 39, 19, 0,
					115, 228, 119, 84, 105, 92, 220, 145, 53, 115,
					200, 106, 93, 243, 215, 199, 238, 29, 195, 141,
					168, 34, 239, 39, 85, 116, 92, 64, 230, 251,
					134, 27, 230, 169, 86, 189
				}));
			}
			// A returned license can still carry an error message, which is thrown; otherwise the
			// license is disposed at once because only the check matters.
			LicenseErrorInfo errorInfo = license as LicenseErrorInfo;
			if (errorInfo != null && errorInfo.c() != null)
			{
				throw new ArgumentException(errorInfo.c());
			}
			license?.Dispose();
			license = null;
		}

		object ICloneable.Clone()
			=> CloneConnection();

		public DB2Connection CloneConnection()
			=> new DB2Connection(this);

		protected override DbProviderFactory GetProviderFactory()
			=> DB2Provider.Factory;

		public string GetUserId()
		{
			DB2ConnectionStringBuilder builder = GetConnectionStringBuilder();
			// An empty string, not null, is returned when no builder exists; GetPassword and
			// GetServer follow the same rule.
			if (builder == null)
			{
				return "";
			}
			return builder.GetUserId();
		}

		public void SetUserId(string value)
		{
			// The connection closes only when the value actually differs, so assigning the same
			// user ID leaves an open connection alone; the other setters behave alike.
			if (value != GetUserId())
			{
				Close();
				SetConnectionStringValue("User ID", value);
			}
		}

		public string GetPassword()
		{
			DB2ConnectionStringBuilder builder = GetConnectionStringBuilder();
			if (builder == null)
			{
				return "";
			}
			return builder.GetPassword();
		}

		public void SetPassword(string value)
		{
			if (value != GetPassword())
			{
				Close();
				SetConnectionStringValue("Password", value);
			}
		}

		public override string DataSource
		{
			get
			{
				// With no Server key, DataSource reports localhost while GetServer returns an
				// empty string.
				if (string.IsNullOrEmpty(GetServer()))
				{
					return "localhost";
				}
				return GetServer();
			}
		}

		public string GetServer()
		{
			DB2ConnectionStringBuilder builder = GetConnectionStringBuilder();
			if (builder == null)
			{
				return "";
			}
			return builder.GetServer();
		}

		public void SetServer(string value)
		{
			if (value != GetServer())
			{
				Close();
				SetConnectionStringValue("Server", value);
			}
		}

		public string UserId
		{
			get { return GetUserId(); }
			set { SetUserId(value); }
		}

		public string Password
		{
			get { return GetPassword(); }
			set { SetPassword(value); }
		}

		[Editor("Devart.Data.DB2.Design.DB2ConnectionStringEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public override string ConnectionString
		{
			get { return base.ConnectionString; }
			set { base.ConnectionString = value; }
		}

		[Editor("Devart.Data.DB2.Design.DB2ConnectionServerEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public string Server
		{
			get { return GetServer(); }
			set { SetServer(value); }
		}

		public string Database
		{
			get
			{
				return GetDatabaseName();
			}
		}

		public void SetDatabase(string database)
			=> SetDatabaseName(database);

		protected override string GetDatabaseName()
		{
			// A live session's database name takes priority over the connection string, so it
			// reflects ChangeDatabase without reconnecting.
			ConnectionSession session = GetOpenSession() as ConnectionSession;
			if (session != null)
			{
				return session.GetDatabaseName();
			}
			DB2ConnectionStringBuilder builder = GetConnectionStringBuilder();
			if (builder == null)
			{
				return "";
			}
			return builder.GetDatabase();
		}

		protected override void SetDatabaseName(string value)
		{
			if (value != GetDatabaseName())
			{
				Close();
				SetConnectionStringValue("Database", value);
			}
		}

		public override int GetConnectionTimeout()
			=> base.ConnectionTimeout;

		protected override int GetConnectTimeoutSetting()
		{
			// Connect Timeout falls back to 15 both when no builder exists and when the builder
			// has no value.
			DB2ConnectionStringBuilder builder = GetConnectionStringBuilder();
			if (builder != null)
			{
				return builder.GetInt("Connect Timeout", 15);
			}
			return 15;
		}

		public override string GetConnectionString()
			=> base.ConnectionString;

		public override void SetConnectionString(string value)
		{
			// The base assignment is skipped when the string is unchanged.
			if (ConnectionString != value)
			{
				base.ConnectionString = value;
			}
		}

		public ConnectionState State
		{
			get
			{
				return base.State;
			}
		}

		public void SetState(ConnectionState state)
		{
			// base.ChangeState is called only when the requested state differs from the current one.
			if (state != base.State)
			{
				base.ChangeState(state);
			}
		}

		public override string ServerVersion
		{
			get
			{
				return GetOpenSession().GetOwnerServerVersion();
			}
		}

		public string GetServerType()
			=> GetNativeConnection().GetNativeConnection().ServerType;

		public bool IsPoolingEnabled()
			=> IsPooled();

		public void SetPooling(bool value)
			=> ChangePooling(value);

		protected override void ReopenConnection()
		{
			// The session's DoNotPool() is called before Close and Open, so it acts on the old session.
			ConnectionSession session = GetOpenSession() as ConnectionSession;
			if (session != null)
			{
				session.DoNotPool();
			}
			Close();
			Open();
		}

		protected override void OnError(Exception e)
		{
			RaiseError(e);
			ResetTransactionState();
		}

		protected override bool IsRecoverableError(Exception e)
		{
			// Only a DB2BulkException whose IsConnectionLost() returns true counts as recoverable; any other type
			// gives false.
			DB2BulkException bulkException = e as DB2BulkException;
			if (bulkException != null && bulkException.IsConnectionLost())
			{
				return true;
			}
			return false;
		}

		protected internal override bool HasActiveTransaction()
			=> currentTransaction != null;

		internal void ResetTransactionState()
		{
			// Without a current transaction nothing happens; with a zombied one the base gets the
			// paired calls with value c.
			if (GetCurrentTransaction() != null && GetCurrentTransaction().IsConnectionZombied)
			{
				base.BeforeOperation(ConnectionStateChange.c);
				base.AfterOperation(ConnectionStateChange.c);
			}
		}

		internal void RaiseError(Exception e)
		{
			ConnectionErrorEventArgs args = new ConnectionErrorEventArgs(e);
			// The args are built even when no handler is registered.
			ConnectionErrorHandler handler = (ConnectionErrorHandler)Events[ErrorEventKey];
			if (handler != null)
			{
				handler.Invoke(this, args);
			}
		}

		public void AddInfoMessageHandler(InfoMessageHandler handler)
			=> Events.AddHandler(InfoMessageEventKey, handler);

		public void RemoveInfoMessageHandler(InfoMessageHandler handler)
			=> Events.RemoveHandler(InfoMessageEventKey, handler);

		public void AddStateChangeHandler(StateChangeHandler handler)
			=> AddStateHandler(handler);

		public void RemoveStateChangeHandler(StateChangeHandler handler)
			=> RemoveStateHandler(handler);

		public void AddErrorHandler(ConnectionErrorHandler handler)
			=> Events.AddHandler(ErrorEventKey, handler);

		public void RemoveErrorHandler(ConnectionErrorHandler handler)
			=> Events.RemoveHandler(ErrorEventKey, handler);

		internal DB2Transaction GetCurrentTransaction()
			=> currentTransaction;

		private DB2ConnectionStringBuilder GetConnectionStringBuilder()
			=> (DB2ConnectionStringBuilder)GetKey();

		internal ConnectionSession GetNativeConnection()
		{
			ConnectionSession session = GetOpenSession() as ConnectionSession;
			if (session == null)
			{
				throw new InvalidOperationException(ErrorMessages.GetMessage("ConnectionNotInit"));
			}
			return session;
		}

		internal DB2Command GetCurrentCommand()
			=> currentCommand;

		internal void SetCurrentCommand(DB2Command command)
		{
			// Writes are serialized on the static CommandLock, which every connection instance
			// shares.
			object lockObject = CommandLock;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				currentCommand = command;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		public string GetConnectionInfo()
			=> DescribeConnection();

		public void SetHostName(string value)
			=> StoreHostName(value);

		public object GetNativeOptions()
			=> GetOptionsObject();

		public void SetUserState(object value)
			=> base.StoreUserState(value);

		/// <summary>
		/// Static key objects for the per-instance Events list, so each connection keeps its own
		/// handlers under shared keys.
		/// </summary>
		private static readonly object InfoMessageEventKey = new object();

		private static object ErrorEventKey = new object();

		private static object CommandLock = new object();
		/// <summary>
		/// DB2Initializer.a runs once, before the first instance is created or a static member is
		/// used.
		/// </summary>
		static DB2Connection()
		{
			DB2Initializer.Initialize();
		}
	}
/// <summary>
/// Constants naming the product, its version, support contacts and help location.
/// </summary>
internal class ProductInfo
{
	public const string ProductName = "dotConnect for DB2";

	public const string ShortVersion = "4.1.10";

	public const string FullVersion = "4.1.10.0";

	public const string ProductWebsite = "https://www.vendor.example/dotconnect/db2/";

	public const string SupportEmail = "support@vendor.example";

	public const string Copyright = "Copyright © 2013-2024 Devart";

	public const string HelpUrl = "ms-help://Devart.Data.DB2/dcDB2";

	public ProductInfo()
	{
	}
}
