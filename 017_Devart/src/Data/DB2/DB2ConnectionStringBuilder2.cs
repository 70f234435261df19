/*
 * Turns a connection string into fixed, typed settings and can compare two such sets. The static
 * keyword table must be filled before any instance exists, because the constructor passes it
 * straight to ConnectionKey along with the raw text. The constructor then calls b or a with each
 * canonical name and its default, converts the GUID mapping and high-precision texts into enums,
 * and runs the range checks only after every field is set, so a bad enum text is reported before a
 * bad number. Values are fixed at construction: apart from SetDatabase, SetPooling and the
 * Server, UserID, Password and PersistSecurityInfo setters, which update both the field and the
 * base, changing a setting means building a new instance, which the
 * copy constructor does by re-parsing. IsSameOptions adds a field-by-field comparison to the base
 * check, while ComputeHashCode adds nothing to the base hash, and the nested constant classes
 * repeat the canonical names and defaults that the constructor writes as its own literals.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.InternalHelpers;
using Devart.Data.DB2.Devart.Data.Keywords;

namespace Devart.Data.DB2
{
    /// <summary>
    /// Holds one typed field per canonical keyword. A new field also needs a map entry, a
    /// constructor line, a getter and a clause in IsSameOptions; without that clause, two strings
    /// that differ only in the new option would count as equal.
    /// </summary>
    public class DB2ConnectionStringBuilder : ConnectionKey
    {
        /// <summary>
        /// Kept between 0 and maxPoolSize by the constructor checks; the default is 0.
        /// </summary>
        private int minPoolSize;
        /// <summary>
        /// At least 1 and never below minPoolSize once construction succeeds; the default is 100.
        /// </summary>
        private int maxPoolSize;
        /// <summary>
        /// Never negative after construction; the default is 0.
        /// </summary>
        private int connectionLifetime;
        /// <summary>
        /// Along with database, server, userId, password and persistSecurityInfo, one of the fields
        /// that a setter in this class can change after construction.
        /// </summary>
        private bool pooling;
        private bool transactionScopeLocal;
        private bool validateConnection;
        /// <summary>
        /// Zero or more, with a default of 30; zero passes the check.
        /// </summary>
        private int defaultCommandTimeout;
        /// <summary>
        /// One of the three members that ParseGuidMapping can return. The default text binary16
        /// gives the same member that DefaultConnectionValues.DefaultGuidMapping holds.
        /// </summary>
        private GuidMappingMode guidMapping;
        private string server;
        private string database;
        private string userId;
        /// <summary>
        /// Held as given. GetPassword returns it whatever Persist Security Info says, and
        /// IsSameOptions compares it.
        /// </summary>
        private string password;
        private bool enlist;
        /// <summary>
        /// Zero or more, with a default of 15.
        /// </summary>
        private int connectTimeout;
        private bool persistSecurityInfo;
        private string currentSchema;
        private string authentication;
        private string captureMode;
        private string clientAccountingString;
        private string clientApplicationName;
        private string clientEncAlg;
        private string clientUserId;
        private string clientWorkstationName;
        private string cliSchema;
        private int codePage;
        private string collection;
        private string concurrentAccessResolution;
        private int connectNodeNumber;
        /// <summary>
        /// Defaults to true, unlike most of the flags here.
        /// </summary>
        private bool connStrPwdEncrypt;
        private int convertToLong;
        private string currentPackageSet;
        private string db2Explain;
        private string dbName;
        private bool delimIdent;
        private bool disableCursorHold;
        private bool ensureDefaultDfrm;
        private string executionMode;
        /// <summary>
        /// One of the four members that ParseFitHighPrecisionType can return; the default passed in
        /// is the formatted name of UnInitialized.
        /// </summary>
        private DB2FitHighPrecisionType fitHighPrecisionType;
        private int graphic;
        private bool hostVarParameters;
        private string instance;
        private int interrupt;
        private string isolationLevel;
        private int mapDate;
        private int mapTime;
        private int mapTimestamp;
        private string programId;
        private string programName;
        private string pureQueryXml;
        private bool retrieveXmlInBinaryFormat;
        private bool retryParameterBindingOnError;
        private string rootPkgName;
        private string schemaList;
        private string security;
        private string serverType;
        private string sessionTimeZone;
        private string sslClientKeystash;
        private string sslClientKeystoredb;
        private string statementConcentrator;
        private int staticLatch;
        private string sysSchema;
        private string tableType;
        private string targetPrincipal;
        private string traceFile;
        private string trustedContextSystemPassword;
        private string trustedContextSystemUserId;
        private string walletId;
        private string walletPwd;
        /// <summary>
        /// Keys are the accepted spellings and values are the canonical names, and several keys may
        /// share one value. It is static, so every instance and the ConnectionKey base get the same
        /// table. Its initializer runs before the static constructor body fills it.
        /// </summary>
        internal static readonly Hashtable ConnectionKeywordMap = DataTypeHelper.CreateHashtable();

        /// <summary>
        /// Fills the keyword table once, before the first instance is built. Hashtable.Add throws
        /// on a key that is already present, so a spelling listed twice would make type
        /// initialization fail and leave the class unusable.
        /// </summary>
        static DB2ConnectionStringBuilder()
        {
            // Three spellings reach Connect Timeout: ConnectTimeout, Connect Timeout and
            // Connection Timeout.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ConnectTimeout", (object) "Connect Timeout");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Connect Timeout", (object) "Connect Timeout");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Connection Timeout", (object) "Connect Timeout");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Server", (object) "Server");
            // Data Source and Host are alternates for Server, so Host=x and Server=x end up in the
            // same server field.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Data Source", (object) "Server");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Host", (object) "Server");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Enlist", (object) "Enlist");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Database", (object) "Database");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Password", (object) "Password");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Pwd", (object) "Password");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Persist Security Info", (object) "Persist Security Info");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "PersistSecurityInfo", (object) "Persist Security Info");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "User ID", (object) "User ID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "UserID", (object) "User ID");
            // User ID has four spellings in all: User ID, UserID, User and UID.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "User", (object) "User ID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "UID", (object) "User ID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Connection Lifetime", (object) "Connection Lifetime");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Max Pool Size", (object) "Max Pool Size");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Min Pool Size", (object) "Min Pool Size");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Pooling", (object) "Pooling");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Transaction Scope Local", (object) "Transaction Scope Local");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "TransactionScopeLocal", (object) "Transaction Scope Local");
            // These keys are written in lower case, while the canonical value is Validate
            // Connection, the name the constructor passes.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "validateconnection", (object) "Validate Connection");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "validate connection", (object) "Validate Connection");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Default Command Timeout", (object) "Default Command Timeout");
            // QueryTimeout and Query Timeout feed Default Command Timeout rather than a separate
            // field.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "QueryTimeout", (object) "Default Command Timeout");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Query Timeout", (object) "Default Command Timeout");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "GuidMapping", (object) "GuidMapping");
            // Both spellings lead to GuidMapping, whose text ParseGuidMapping converts later.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Guid Mapping", (object) "GuidMapping");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "initialization command", (object) "initialization command");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "initializationcommand", (object) "initializationcommand");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "runoncecommand", (object) "run once command");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "run once command", (object) "run once command");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ConnStrPwdEncrypt", (object) "ConnStrPwdEncrypt");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "EnsureDefaultDFRM", (object) "EnsureDefaultDFRM");
            // The isolation level is kept as text in this class, not as an enum.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "IsolationLevel", (object) "Isolation Level");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Isolation Level", (object) "Isolation Level");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "CurrentSchema", (object) "Current Schema");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Current Schema", (object) "Current Schema");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "CLISchema", (object) "CLISchema");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "SysSchema", (object) "SysSchema");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "DBName", (object) "DBName");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "TableType", (object) "TableType");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "SchemaList", (object) "SchemaList");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "MapDate", (object) "MapDate");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "MapTime", (object) "MapTime");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "MapTimestamp", (object) "MapTimestamp");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "StaticLatch", (object) "StaticLatch");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Graphic", (object) "Graphic");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ConvertToLong", (object) "ConvertToLong");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Authentication", (object) "Authentication");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Instance", (object) "Instance");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Interrupt", (object) "Interrupt");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ServerType", (object) "ServerType");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "HostVarParameters", (object) "HostVarParameters");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ClientEncAlg", (object) "ClientEncAlg");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "DelimIdent", (object) "DelimIdent");
            // The trusted context user ID and password each have three spellings, including the
            // short forms tcsuid and tcspwd.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "TrustedContextSystemUserID", (object) "TrustedContextSystemUserID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Trusted Context System User ID", (object) "TrustedContextSystemUserID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "tcsuid", (object) "TrustedContextSystemUserID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "TrustedContextSystemPassword", (object) "TrustedContextSystemPassword");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Trusted Context System Password", (object) "TrustedContextSystemPassword");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "tcspwd", (object) "TrustedContextSystemPassword");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "Security", (object) "Security");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "SSLClientKeystoredb", (object) "SSLClientKeystoredb");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "SSLClientKeystash", (object) "SSLClientKeystash");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ConcurrentAccessResolution", (object) "ConcurrentAccessResolution");
            // From here on several keys start in lower case while their canonical values start in
            // upper case; the constructor uses the upper-case form.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "executionMode", (object) "ExecutionMode");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "captureMode", (object) "CaptureMode");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "pureQueryXML", (object) "PureQueryXML");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "traceFile", (object) "TraceFile");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "collection", (object) "Collection");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "rootPkgName", (object) "RootPkgName");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "CodePage", (object) "CodePage");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "WalletID", (object) "WalletID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "WalletPwd", (object) "WalletPwd");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "StatementConcentrator", (object) "StatementConcentrator");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "DisableCursorHold", (object) "DisableCursorHold");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "RetrieveXmlInBinaryFormat", (object) "RetrieveXmlInBinaryFormat");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "DB2Explain", (object) "DB2Explain");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ClientAccountingString", (object) "ClientAccountingString");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ClientApplicationName", (object) "ClientApplicationName");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ClientUserID", (object) "ClientUserID");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ClientWorkstationName", (object) "ClientWorkstationName");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ProgramId", (object) "ProgramId");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ProgramName", (object) "ProgramName");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "SessionTimeZone", (object) "SessionTimeZone");
            // This canonical name is the one the constructor passes when it calls
            // ParseFitHighPrecisionType.
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "FitHighPrecisionType", (object) "FitHighPrecisionType");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "TargetPrincipal", (object) "TargetPrincipal");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "RetryParameterBindingOnError", (object) "RetryParameterBindingOnError");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "ConnectNodeNumber", (object) "ConnectNodeNumber");
            DB2ConnectionStringBuilder.ConnectionKeywordMap.Add((object) "CurrentPackageSet", (object) "CurrentPackageSet");
        }

        public DB2ConnectionStringBuilder()
          : this("")
        {
        }

        /// <summary>
        /// The base receives the raw string and the keyword table first. Every field is then set
        /// from a canonical name and a default equal to the matching DefaultConnectionValues
        /// constant. The range checks come last, so a failure in ParseGuidMapping or
        /// ParseFitHighPrecisionType throws before any of them.
        /// </summary>
        public DB2ConnectionStringBuilder(string connectionString)
          : base(connectionString, DB2ConnectionStringBuilder.ConnectionKeywordMap, false)
        {
            // Each name passed below is one of the canonical values in ConnectionKeywordMap, never
            // an alternate spelling such as Pwd or UID.
            this.database = this.GetString("Database", "");
            this.server = this.GetString("Server", "");
            this.userId = this.GetString("User ID", "");
            this.password = this.GetString("Password", "");
            // The pool sizes default to 0 and 100. The checks at the end hold them to 0 <= min <=
            // max, with max >= 1.
            this.minPoolSize = this.GetInt("Min Pool Size", 0);
            this.maxPoolSize = this.GetInt("Max Pool Size", 100);
            this.connectionLifetime = this.GetInt("Connection Lifetime", 0);
            // Pooling defaults to true, and SetPooling is the only way to change it later.
            this.pooling = this.GetBool("Pooling", true);
            this.enlist = this.GetBool("Enlist", false);
            // The defaults are 15 for the connect timeout and 30, set below, for the default
            // command timeout.
            this.connectTimeout = this.GetInt("Connect Timeout", 15);
            this.persistSecurityInfo = this.GetBool("Persist Security Info", false);
            this.transactionScopeLocal = this.GetBool("Transaction Scope Local", false);
            this.validateConnection = this.GetBool("Validate Connection", false);
            this.defaultCommandTimeout = this.GetInt("Default Command Timeout", 30);
            // The default text binary16 goes through the same parser as user text, so it must stay
            // one of the accepted cases; binary16 and binary(16) give the same member.
            this.guidMapping = DB2ConnectionStringBuilder.ParseGuidMapping(this.GetString("GuidMapping", "binary16"));
            // The default is built from the enum itself. FormatFitHighPrecisionType(UnInitialized)
            // gives UnInitialized through ToString, the parser lowers that to uninitialized, and
            // it maps back to UnInitialized. Renaming that member or dropping its case would break
            // the default.
            this.fitHighPrecisionType = DB2ConnectionStringBuilder.ParseFitHighPrecisionType(this.GetString("FitHighPrecisionType", DB2ConnectionStringBuilder.FormatFitHighPrecisionType(DB2FitHighPrecisionType.UnInitialized)));
            // ConnStrPwdEncrypt, DelimIdent and RetryParameterBindingOnError default to true; the
            // other flags in this block default to false.
            this.connStrPwdEncrypt = this.GetBool("ConnStrPwdEncrypt", true);
            this.ensureDefaultDfrm = this.GetBool("EnsureDefaultDFRM", false);
            // The integer options from MapDate through CodePage default to 0 and get no range
            // check afterwards.
            this.mapDate = this.GetInt("MapDate", 0);
            this.mapTime = this.GetInt("MapTime", 0);
            this.mapTimestamp = this.GetInt("MapTimestamp", 0);
            this.staticLatch = this.GetInt("StaticLatch", 0);
            this.graphic = this.GetInt("Graphic", 0);
            this.convertToLong = this.GetInt("ConvertToLong", 0);
            this.interrupt = this.GetInt("Interrupt", 0);
            this.hostVarParameters = this.GetBool("HostVarParameters", false);
            this.delimIdent = this.GetBool("DelimIdent", true);
            this.disableCursorHold = this.GetBool("DisableCursorHold", false);
            this.retrieveXmlInBinaryFormat = this.GetBool("RetrieveXmlInBinaryFormat", false);
            this.retryParameterBindingOnError = this.GetBool("RetryParameterBindingOnError", true);
            this.connectNodeNumber = this.GetInt("ConnectNodeNumber", 0);
            this.codePage = this.GetInt("CodePage", 0);
            // The remaining options are text, and nothing below validates them.
            this.serverType = this.GetString("ServerType", "");
            this.trustedContextSystemUserId = this.GetString("TrustedContextSystemUserID", "");
            this.trustedContextSystemPassword = this.GetString("TrustedContextSystemPassword", "");
            this.security = this.GetString("Security", "");
            this.sslClientKeystoredb = this.GetString("SSLClientKeystoredb", "");
            this.sslClientKeystash = this.GetString("SSLClientKeystash", "");
            this.concurrentAccessResolution = this.GetString("ConcurrentAccessResolution", "");
            this.executionMode = this.GetString("ExecutionMode", "");
            this.captureMode = this.GetString("CaptureMode", "");
            this.pureQueryXml = this.GetString("PureQueryXML", "");
            this.traceFile = this.GetString("TraceFile", "");
            this.collection = this.GetString("Collection", "");
            this.rootPkgName = this.GetString("RootPkgName", "");
            this.walletId = this.GetString("WalletID", "");
            this.walletPwd = this.GetString("WalletPwd", "");
            this.statementConcentrator = this.GetString("StatementConcentrator", "");
            this.db2Explain = this.GetString("DB2Explain", "");
            this.clientAccountingString = this.GetString("ClientAccountingString", "");
            this.clientApplicationName = this.GetString("ClientApplicationName", "");
            this.clientUserId = this.GetString("ClientUserID", "");
            this.clientWorkstationName = this.GetString("ClientWorkstationName", "");
            this.programId = this.GetString("ProgramId", "");
            this.programName = this.GetString("ProgramName", "");
            this.sessionTimeZone = this.GetString("SessionTimeZone", "");
            this.targetPrincipal = this.GetString("TargetPrincipal", "");
            this.currentPackageSet = this.GetString("CurrentPackageSet", "");
            this.currentSchema = this.GetString("Current Schema", "");
            this.authentication = this.GetString("Authentication", "");
            this.sysSchema = this.GetString("SysSchema", "");
            this.tableType = this.GetString("TableType", "");
            this.schemaList = this.GetString("SchemaList", "");
            this.isolationLevel = this.GetString("Isolation Level", "");
            this.instance = this.GetString("Instance", "");
            this.dbName = this.GetString("DBName", "");
            this.clientEncAlg = this.GetString("ClientEncAlg", "");
            this.cliSchema = this.GetString("CLISchema", "");
            // A timeout of 0 passes; only negative values fail. This check runs first, so a string
            // with both a negative connect timeout and bad pool sizes reports the timeout.
            if (this.connectTimeout < 0)
                throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object) "connect timeout"));
            if (this.defaultCommandTimeout < 0)
                throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object) "default command timeout"));
            // A lifetime of 0, the default, passes; any negative value throws.
            if (this.connectionLifetime < 0)
                throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object) "connection lifetime"));
            // Checked before the min/max relation: Max Pool Size=0 fails here even when Min Pool
            // Size is also 0, so a built instance always has max of at least 1.
            if (this.maxPoolSize < 1)
                throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object) "max pool size"));
            if (this.minPoolSize < 0)
                throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionOptionValue", (object) "min pool size"));
            // Equal values are allowed. Min Pool Size=10;Max Pool Size=5 passes the two single
            // checks above and fails here with its own message.
            if (this.maxPoolSize < this.minPoolSize)
                throw new ArgumentException(ErrorMessages.GetMessage("InvalidMinMaxPoolSizeValues"));
        }

        /// <summary>
        /// Copies by passing other.ToString() through the main constructor, so the new instance
        /// takes its fields from that text and runs every range check again. A null other throws
        /// NullReferenceException before any parsing.
        /// </summary>
        public DB2ConnectionStringBuilder(DB2ConnectionStringBuilder other)
          : this(other.ToString())
        {
        }

        /// <summary>
        /// Returns false for null or for any object that is not this class, because the as cast
        /// yields null. Otherwise base.d must return true and then every field must match, and the
        /// &amp;&amp; chain stops at the first difference. String fields use ordinal,
        /// case-sensitive ==, so values that differ only in letter case count as different; int,
        /// bool and enum fields compare by value.
        /// </summary>
        public override bool IsSameOptions(object obj)
        {
            DB2ConnectionStringBuilder bx = obj as DB2ConnectionStringBuilder;
            if (bx == null)
                return false;
            // Password, trusted context password and wallet password are compared too, so two
            // strings that differ only in a secret do not carry the same options.
            return base.IsSameKeyType(obj) && this.database == bx.database && this.server == bx.server && this.userId == bx.userId
                && this.password == bx.password && this.minPoolSize == bx.minPoolSize && this.maxPoolSize == bx.maxPoolSize
                && this.connectionLifetime == bx.connectionLifetime && this.pooling == bx.pooling && this.connectTimeout == bx.connectTimeout
                && this.enlist == bx.enlist && this.transactionScopeLocal == bx.transactionScopeLocal && this.validateConnection == bx.validateConnection
                && this.defaultCommandTimeout == bx.defaultCommandTimeout && this.guidMapping == bx.guidMapping && this.persistSecurityInfo == bx.persistSecurityInfo
                && this.currentSchema == bx.currentSchema && this.authentication == bx.authentication && this.captureMode == bx.captureMode
                && this.clientAccountingString == bx.clientAccountingString && this.clientApplicationName == bx.clientApplicationName
                && this.clientEncAlg == bx.clientEncAlg && this.clientUserId == bx.clientUserId && this.clientWorkstationName == bx.clientWorkstationName
                && this.cliSchema == bx.cliSchema && this.codePage == bx.codePage && this.collection == bx.collection
                && this.concurrentAccessResolution == bx.concurrentAccessResolution && this.connectNodeNumber == bx.connectNodeNumber
                && this.connStrPwdEncrypt == bx.connStrPwdEncrypt && this.convertToLong == bx.convertToLong && this.currentPackageSet == bx.currentPackageSet
                && this.db2Explain == bx.db2Explain && this.dbName == bx.dbName && this.delimIdent == bx.delimIdent
                && this.disableCursorHold == bx.disableCursorHold && this.ensureDefaultDfrm == bx.ensureDefaultDfrm && this.executionMode == bx.executionMode
                && this.fitHighPrecisionType == bx.fitHighPrecisionType && this.graphic == bx.graphic && this.hostVarParameters == bx.hostVarParameters
                && this.instance == bx.instance && this.interrupt == bx.interrupt && this.isolationLevel == bx.isolationLevel
                && this.mapDate == bx.mapDate && this.mapTime == bx.mapTime && this.mapTimestamp == bx.mapTimestamp
                && this.programId == bx.programId && this.programName == bx.programName && this.pureQueryXml == bx.pureQueryXml
                && this.retrieveXmlInBinaryFormat == bx.retrieveXmlInBinaryFormat && this.retryParameterBindingOnError == bx.retryParameterBindingOnError
                && this.rootPkgName == bx.rootPkgName && this.schemaList == bx.schemaList && this.security == bx.security
                && this.serverType == bx.serverType && this.sessionTimeZone == bx.sessionTimeZone && this.sslClientKeystash == bx.sslClientKeystash
                && this.sslClientKeystoredb == bx.sslClientKeystoredb && this.statementConcentrator == bx.statementConcentrator
                && this.staticLatch == bx.staticLatch && this.sysSchema == bx.sysSchema && this.tableType == bx.tableType
                && this.targetPrincipal == bx.targetPrincipal && this.traceFile == bx.traceFile
                && this.trustedContextSystemPassword == bx.trustedContextSystemPassword && this.trustedContextSystemUserId == bx.trustedContextSystemUserId
                && this.walletId == bx.walletId && this.walletPwd == bx.walletPwd;
        }

        /// <summary>
        /// Adds nothing to the base hash, so the fields compared in IsSameOptions do not feed it
        /// here; whatever the base uses decides which builders share a hash.
        /// </summary>
        public override int ComputeHashCode()
        {
            return base.ComputeHashCode();
        }

        /// <summary>
        /// Takes either an enum value, returned unchanged, or a value that ValueConverter.a turns
        /// into text. The text is lowered with the invariant culture, so AsString, asstring and
        /// ASSTRING all match whatever the current culture is.
        /// </summary>
        internal static DB2FitHighPrecisionType ParseFitHighPrecisionType(object value)
        {
            if (value is DB2FitHighPrecisionType)
                return (DB2FitHighPrecisionType) value;
            switch (ValueConverter.ToOptionText(value).ToLowerInvariant())
            {
                // The case labels are lower case because the switched text is lowered first; an
                // upper-case label would never match.
                case "uninitialized":
                    return DB2FitHighPrecisionType.UnInitialized;
                case "asstring":
                    return DB2FitHighPrecisionType.AsString;
                case "returnexception":
                    return DB2FitHighPrecisionType.ReturnException;
                case "withtruncate":
                    return DB2FitHighPrecisionType.WithTruncate;
                default:
                    // An unknown name throws ArgumentException instead of falling back to a
                    // default.
                    throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionString"));
            }
        }

        /// <summary>
        /// Same shape as ParseFitHighPrecisionType: an enum value passes straight through, and any
        /// other value is lowered with the invariant culture and matched. Each member has two
        /// accepted spellings, so CHAR(36) and char36 both give the third case, and an empty value
        /// goes with none.
        /// </summary>
        internal static GuidMappingMode ParseGuidMapping(object value)
        {
            if (value is GuidMappingMode)
                return (GuidMappingMode) value;
            switch (ValueConverter.ToOptionText(value).ToLowerInvariant())
            {
                case "":
                case "none":
                    return GuidMappingMode.a;
                case "binary(16)":
                case "binary16":
                    return GuidMappingMode.b;
                case "char(36)":
                case "char36":
                    return GuidMappingMode.c;
                default:
                    // Unknown text throws ArgumentException rather than picking a default.
                    throw new ArgumentException(ErrorMessages.GetMessage("InvalidConnectionString"));
            }
        }

        /// <summary>
        /// Yields the member name through ToString; the constructor relies on
        /// ParseFitHighPrecisionType accepting that name once it is lowered.
        /// </summary>
        internal static string FormatFitHighPrecisionType(DB2FitHighPrecisionType value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Gives false whenever HasKeyword("Password") is false. Otherwise the result comes from calling GetBool
        /// with Persist Security Info and a default of false, not from the persistSecurityInfo
        /// field set by the constructor.
        /// </summary>
        internal bool IsPasswordPersisted()
        {
            if (this.HasKeyword("Password"))
                return this.GetBool("Persist Security Info", false);
            return false;
        }

        /// <summary>
        /// Returns the field, which SetDatabase keeps current.
        /// </summary>
        public string GetDatabase()
        {
            return this.database;
        }
        /// <summary>
        /// Sets the field that GetDatabase returns and IsSameOptions compares, and passes the same
        /// value to d under the canonical Database keyword. The value is not checked.
        /// </summary>
        public void SetDatabase(string value)
        {
            this.database = value;
            this.SetString("Database", value);
        }

        /// <summary>
        /// Holds whichever of Server, Data Source or Host was supplied, in one field.
        /// </summary>
        public string GetServer()
        {
            return this.server;
        }
        public string GetUserId()
        {
            return this.userId;
        }
        public string GetPassword()
        {
            return this.password;
        }
        /// <summary>
        /// The setters below change the field and the text under the canonical keyword, as
        /// SetDatabase does; the getters other than Database read the text, so they follow a
        /// ConnectionString assigned after construction.
        /// </summary>
        [System.ComponentModel.Editor("Devart.Data.DB2.Design.DB2ConnectionDatabaseEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string Database
        {
            get { return this.GetDatabase(); }
            set { this.SetDatabase(value); }
        }
        [System.ComponentModel.Editor("Devart.Data.DB2.Design.DB2ConnectionServerEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string Server
        {
            get { return this.GetString("Server", ""); }
            set { this.server = value; this.SetString("Server", value); }
        }
        public string UserID
        {
            get { return this.GetString("User ID", ""); }
            set { this.userId = value; this.SetString("User ID", value); }
        }
        public string Password
        {
            get { return this.GetString("Password", ""); }
            set { this.password = value; this.SetString("Password", value); }
        }
        public bool PersistSecurityInfo
        {
            get { return this.GetBool("Persist Security Info", false); }
            set { this.persistSecurityInfo = value; this.SetString("Persist Security Info", value ? "true" : "false"); }
        }
        /// <summary>
        /// Always between 0 and GetMaxPoolSize for a constructed instance.
        /// </summary>
        public int GetMinPoolSize()
        {
            return this.minPoolSize;
        }
        public int GetMaxPoolSize()
        {
            return this.maxPoolSize;
        }
        public int GetConnectionLifetime()
        {
            return this.connectionLifetime;
        }
        public bool GetPooling()
        {
            return this.pooling;
        }
        /// <summary>
        /// Besides setting the field, sends the text true or false under the canonical Pooling
        /// keyword; a bool has no range to check.
        /// </summary>
        public void SetPooling(bool value)
        {
            this.pooling = value;
            this.SetString("Pooling", value ? "true" : "false");
        }

        /// <summary>
        /// Never negative; 0 is a permitted value.
        /// </summary>
        public int GetConnectTimeout()
        {
            return this.connectTimeout;
        }
        /// <summary>
        /// Overrides a ConnectionKey member and answers from the value fixed at construction, which
        /// defaults to false.
        /// </summary>
        public override bool GetEnlist()
        {
            return this.enlist;
        }
        /// <summary>
        /// Returns the field from construction, which IsPasswordPersisted does not consult.
        /// </summary>
        public bool GetPersistSecurityInfo()
        {
            return this.persistSecurityInfo;
        }
        /// <summary>
        /// Overrides a ConnectionKey member with the value fixed at construction; both spellings of
        /// Transaction Scope Local feed it.
        /// </summary>
        public override bool GetTransactionScopeLocal()
        {
            return this.transactionScopeLocal;
        }
        /// <summary>
        /// Overrides a ConnectionKey member with the value fixed at construction; both lower-case
        /// spellings feed it.
        /// </summary>
        public override bool GetValidateConnection()
        {
            return this.validateConnection;
        }
        /// <summary>
        /// Fed by Default Command Timeout, QueryTimeout or Query Timeout; never negative.
        /// </summary>
        public int GetDefaultCommandTimeout()
        {
            return this.defaultCommandTimeout;
        }
        public int DefaultCommandTimeout
        {
            get { return this.GetInt("Default Command Timeout", 30); }
        }
        private GuidMappingMode GetGuidMapping()
        {
            return this.guidMapping;
        }
        public string GetCurrentSchema()
        {
            return this.currentSchema;
        }
        [System.ComponentModel.Editor("Devart.Data.DB2.Design.DB2ConnectionStringBuilderCurrentSchemaEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string CurrentSchema
        {
            get { return this.GetString("Current Schema", ""); }
            set { this.currentSchema = value; this.SetString("Current Schema", value); }
        }
        public string GetAuthentication()
        {
            return this.authentication;
        }
        public string GetCaptureMode()
        {
            return this.captureMode;
        }
        public string GetClientAccountingString()
        {
            return this.clientAccountingString;
        }
        public string GetClientApplicationName()
        {
            return this.clientApplicationName;
        }
        public string GetClientEncAlg()
        {
            return this.clientEncAlg;
        }
        public string GetClientUserId()
        {
            return this.clientUserId;
        }
        public string GetClientWorkstationName()
        {
            return this.clientWorkstationName;
        }
        public string GetCliSchema()
        {
            return this.cliSchema;
        }
        public int GetCodePage()
        {
            return this.codePage;
        }
        public string GetCollection()
        {
            return this.collection;
        }
        public string GetConcurrentAccessResolution()
        {
            return this.concurrentAccessResolution;
        }
        public int GetConnectNodeNumber()
        {
            return this.connectNodeNumber;
        }
        public bool GetConnStrPwdEncrypt()
        {
            return this.connStrPwdEncrypt;
        }
        public int GetConvertToLong()
        {
            return this.convertToLong;
        }
        public string GetCurrentPackageSet()
        {
            return this.currentPackageSet;
        }
        public string GetDb2Explain()
        {
            return this.db2Explain;
        }
        public string GetDbName()
        {
            return this.dbName;
        }
        public bool GetDelimIdent()
        {
            return this.delimIdent;
        }
        public bool GetDisableCursorHold()
        {
            return this.disableCursorHold;
        }
        public bool GetEnsureDefaultDfrm()
        {
            return this.ensureDefaultDfrm;
        }
        public string GetExecutionMode()
        {
            return this.executionMode;
        }
        /// <summary>
        /// Always one of the four members the parser returns, since any other text fails
        /// construction.
        /// </summary>
        public DB2FitHighPrecisionType GetFitHighPrecisionType()
        {
            return this.fitHighPrecisionType;
        }
        public int GetGraphic()
        {
            return this.graphic;
        }
        public bool GetHostVarParameters()
        {
            return this.hostVarParameters;
        }
        public string GetInstance()
        {
            return this.instance;
        }
        public int GetInterrupt()
        {
            return this.interrupt;
        }
        public string GetIsolationLevel()
        {
            return this.isolationLevel;
        }
        /// <summary>
        /// No range check applies, so any integer the constructor obtained is returned as is,
        /// negatives included.
        /// </summary>
        public int GetMapDate()
        {
            return this.mapDate;
        }
        public int GetMapTime()
        {
            return this.mapTime;
        }
        public int GetMapTimestamp()
        {
            return this.mapTimestamp;
        }
        public string GetProgramId()
        {
            return this.programId;
        }
        public string GetProgramName()
        {
            return this.programName;
        }
        public string GetPureQueryXml()
        {
            return this.pureQueryXml;
        }
        public bool GetRetrieveXmlInBinaryFormat()
        {
            return this.retrieveXmlInBinaryFormat;
        }
        public bool GetRetryParameterBindingOnError()
        {
            return this.retryParameterBindingOnError;
        }
        public string GetRootPkgName()
        {
            return this.rootPkgName;
        }
        public string GetSchemaList()
        {
            return this.schemaList;
        }
        public string GetSecurity()
        {
            return this.security;
        }
        public string GetServerType()
        {
            return this.serverType;
        }
        public string GetSessionTimeZone()
        {
            return this.sessionTimeZone;
        }
        public string GetSslClientKeystash()
        {
            return this.sslClientKeystash;
        }
        public string GetSslClientKeystoredb()
        {
            return this.sslClientKeystoredb;
        }
        public string GetStatementConcentrator()
        {
            return this.statementConcentrator;
        }
        public int GetStaticLatch()
        {
            return this.staticLatch;
        }
        public string GetSysSchema()
        {
            return this.sysSchema;
        }
        public string GetTableType()
        {
            return this.tableType;
        }
        public string GetTargetPrincipal()
        {
            return this.targetPrincipal;
        }
        public string GetTraceFile()
        {
            return this.traceFile;
        }
        /// <summary>
        /// Returned as stored, like GetPassword and GetWalletPwd.
        /// </summary>
        public string GetTrustedContextSystemPassword()
        {
            return this.trustedContextSystemPassword;
        }
        public string GetTrustedContextSystemUserId()
        {
            return this.trustedContextSystemUserId;
        }
        public string GetWalletId()
        {
            return this.walletId;
        }
        public string GetWalletPwd()
        {
            return this.walletPwd;
        }

        /// <summary>
        /// Canonical names that match the values in ConnectionKeywordMap. The constructor and the
        /// map use their own literals rather than these constants, so editing a constant alone
        /// changes no lookup.
        /// </summary>
        internal class ConnectionKeywords
        {
            public const string KeyDatabase = "Database";
            public const string KeyMaxPoolSize = "Max Pool Size";
            public const string KeyMinPoolSize = "Min Pool Size";
            public const string KeyPooling = "Pooling";
            public const string KeyTransactionScopeLocal = "Transaction Scope Local";
            public const string KeyEnlist = "Enlist";
            public const string KeyValidateConnection = "Validate Connection";
            public const string KeyDefaultCommandTimeout = "Default Command Timeout";
            /// <summary>
            /// The canonical name for both GuidMapping and Guid Mapping.
            /// </summary>
            public const string KeyGuidMapping = "GuidMapping";
            public const string KeyUserId = "User ID";
            public const string KeyPassword = "Password";
            public const string KeyServer = "Server";
            public const string KeyConnectionLifetime = "Connection Lifetime";
            public const string KeyPersistSecurityInfo = "Persist Security Info";
            public const string KeyConnStrPwdEncrypt = "ConnStrPwdEncrypt";
            public const string KeyEnsureDefaultDfrm = "EnsureDefaultDFRM";
            /// <summary>
            /// The canonical name for ConnectTimeout, Connect Timeout and Connection Timeout.
            /// </summary>
            public const string KeyConnectTimeout = "Connect Timeout";
            public const string KeyIsolationLevel = "Isolation Level";
            public const string KeyCurrentSchema = "Current Schema";
            public const string KeyCliSchema = "CLISchema";
            public const string KeySysSchema = "SysSchema";
            public const string KeyDbName = "DBName";
            public const string KeyTableType = "TableType";
            public const string KeySchemaList = "SchemaList";
            public const string KeyMapDate = "MapDate";
            public const string KeyMapTime = "MapTime";
            public const string KeyMapTimestamp = "MapTimestamp";
            public const string KeyStaticLatch = "StaticLatch";
            public const string KeyGraphic = "Graphic";
            public const string KeyConvertToLong = "ConvertToLong";
            public const string KeyAuthentication = "Authentication";
            public const string KeyInstance = "Instance";
            public const string KeyInterrupt = "Interrupt";
            public const string KeyServerType = "ServerType";
            public const string KeyHostVarParameters = "HostVarParameters";
            public const string KeyClientEncAlg = "ClientEncAlg";
            public const string KeyDelimIdent = "DelimIdent";
            public const string KeyTrustedContextSystemUserId = "TrustedContextSystemUserID";
            public const string KeyTrustedContextSystemPassword = "TrustedContextSystemPassword";
            public const string KeySecurity = "Security";
            public const string KeySslClientKeystoredb = "SSLClientKeystoredb";
            public const string KeySslClientKeystash = "SSLClientKeystash";
            public const string KeyConcurrentAccessResolution = "ConcurrentAccessResolution";
            public const string KeyExecutionMode = "ExecutionMode";
            public const string KeyCaptureMode = "CaptureMode";
            public const string KeyPureQueryXml = "PureQueryXML";
            public const string KeyTraceFile = "TraceFile";
            public const string KeyCollection = "Collection";
            public const string KeyRootPkgName = "RootPkgName";
            public const string KeyCodePage = "CodePage";
            public const string KeyWalletId = "WalletID";
            public const string KeyWalletPwd = "WalletPwd";
            public const string KeyStatementConcentrator = "StatementConcentrator";
            public const string KeyDisableCursorHold = "DisableCursorHold";
            public const string KeyRetrieveXmlInBinaryFormat = "RetrieveXmlInBinaryFormat";
            public const string KeyDb2Explain = "DB2Explain";
            public const string KeyClientAccountingString = "ClientAccountingString";
            public const string KeyClientApplicationName = "ClientApplicationName";
            public const string KeyClientUserId = "ClientUserID";
            public const string KeyClientWorkstationName = "ClientWorkstationName";
            public const string KeyProgramId = "ProgramId";
            public const string KeyProgramName = "ProgramName";
            public const string KeySessionTimeZone = "SessionTimeZone";
            public const string KeyFitHighPrecisionType = "FitHighPrecisionType";
            public const string KeyTargetPrincipal = "TargetPrincipal";
            public const string KeyRetryParameterBindingOnError = "RetryParameterBindingOnError";
            public const string KeyConnectNodeNumber = "ConnectNodeNumber";
            public const string KeyCurrentPackageSet = "CurrentPackageSet";

            public ConnectionKeywords()
            {
            }
        }

        /// <summary>
        /// Defaults written as constants. The constructor passes its own literal copies of the same
        /// values, so a change here must be repeated there to take effect.
        /// </summary>
        internal class DefaultConnectionValues
        {
            public const string DefaultDatabase = "";
            public const string DefaultServer = "";
            public const string DefaultUserId = "";
            public const string DefaultPassword = "";
            public const bool DefaultEnlist = false;
            public const bool DefaultPersistSecurityInfo = false;
            public const int DefaultMinPoolSize = 0;
            /// <summary>
            /// Together with DefaultMinPoolSize, this satisfies the constructor rule 0 &lt;= min
            /// &lt;= max with max &gt;= 1.
            /// </summary>
            public const int DefaultMaxPoolSize = 100;
            public const int DefaultConnectionLifetime = 0;
            public const bool DefaultPooling = true;
            public const bool DefaultTransactionScopeLocal = false;
            public const bool DefaultValidateConnection = false;
            public const int DefaultCommandTimeout = 30;
            public const int DefaultConnectTimeout = 15;
            /// <summary>
            /// Equals what ParseGuidMapping returns for binary16, the default text the constructor
            /// passes.
            /// </summary>
            public const GuidMappingMode DefaultGuidMapping = GuidMappingMode.b;
            /// <summary>
            /// One of three flags that default to true, along with DefaultDelimIdent and
            /// DefaultRetryParameterBindingOnError.
            /// </summary>
            public const bool DefaultConnStrPwdEncrypt = true;
            public const bool DefaultEnsureDefaultDfrm = false;
            public const int DefaultMapDate = 0;
            public const int DefaultMapTime = 0;
            public const int DefaultMapTimestamp = 0;
            public const int DefaultStaticLatch = 0;
            public const int DefaultGraphic = 0;
            public const int DefaultConvertToLong = 0;
            public const int DefaultInterrupt = 0;
            public const string DefaultServerType = "";
            public const bool DefaultHostVarParameters = false;
            public const bool DefaultDelimIdent = true;
            public const string DefaultTrustedContextSystemUserId = "";
            public const string DefaultTrustedContextSystemPassword = "";
            public const string DefaultSecurity = "";
            public const string DefaultSslClientKeystoredb = "";
            public const string DefaultSslClientKeystash = "";
            public const string DefaultConcurrentAccessResolution = "";
            public const string DefaultExecutionMode = "";
            public const string DefaultCaptureMode = "";
            public const string DefaultPureQueryXml = "";
            public const string DefaultTraceFile = "";
            public const string DefaultCollection = "";
            public const string DefaultRootPkgName = "";
            public const int DefaultCodePage = 0;
            public const string DefaultWalletId = "";
            public const string DefaultWalletPwd = "";
            public const string DefaultStatementConcentrator = "";
            public const bool DefaultDisableCursorHold = false;
            public const bool DefaultRetrieveXmlInBinaryFormat = false;
            public const string DefaultDb2Explain = "";
            public const string DefaultClientAccountingString = "";
            public const string DefaultClientApplicationName = "";
            public const string DefaultClientUserId = "";
            public const string DefaultClientWorkstationName = "";
            public const string DefaultProgramId = "";
            public const string DefaultProgramName = "";
            public const string DefaultSessionTimeZone = "";
            /// <summary>
            /// The constructor reaches the same value by formatting UnInitialized and parsing it
            /// back.
            /// </summary>
            public const DB2FitHighPrecisionType DefaultFitHighPrecisionType = DB2FitHighPrecisionType.UnInitialized;
            public const string DefaultTargetPrincipal = "";
            public const bool DefaultRetryParameterBindingOnError = true;
            public const int DefaultConnectNodeNumber = 0;
            public const string DefaultCurrentPackageSet = "";
            public const string DefaultCurrentSchema = "";
            public const string DefaultAuthentication = "";
            public const string DefaultSysSchema = "";
            public const string DefaultTableType = "";
            public const string DefaultSchemaList = "";
            public const string DefaultIsolationLevel = "";
            public const string DefaultInstance = "";
            public const string DefaultDbName = "";
            public const string DefaultClientEncAlg = "";
            public const string DefaultCliSchema = "";

            public DefaultConnectionValues()
            {
            }
        }
    }
}
