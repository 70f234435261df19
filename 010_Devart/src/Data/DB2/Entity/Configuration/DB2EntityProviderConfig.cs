/*
 * Runtime option objects for the DB2 provider. Most are thin wrappers whose properties read and
 * write the objects returned by cfg.EntityProviderConfig getters, the same getters the
 * configuration elements seed from and write to. The exception is CaseInsensitiveComparison, kept
 * in a field of its own object. DB2EntityProviderConfigurationSection is the root element that
 * groups the file's child elements. Setting a property here changes the option at once, while file
 * values are applied only as each element finishes deserializing.
 */
using System.Collections.Concurrent;
using System.Configuration;
using System.Data.Common;
using Devart.Data.DB2.Entity.Configuration;
using T = Devart.Data.DB2.Entity.Configuration;

using Devart.Common.Entity;
using cfg = Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
	#region DB2EntityProviderConfig

	/// <summary>
	/// Each setter goes through a Set method of the common formatting settings, with ExtraSpaces
	/// going through SetOperatorSpacing.
	/// </summary>
	public class DB2EntityProviderSqlFormattingConfig : cfg.DbEntityProviderConfig
	{
		public DB2EntityProviderSqlFormattingConfig()
		{
		}

		public bool ExtraSpaces
		{
			get { return cfg.EntityProviderConfig.GetSqlFormatting().GetExtraSpaces(); }
			set { cfg.EntityProviderConfig.GetSqlFormatting().SetOperatorSpacing(value); }
		}

		public bool MultilineStatements
		{
			get { return cfg.EntityProviderConfig.GetSqlFormatting().GetMultilineStatements(); }
			set { cfg.EntityProviderConfig.GetSqlFormatting().SetMultilineStatements(value); }
		}

		public bool Indenting
		{
			get { return cfg.EntityProviderConfig.GetSqlFormatting().GetIndenting(); }
			set { cfg.EntityProviderConfig.GetSqlFormatting().SetIndenting(value); }
		}

		public bool ColumnListStacking
		{
			get { return cfg.EntityProviderConfig.GetSqlFormatting().GetColumnListStacking(); }
			set { cfg.EntityProviderConfig.GetSqlFormatting().SetColumnListStacking(value); }
		}

		/// <summary>
		/// Switches every formatting option at once through EnableAll. Disable does the same
		/// through DisableAll, and afterwards the individual properties read back whatever those
		/// calls left.
		/// </summary>
		public void Enable()
		{
			cfg.EntityProviderConfig.GetSqlFormatting().EnableAll();
		}

		public void Disable()
		{
			cfg.EntityProviderConfig.GetSqlFormatting().DisableAll();
		}
	}
	#endregion

	#region DB2EntityProviderQueryConfig

	/// <summary>
	/// All properties except CaseInsensitiveComparison forward to
	/// EntityProviderConfig.GetQueryOptions(). That one is kept in this instance's field, so each
	/// instance has its own value, which starts as false.
	/// </summary>
	public class DB2EntityProviderQueryConfig : cfg.DbEntityProviderConfig
	{
		private bool _caseInsensitiveComparison;

		public DB2EntityProviderQueryConfig()
		{
		}

		public bool NoEscapeLike
		{
			get { return cfg.EntityProviderConfig.GetQueryOptions().UseLegacyNaming; }
			set { cfg.EntityProviderConfig.GetQueryOptions().UseLegacyNaming = value; }
		}

		public bool CaseInsensitiveLike
		{
			get { return cfg.EntityProviderConfig.GetQueryOptions().RemoveSchemaFromDefaultConstraintName; }
			set { cfg.EntityProviderConfig.GetQueryOptions().RemoveSchemaFromDefaultConstraintName = value; }
		}

		public bool CaseInsensitiveComparison
		{
			get { return _caseInsensitiveComparison; }
			set { _caseInsensitiveComparison = value; }
		}

		public bool UseCSharpNullComparisonBehavior
		{
			get { return cfg.EntityProviderConfig.GetQueryOptions().TruncateLongDefaultNames; }
			set { cfg.EntityProviderConfig.GetQueryOptions().TruncateLongDefaultNames = value; }
		}

		public bool ParametersAsLiterals
		{
			get { return cfg.EntityProviderConfig.GetQueryOptions().UseDateTimeAsDate; }
			set { cfg.EntityProviderConfig.GetQueryOptions().UseDateTimeAsDate = value; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public QueryOptimizations Optimizations
		{
			// Casting between the two enum types keeps the numeric value in both directions. For
			// example, a QueryOptimizations value of 3 is stored as ColumnFlags 3 and read back as
			// 3.
			get { return (QueryOptimizations)cfg.EntityProviderConfig.GetQueryOptions().Features; }
			set { cfg.EntityProviderConfig.GetQueryOptions().Features = (cfg.ColumnFlags)value; }
		}
	}
	#endregion

	#region DB2EntityProviderDmlConfig

	/// <summary>
	/// Wraps the common DML options. Its BatchUpdates child is created once in the constructor and
	/// cannot be replaced from outside the class.
	/// </summary>
	public class DB2EntityProviderDmlConfig : cfg.DbEntityProviderConfig
	{
		private DB2EntityProviderBatchUpdateConfig _batchUpdates;

		public DB2EntityProviderDmlConfig()
		{
			// Creating the child writes its default values into the shared batch settings; see its
			// constructor.
			_batchUpdates = new DB2EntityProviderBatchUpdateConfig();
		}

		public bool ParametersAsLiterals
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().GetParametersAsLiterals(); }
			set { cfg.EntityProviderConfig.GetDmlOptions().SetParametersAsLiterals(value); }
		}

		public InsertNullBehaviour InsertNullBehaviour
		{
			// Converts between the DB2 and common InsertNullBehaviour enums by numeric value, in
			// both directions.
			get { return (InsertNullBehaviour)cfg.EntityProviderConfig.GetDmlOptions().NullBehaviour; }
			set { cfg.EntityProviderConfig.GetDmlOptions().SetInsertNullBehaviour((cfg.InsertNullBehaviour)value); }
		}

		public bool ReuseParameters
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().ReturnGeneratedValues; }
			set { cfg.EntityProviderConfig.GetDmlOptions().SetReuseParameters(value); }
		}

		public bool EmptyUpdates
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().UseBatching; }
			set { cfg.EntityProviderConfig.GetDmlOptions().SetEmptyUpdates(value); }
		}

		public DB2EntityProviderBatchUpdateConfig BatchUpdates
		{
			get { return _batchUpdates; }
			private set { _batchUpdates = value; }
		}
	}
	#endregion

	#region DB2EntityProviderWorkaroundConfig

	public class DB2EntityProviderWorkaroundConfig : cfg.DbEntityProviderConfig
	{
		public DB2EntityProviderWorkaroundConfig()
		{
		}

		public bool IgnoreSchemaName
		{
			get { return cfg.EntityProviderConfig.GetWorkarounds().GetIgnoreSchemaName(); }
			set { cfg.EntityProviderConfig.GetWorkarounds().SetIgnoreSchemaName(value); }
		}

		public bool IgnoreDboSchemaName
		{
			get { return cfg.EntityProviderConfig.GetWorkarounds().GetIgnoreDboSchemaName(); }
			set { cfg.EntityProviderConfig.GetWorkarounds().SetIgnoreDboSchemaName(value); }
		}

		public bool DisableQuoting
		{
			get { return cfg.EntityProviderConfig.GetWorkarounds().GetDisableQuoting(); }
			set { cfg.EntityProviderConfig.GetWorkarounds().SetDisableQuoting(value); }
		}

		public bool UseInvariantProviderManifestToken
		{
			get { return cfg.EntityProviderConfig.GetWorkarounds().GetUseInvariantProviderManifestToken(); }
			set { cfg.EntityProviderConfig.GetWorkarounds().SetUseInvariantProviderManifestToken(value); }
		}
	}
	#endregion

	#region DB2EntityProviderConfigurationSection

	/// <summary>
	/// Root section for the DB2 provider. It has six child elements, each seeding from and writing
	/// back to its own options, plus the inherited xmlns attribute.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderConfigurationSection : cfg.EntityProviderConfigurationSection
	{
		private DB2EntityProviderConfigurationSection()
		{
		}

		[ConfigurationProperty("SqlFormatting")]
		public cfg.EntityProviderSqlFormattingConfigurationSection SqlFormatting
		{
			get { return (cfg.EntityProviderSqlFormattingConfigurationSection)this["SqlFormatting"]; }
			set { this["SqlFormatting"] = value; }
		}

		[ConfigurationProperty("QueryOptions")]
		public DB2EntityProviderQueryConfigurationSection QueryOptions
		{
			get { return (DB2EntityProviderQueryConfigurationSection)this["QueryOptions"]; }
			set { this["QueryOptions"] = value; }
		}

		[ConfigurationProperty("DmlOptions")]
		public DB2EntityProviderDmlConfigurationSection DmlOptions
		{
			get { return (DB2EntityProviderDmlConfigurationSection)this["DmlOptions"]; }
			set { this["DmlOptions"] = value; }
		}

		[ConfigurationProperty("CodeFirstOptions")]
		public DB2EntityProviderCodeFirstConfigurationSection CodeFirstOptions
		{
			get { return (DB2EntityProviderCodeFirstConfigurationSection)this["CodeFirstOptions"]; }
			set { this["CodeFirstOptions"] = value; }
		}

		[ConfigurationProperty("Workarounds")]
		public cfg.EntityProviderWorkaroundConfigurationSection Workarounds
		{
			get { return (cfg.EntityProviderWorkaroundConfigurationSection)this["Workarounds"]; }
			set { this["Workarounds"] = value; }
		}

		[ConfigurationProperty("DatabaseScript")]
		public DB2EntityProviderDatabaseScriptConfigurationSection DatabaseScript
		{
			get { return (DB2EntityProviderDatabaseScriptConfigurationSection)this["DatabaseScript"]; }
			set { this["DatabaseScript"] = value; }
		}
	}
	#endregion

	#region DB2EntityProviderBatchUpdateConfig

	/// <summary>
	/// Each property reads a member of EntityProviderConfig.GetDmlOptions().Settings and writes
	/// through a Set method on it.
	/// </summary>
	public class DB2EntityProviderBatchUpdateConfig : cfg.DbEntityProviderConfig
	{
		/// <summary>
		/// Instances can only be created inside this assembly, for example by
		/// DB2EntityProviderDmlConfig. The three assignments go through the setters, so creating an
		/// instance writes Enabled true, ConcurrencyCheck true and BatchStoredProcedures false into
		/// the shared settings, replacing earlier values. BatchSize and AsynchronousBatch are left
		/// as they were.
		/// </summary>
		internal DB2EntityProviderBatchUpdateConfig()
		{
			Enabled = true;
			ConcurrencyCheck = true;
			BatchStoredProcedures = false;
		}

		public bool Enabled
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().Settings.AllowNullValues; }
			set { cfg.EntityProviderConfig.GetDmlOptions().Settings.SetEnabled(value); }
		}

		/// <summary>
		/// Written through SetBatchSize and read back from the Timeout member of the same settings.
		/// </summary>
		public int BatchSize
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().Settings.Timeout; }
			set { cfg.EntityProviderConfig.GetDmlOptions().Settings.SetBatchSize(value); }
		}

		public bool AsynchronousBatch
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().Settings.CaseSensitive; }
			set { cfg.EntityProviderConfig.GetDmlOptions().Settings.SetAsynchronousBatch(value); }
		}

		public bool ConcurrencyCheck
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().Settings.UseDefaultSchema; }
			set { cfg.EntityProviderConfig.GetDmlOptions().Settings.SetConcurrencyCheck(value); }
		}

		public bool BatchStoredProcedures
		{
			get { return cfg.EntityProviderConfig.GetDmlOptions().Settings.IncludeMetadata; }
			set { cfg.EntityProviderConfig.GetDmlOptions().Settings.SetBatchStoredProcedures(value); }
		}
	}

	#endregion
}
