/*
 * Defines the DB2 elements under the DatabaseScript, QueryOptions, DmlOptions and CodeFirstOptions
 * keys, each binding its attributes to a member of DB2EntityProviderConfig.Instance. They follow
 * the common pattern: the base constructor and Init seed the inherited properties, then the DB2
 * class seeds its own from Instance. On PostDeserialize the base writes its values first and the
 * DB2 class writes its own after. Schema and Table both derive from the common schema element, so
 * either can set the shared DeleteDatabaseBehaviour, while their own values go to separate targets
 * under Instance.DatabaseScript.
 */
using System.Configuration;
using System.Collections.Concurrent;
using Devart.Data.DB2.Entity.Configuration;
using T = Devart.Data.DB2.Entity.Configuration;
using cfg = Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
	#region DatabaseScript

	/// <summary>
	/// A container with no values of its own. Each of its four child elements reads and writes its
	/// own part of Instance.DatabaseScript.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderDatabaseScriptConfigurationSection : ConfigurationElement
	{
		private DB2EntityProviderDatabaseScriptConfigurationSection()
		{
		}

		[ConfigurationProperty("Schema")]
		public DB2EntityProviderSchemaConfigurationElement Schema
		{
			get { return (DB2EntityProviderSchemaConfigurationElement)this["Schema"]; }
			set { this["Schema"] = value; }
		}

		[ConfigurationProperty("ForeignKey")]
		public DB2EntityProviderForeignKeyConfigurationElement ForeignKey
		{
			get { return (DB2EntityProviderForeignKeyConfigurationElement)this["ForeignKey"]; }
			set { this["ForeignKey"] = value; }
		}

		[ConfigurationProperty("Table")]
		public DB2EntityProviderTableConfigurationElement Table
		{
			get { return (DB2EntityProviderTableConfigurationElement)this["Table"]; }
			set { this["Table"] = value; }
		}

		[ConfigurationProperty("Column")]
		public DB2EntityProviderColumnConfigurationElement Column
		{
			get { return (DB2EntityProviderColumnConfigurationElement)this["Column"]; }
			set { this["Column"] = value; }
		}
	}

	/// <summary>
	/// Adds Authorization, a string bound to Instance.DatabaseScript.Schema, on top of the
	/// inherited DeleteDatabaseBehaviour.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderSchemaConfigurationElement : cfg.EntityProviderSchemaConfigurationElement
	{
		public DB2EntityProviderSchemaConfigurationElement()
		{
			// The base constructor has already seeded DeleteDatabaseBehaviour from the common
			// schema options; this call adds Authorization.
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.Schema, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.Schema, this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			// Unlike DeleteDatabaseBehaviour, Authorization is written unconditionally. When the
			// file omits it, the element still holds the value seeded at Init, and that value is
			// what goes back.
			SetSchemaConfig(this, DB2EntityProviderConfig.Instance.DatabaseScript.Schema);
		}

		private static void SetSchemaConfig(DB2EntityProviderSchemaConfigurationElement element, DB2EntityProviderSchemaConfig config)
		{
			// The string is copied as it stands, with no check on its content.
			config.Authorization = element.Authorization;
		}

		private static void SetDB2Config(DB2EntityProviderSchemaConfig config, DB2EntityProviderSchemaConfigurationElement element)
		{
			element.Authorization = config.Authorization;
		}

		[ConfigurationProperty("Authorization")]
		public string Authorization
		{
			get { return (string)this["Authorization"]; }
			set { this["Authorization"] = value; }
		}

	}

	/// <summary>
	/// Its attributes are the inherited Enabled and IndexCreation, which the base class moves to
	/// and from the common foreign-key options.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderForeignKeyConfigurationElement : cfg.EntityProviderForeignKeyConfigurationElement
	{
		public DB2EntityProviderForeignKeyConfigurationElement()
		{
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.ForeignKey, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.ForeignKey, this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			SetForeignKeyConfig(this, DB2EntityProviderConfig.Instance.DatabaseScript.ForeignKey);
		}

		private static void SetForeignKeyConfig(DB2EntityProviderForeignKeyConfigurationElement element, DB2EntityProviderForeignKeyConfig config)
		{
		}

		private static void SetDB2Config(DB2EntityProviderForeignKeyConfig config, DB2EntityProviderForeignKeyConfigurationElement element)
		{
		}
	}

	/// <summary>
	/// Binds three tablespace names to Instance.DatabaseScript.Table. Through its base it also
	/// exposes DeleteDatabaseBehaviour, which lands in the same common schema options the Schema
	/// element uses.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderTableConfigurationElement : cfg.EntityProviderSchemaConfigurationElement
	{
		public DB2EntityProviderTableConfigurationElement()
		{
			// Runs after the base constructor has seeded DeleteDatabaseBehaviour, and adds the
			// three tablespace names from the DB2 table options.
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.Table, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.Table, this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			// Runs after the base has applied DeleteDatabaseBehaviour, when this element names it.
			// All three tablespace names are then overwritten, including any left unset in the
			// file, which keep the value seeded by the constructor.
			SetTableConfig(this, DB2EntityProviderConfig.Instance.DatabaseScript.Table);
		}

		/// <summary>
		/// Copies the three names as they stand, with no check on their content.
		/// </summary>
		private static void SetTableConfig(DB2EntityProviderTableConfigurationElement element, DB2EntityProviderTableConfig config)
		{
			config.TableTablespace = element.TableTablespace;
			config.IndexTablespace = element.IndexTablespace;
			config.LongTablespace = element.LongTablespace;
		}

		/// <summary>
		/// Used by the constructor and Init, so the element starts with the names already held by
		/// Instance.DatabaseScript.Table.
		/// </summary>
		private static void SetDB2Config(DB2EntityProviderTableConfig config, DB2EntityProviderTableConfigurationElement element)
		{
			element.TableTablespace = config.TableTablespace;
			element.IndexTablespace = config.IndexTablespace;
			element.LongTablespace = config.LongTablespace;
		}

		[ConfigurationProperty("TableTablespace")]
		public string TableTablespace
		{
			get { return (string)this["TableTablespace"]; }
			set { this["TableTablespace"] = value; }
		}

		[ConfigurationProperty("IndexTablespace")]
		public string IndexTablespace
		{
			get { return (string)this["IndexTablespace"]; }
			set { this["IndexTablespace"] = value; }
		}

		[ConfigurationProperty("LongTablespace")]
		public string LongTablespace
		{
			get { return (string)this["LongTablespace"]; }
			set { this["LongTablespace"] = value; }
		}
	}

	/// <summary>
	/// Derives straight from ConfigurationElement, so it has no DeleteDatabaseBehaviour. Its only
	/// value, NumericIdentityBehavior, goes to Instance.DatabaseScript.Column.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderColumnConfigurationElement : ConfigurationElement
	{
		public DB2EntityProviderColumnConfigurationElement()
		{
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.Column, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDB2Config(DB2EntityProviderConfig.Instance.DatabaseScript.Column, this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			// Writes NumericIdentityBehavior back whether or not the file set it.
			SetColumnConfig(this, DB2EntityProviderConfig.Instance.DatabaseScript.Column);
		}

		private static void SetColumnConfig(DB2EntityProviderColumnConfigurationElement element, DB2EntityProviderColumnConfig config)
		{
			config.NumericIdentityBehavior = element.NumericIdentityBehavior;
		}

		private static void SetDB2Config(DB2EntityProviderColumnConfig config, DB2EntityProviderColumnConfigurationElement element)
		{
			element.NumericIdentityBehavior = config.NumericIdentityBehavior;
		}

		[ConfigurationProperty("NumericIdentityBehavior")]
		public NumericIdentityBehavior NumericIdentityBehavior
		{
			get { return (NumericIdentityBehavior)this["NumericIdentityBehavior"]; }
			set { this["NumericIdentityBehavior"] = value; }
		}

	}

	#endregion

	#region QueryConfigurationSection

	/// <summary>
	/// Third layer over the common query elements: EntityProviderQueryConfigurationSection, then
	/// the CaseInsensitiveLike layer, then CaseInsensitiveComparison. This last value goes to
	/// Instance.QueryOptions rather than to the common query options.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderQueryConfigurationSection : cfg.EntityProviderCaseInsensitiveQueryConfigurationSection
	{
		public DB2EntityProviderQueryConfigurationSection()
		{
			SetDB2Config(DB2EntityProviderConfig.Instance.QueryOptions, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDB2Config(DB2EntityProviderConfig.Instance.QueryOptions, this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			// Runs after both base layers have written their values, so the DB2 value is stored
			// last.
			SetDB2QueryConfig(this, DB2EntityProviderConfig.Instance.QueryOptions);
		}

		private static void SetDB2QueryConfig(DB2EntityProviderQueryConfigurationSection element, DB2EntityProviderQueryConfig config)
		{
			config.CaseInsensitiveComparison = element.CaseInsensitiveComparison;
		}

		private static void SetDB2Config(DB2EntityProviderQueryConfig config, DB2EntityProviderQueryConfigurationSection element)
		{
			element.CaseInsensitiveComparison = config.CaseInsensitiveComparison;
		}

		[ConfigurationProperty("CaseInsensitiveComparison")]
		public bool CaseInsensitiveComparison
		{
			get { return (bool)this["CaseInsensitiveComparison"]; }
			set { this["CaseInsensitiveComparison"] = value; }
		}

	}
	#endregion

	#region DmlConfigurationSection

	/// <summary>
	/// Adds only the BatchUpdates child; the DML attributes and their seeding come from the base
	/// class.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderDmlConfigurationSection : cfg.EntityProviderDmlConfigurationSection
	{
		public DB2EntityProviderDmlConfigurationSection()
		{
		}

		/// <summary>
		/// The child element writes ConcurrencyCheck, and its inherited batch values, through
		/// EntityProviderConfig.GetDmlOptions().Settings rather than through Instance.
		/// </summary>
		[ConfigurationProperty("BatchUpdates")]
		public cfg.EntityProviderConcurentBatchUpdateConfigurationSection BatchUpdates
		{
			get { return (cfg.EntityProviderConcurentBatchUpdateConfigurationSection)this["BatchUpdates"]; }
			set { this["BatchUpdates"] = value; }
		}

	}
	#endregion

	#region CodeFirstOptionsConfigurationSection

	/// <summary>
	/// Binds four switches to Instance.CodeFirstOptions, on top of whatever the common code-first
	/// element binds.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DB2EntityProviderCodeFirstConfigurationSection : cfg.EntityProviderCodeFirstConfigurationSection
	{
		public DB2EntityProviderCodeFirstConfigurationSection()
		{
			SetDB2Config(DB2EntityProviderConfig.Instance.CodeFirstOptions, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDB2Config(DB2EntityProviderConfig.Instance.CodeFirstOptions, this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			// The base code-first element writes its values first; then all four DB2 switches are
			// stored, including any seeded ones the file left out.
			SetDB2CodeFirstConfig(this, DB2EntityProviderConfig.Instance.CodeFirstOptions);
		}

		private static void SetDB2CodeFirstConfig(DB2EntityProviderCodeFirstConfigurationSection element, DB2EntityProviderCodeFirstConfig config)
		{
			config.TruncateLongDefaultNames = element.TruncateLongDefaultNames;
			config.UseNonUnicodeStrings = element.UseNonUnicodeStrings;
			config.UseNonLobStrings = element.UseNonLobStrings;
			config.UseDateTimeAsDate = element.UseDateTimeAsDate;
		}

		private static void SetDB2Config(DB2EntityProviderCodeFirstConfig config, DB2EntityProviderCodeFirstConfigurationSection element)
		{
			element.TruncateLongDefaultNames = config.TruncateLongDefaultNames;
			element.UseNonUnicodeStrings = config.UseNonUnicodeStrings;
			element.UseNonLobStrings = config.UseNonLobStrings;
			element.UseDateTimeAsDate = config.UseDateTimeAsDate;
		}

		[ConfigurationProperty("TruncateLongDefaultNames")]
		public bool TruncateLongDefaultNames
		{
			get { return (bool)this["TruncateLongDefaultNames"]; }
			set { this["TruncateLongDefaultNames"] = value; }
		}

		[ConfigurationProperty("UseNonUnicodeStrings")]
		public bool UseNonUnicodeStrings
		{
			get { return (bool)this["UseNonUnicodeStrings"]; }
			set { this["UseNonUnicodeStrings"] = value; }
		}

		[ConfigurationProperty("UseNonLobStrings")]
		public bool UseNonLobStrings
		{
			get { return (bool)this["UseNonLobStrings"]; }
			set { this["UseNonLobStrings"] = value; }
		}

		[ConfigurationProperty("UseDateTimeAsDate")]
		public bool UseDateTimeAsDate
		{
			get { return (bool)this["UseDateTimeAsDate"]; }
			set { this["UseDateTimeAsDate"] = value; }
		}

	}
	#endregion

}
