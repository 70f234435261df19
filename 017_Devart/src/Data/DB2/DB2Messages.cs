namespace Devart.Data.DB2
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class DB2Messages
    {
        private static System.Resources.ResourceManager resourceManager;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal DB2Messages()
        {
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static System.Resources.ResourceManager GetResourceManager()
        {
            if ((resourceManager == null))
            {
                resourceManager = new System.Resources.ResourceManager("Devart.Data.DB2.ae", typeof(DB2Messages).Assembly);
            }
            return resourceManager;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static global::System.Globalization.CultureInfo GetCulture()
        {
            return resourceCulture;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static void SetCulture(global::System.Globalization.CultureInfo culture)
        {
            resourceCulture = culture;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string ArgOutOfRange()
        {
            return GetResourceManager().GetString("ArgOutOfRange", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string ArithOverflowMessage()
        {
            return GetResourceManager().GetString("ArithOverflowMessage", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string CanNotConvertParamValue()
        {
            return GetResourceManager().GetString("CanNotConvertParamValue", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string ConnectionConnectionString()
        {
            return GetResourceManager().GetString("Connection_ConnectionString", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string ConnectionDataSource()
        {
            return GetResourceManager().GetString("Connection_DataSource", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string ConversionOverflowMessage()
        {
            return GetResourceManager().GetString("ConversionOverflowMessage", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2BulkCopyCanNotChangePropWhileBusy()
        {
            return GetResourceManager().GetString("DB2BulkCopy_CanNotChangePropWhileBusy", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2BulkCopyClosed()
        {
            return GetResourceManager().GetString("DB2BulkCopy_Closed", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2CommandStartRecordPositive()
        {
            return GetResourceManager().GetString("DB2Command_StartRecordPositive", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionConnectionLost()
        {
            return GetResourceManager().GetString("DB2Connection_ConnectionLost", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionDatabase()
        {
            return GetResourceManager().GetString("DB2Connection_Database", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionError()
        {
            return GetResourceManager().GetString("DB2Connection_Error", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionLocalFailover()
        {
            return GetResourceManager().GetString("DB2Connection_LocalFailover", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionServer()
        {
            return GetResourceManager().GetString("DB2Connection_Server", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionServerType()
        {
            return GetResourceManager().GetString("DB2Connection_ServerType", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringAuthentication()
        {
            return GetResourceManager().GetString("DB2ConnectionString_Authentication", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringCaptureMode()
        {
            return GetResourceManager().GetString("DB2ConnectionString_CaptureMode", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringClientAccountingString()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ClientAccountingString", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringClientApplicationName()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ClientApplicationName", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringClientEncAlg()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ClientEncAlg", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringClientUserID()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ClientUserID", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringClientWorkstationName()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ClientWorkstationName", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringCLISchema()
        {
            return GetResourceManager().GetString("DB2ConnectionString_CLISchema", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringCodePage()
        {
            return GetResourceManager().GetString("DB2ConnectionString_CodePage", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringCollection()
        {
            return GetResourceManager().GetString("DB2ConnectionString_Collection", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringConcurrentAccessResolution()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ConcurrentAccessResolution", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringConnectionLifetime()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ConnectionLifetime", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringConnectNodeNumber()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ConnectNodeNumber", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringConnectTimeout()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ConnectTimeout", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringConnStrPwdEncrypt()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ConnStrPwdEncrypt", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringConvertToLong()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ConvertToLong", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringCurrentPackageSet()
        {
            return GetResourceManager().GetString("DB2ConnectionString_CurrentPackageSet", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringCurrentSchema()
        {
            return GetResourceManager().GetString("DB2ConnectionString_CurrentSchema", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringDB2Explain()
        {
            return GetResourceManager().GetString("DB2ConnectionString_DB2Explain", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringDBName()
        {
            return GetResourceManager().GetString("DB2ConnectionString_DBName", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringDelimIdent()
        {
            return GetResourceManager().GetString("DB2ConnectionString_DelimIdent", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringDisableCursorHold()
        {
            return GetResourceManager().GetString("DB2ConnectionString_DisableCursorHold", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringEnsureDefaultDFRM()
        {
            return GetResourceManager().GetString("DB2ConnectionString_EnsureDefaultDFRM", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringExecutionMode()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ExecutionMode", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringFitHighPrecisionType()
        {
            return GetResourceManager().GetString("DB2ConnectionString_FitHighPrecisionType", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringGraphic()
        {
            return GetResourceManager().GetString("DB2ConnectionString_Graphic", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringGuidMapping()
        {
            return GetResourceManager().GetString("DB2ConnectionString_GuidMapping", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringHostVarParameters()
        {
            return GetResourceManager().GetString("DB2ConnectionString_HostVarParameters", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringInstance()
        {
            return GetResourceManager().GetString("DB2ConnectionString_Instance", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringInterrupt()
        {
            return GetResourceManager().GetString("DB2ConnectionString_Interrupt", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringIsolationLevel()
        {
            return GetResourceManager().GetString("DB2ConnectionString_IsolationLevel", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringMapDate()
        {
            return GetResourceManager().GetString("DB2ConnectionString_MapDate", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringMapTime()
        {
            return GetResourceManager().GetString("DB2ConnectionString_MapTime", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringMapTimestamp()
        {
            return GetResourceManager().GetString("DB2ConnectionString_MapTimestamp", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringProgramId()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ProgramId", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringProgramName()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ProgramName", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringPureQueryXML()
        {
            return GetResourceManager().GetString("DB2ConnectionString_PureQueryXML", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringRetrieveXmlInBinaryFormat()
        {
            return GetResourceManager().GetString("DB2ConnectionString_RetrieveXmlInBinaryFormat", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringRetryParameterBindingOnError()
        {
            return GetResourceManager().GetString("DB2ConnectionString_RetryParameterBindingOnError", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringRootPkgName()
        {
            return GetResourceManager().GetString("DB2ConnectionString_RootPkgName", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringSchemaList()
        {
            return GetResourceManager().GetString("DB2ConnectionString_SchemaList", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringSecurity()
        {
            return GetResourceManager().GetString("DB2ConnectionString_Security", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringServerType()
        {
            return GetResourceManager().GetString("DB2ConnectionString_ServerType", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringSessionTimeZone()
        {
            return GetResourceManager().GetString("DB2ConnectionString_SessionTimeZone", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringSSLClientKeystash()
        {
            return GetResourceManager().GetString("DB2ConnectionString_SSLClientKeystash", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringSSLClientKeystoredb()
        {
            return GetResourceManager().GetString("DB2ConnectionString_SSLClientKeystoredb", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringStatementConcentrator()
        {
            return GetResourceManager().GetString("DB2ConnectionString_StatementConcentrator", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringStaticLatch()
        {
            return GetResourceManager().GetString("DB2ConnectionString_StaticLatch", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringSysSchema()
        {
            return GetResourceManager().GetString("DB2ConnectionString_SysSchema", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringTableType()
        {
            return GetResourceManager().GetString("DB2ConnectionString_TableType", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringTargetPrincipal()
        {
            return GetResourceManager().GetString("DB2ConnectionString_TargetPrincipal", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringTraceFile()
        {
            return GetResourceManager().GetString("DB2ConnectionString_TraceFile", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringTrustedContextSystemPassword()
        {
            return GetResourceManager().GetString("DB2ConnectionString_TrustedContextSystemPassword", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringTrustedContextSystemUserID()
        {
            return GetResourceManager().GetString("DB2ConnectionString_TrustedContextSystemUserID", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringWalletID()
        {
            return GetResourceManager().GetString("DB2ConnectionString_WalletID", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ConnectionStringWalletPwd()
        {
            return GetResourceManager().GetString("DB2ConnectionString_WalletPwd", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2LoaderBatchSize()
        {
            return GetResourceManager().GetString("DB2Loader_BatchSize", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2LoaderBufferSizeNotSupported()
        {
            return GetResourceManager().GetString("DB2Loader_BufferSizeNotSupported", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2LoaderCanNotChangeLoaderProperyOpened()
        {
            return GetResourceManager().GetString("DB2Loader_CanNotChangeLoaderProperyOpened", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2LoaderOptions()
        {
            return GetResourceManager().GetString("DB2Loader_Options", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2LoaderTimeout()
        {
            return GetResourceManager().GetString("DB2Loader_Timeout", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2LoaderUseTransactionInternal()
        {
            return GetResourceManager().GetString("DB2Loader_UseTransactionInternal", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2ScriptScriptText()
        {
            return GetResourceManager().GetString("DB2Script_ScriptText", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DB2TransactionAlreadyUsed()
        {
            return GetResourceManager().GetString("DB2Transaction_AlreadyUsed", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string DivideByZeroMessage()
        {
            return GetResourceManager().GetString("DivideByZeroMessage", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string InvalidMultipartName()
        {
            return GetResourceManager().GetString("InvalidMultipartName", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string InvalidMultipartNameToManyParts()
        {
            return GetResourceManager().GetString("InvalidMultipartNameToManyParts", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string InvalidParameterValue()
        {
            return GetResourceManager().GetString("InvalidParameterValue", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string NoStoredProcedureExists()
        {
            return GetResourceManager().GetString("NoStoredProcedureExists", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string NoUnnamedParamSupplied()
        {
            return GetResourceManager().GetString("NoUnnamedParamSupplied", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string ParamHolderNotSupported()
        {
            return GetResourceManager().GetString("ParamHolderNotSupported", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string StmtAlreadyPrepared()
        {
            return GetResourceManager().GetString("StmtAlreadyPrepared", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string StmtAlreadyUnprepared()
        {
            return GetResourceManager().GetString("StmtAlreadyUnprepared", resourceCulture);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        internal static string TransactionMustBeStarted()
        {
            return GetResourceManager().GetString("TransactionMustBeStarted", resourceCulture);
        }
    }
}
