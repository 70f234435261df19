/*
 * Binds XML configuration elements to the provider's option objects in both directions. Each
 * element's constructor, and again its Init override, copies the current values out of the object
 * returned by an EntityProviderConfig getter into the element, so any attribute the file leaves
 * out keeps the live value. PostDeserialize then copies the element's properties back into that
 * object, except that the schema element writes DeleteDatabaseBehaviour only when the file names
 * it. Each class has two private static methods with the same name, and the argument order sets
 * the direction: (element, options) writes the options and (options, element) writes the element.
 * The derived classes here call the base Init and PostDeserialize first, so base-level values move
 * before their own.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Data.Common.CommandTrees;

#pragma warning disable 1591

namespace Devart.Common.Entity
{
	#region Configuration

	#region EntityProviderConfigurationSection

	/// <summary>
	/// Root type for a provider's section. Because xmlns is bound as a property, a section element
	/// that carries an xmlns attribute is read without the unrecognized-attribute error that
	/// System.Configuration raises for unknown attributes.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class EntityProviderConfigurationSection : ConfigurationSection
	{
		protected EntityProviderConfigurationSection()
		{
		}

		[ConfigurationProperty("xmlns")]
		public string Xmlns
		{
			get { return (string)this["xmlns"]; }
			set { this["xmlns"] = value; }
		}
	}
	#endregion

	#region Common SqlFormatting

	/// <summary>
	/// Binds four SQL formatting switches to the settings returned by
	/// EntityProviderConfig.GetSqlFormatting(). ExtraSpaces is written through SetOperatorSpacing
	/// and read back through GetExtraSpaces.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderSqlFormattingConfigurationSection : ConfigurationElement
	{
		public EntityProviderSqlFormattingConfigurationSection()
		{
			// Seeds all four properties from the current formatting settings. An attribute the
			// file leaves out keeps that value, and PostDeserialize later writes the same value
			// back.
			SetSqlFormattingConfig(EntityProviderConfig.GetSqlFormatting(), this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetSqlFormattingConfig(EntityProviderConfig.GetSqlFormatting(), this);
		}

		protected override void PostDeserialize()
		{
			// Runs once the element's attributes have been read. Every property, whether it came
			// from the file or from seeding, is pushed into the formatting settings.
			SetSqlFormattingConfig(this, EntityProviderConfig.GetSqlFormatting());
		}

		/// <summary>
		/// Copies from the element to the settings. The element comes first in the argument list,
		/// which selects this overload over the one below, which copies the other way.
		/// </summary>
		private static void SetSqlFormattingConfig(EntityProviderSqlFormattingConfigurationSection element, SqlFormatSettings config)
		{
			config.SetColumnListStacking(element.ColumnListStacking);
			config.SetOperatorSpacing(element.ExtraSpaces);
			config.SetIndenting(element.Indenting);
			config.SetMultilineStatements(element.MultilineStatements);
		}

		/// <summary>
		/// Copies from the settings to the element. The constructor and Init use it to seed the
		/// defaults.
		/// </summary>
		private static void SetSqlFormattingConfig(SqlFormatSettings config, EntityProviderSqlFormattingConfigurationSection element)
		{
			element.ColumnListStacking = config.GetColumnListStacking();
			element.ExtraSpaces = config.GetExtraSpaces();
			element.Indenting = config.GetIndenting();
			element.MultilineStatements = config.GetMultilineStatements();
		}

		[ConfigurationProperty("ExtraSpaces")]
		public bool ExtraSpaces
		{
			get { return (bool)this["ExtraSpaces"]; }
			set { this["ExtraSpaces"] = value; }
		}

		[ConfigurationProperty("MultilineStatements")]
		public bool MultilineStatements
		{
			get { return (bool)this["MultilineStatements"]; }
			set { this["MultilineStatements"] = value; }
		}

		[ConfigurationProperty("Indenting")]
		public bool Indenting
		{
			get { return (bool)this["Indenting"]; }
			set { this["Indenting"] = value; }
		}

		/// <summary>
		/// The getter and setter forward to Indenting, so code that uses this property reads and
		/// writes the Indenting value rather than a separate one.
		/// </summary>
		[Obsolete("Use 'Indenting' option.")]
		[ConfigurationProperty("Identation")]
		public bool Identation
		{
			get { return Indenting; }
			set { Indenting = value; }
		}

		[ConfigurationProperty("ColumnListStacking")]
		public bool ColumnListStacking
		{
			get { return (bool)this["ColumnListStacking"]; }
			set { this["ColumnListStacking"] = value; }
		}

	}
	#endregion

	#region Common ForeignKey

	/// <summary>
	/// Binds two switches to the GeneratorOptions returned by GetDatabaseScript().GetForeignKey().
	/// Enabled moves through SetQuoteNames and GetQuoteNames, and IndexCreation moves through
	/// SetEmitSchemaNames and GetEmitSchemaNames.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderForeignKeyConfigurationElement : ConfigurationElement
	{
		public EntityProviderForeignKeyConfigurationElement()
		{
			SetInheritanceModelConfig(EntityProviderConfig.GetDatabaseScript().GetForeignKey(), this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetInheritanceModelConfig(EntityProviderConfig.GetDatabaseScript().GetForeignKey(), this);
		}

		protected override void PostDeserialize()
		{
			// Writes both values back unconditionally. An attribute missing from the file
			// therefore stores the value seeded at Init.
			SetInheritanceModelConfig(this, EntityProviderConfig.GetDatabaseScript().GetForeignKey());
		}

		private static void SetInheritanceModelConfig(EntityProviderForeignKeyConfigurationElement element, GeneratorOptions config)
		{
			config.SetQuoteNames(element.Enabled);
			config.SetEmitSchemaNames(element.IndexCreation);
		}

		private static void SetInheritanceModelConfig(GeneratorOptions config, EntityProviderForeignKeyConfigurationElement element)
		{
			element.Enabled = config.GetQuoteNames();
			element.IndexCreation = config.GetEmitSchemaNames();
		}

		[ConfigurationProperty("Enabled")]
		public bool Enabled
		{
			get { return (bool)this["Enabled"]; }
			set { this["Enabled"] = value; }
		}

		[ConfigurationProperty("IndexCreation")]
		public bool IndexCreation
		{
			get { return (bool)this["IndexCreation"]; }
			set { this["IndexCreation"] = value; }
		}

	}
	#endregion

	#region Common Schema

	/// <summary>
	/// Holds DeleteDatabaseBehaviour for the options returned by GetDatabaseScript().GetSchema().
	/// The property here has no ConfigurationProperty attribute; the key is declared by
	/// EntityProviderSchemaConfigurationElement, which redeclares the property with one. Reading
	/// and writing go through the same "DeleteDatabaseBehaviour" slot in both cases.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class EntityProviderCommonSchemaConfigurationElement : ConfigurationElement
	{
		public EntityProviderCommonSchemaConfigurationElement()
		{
			SetCommonDatabaseScriptConfig(EntityProviderConfig.GetDatabaseScript().GetSchema(), this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetCommonDatabaseScriptConfig(EntityProviderConfig.GetDatabaseScript().GetSchema(), this);
		}

		// Whether the file names DeleteDatabaseBehaviour on this element. The Table element derives
		// from this one: an element that leaves it out keeps the value the file's other elements set.
		private bool deleteDatabaseBehaviourGiven;

		/// <summary>
		/// The raw XML attribute is checked before base deserialization. After it, the property
		/// holds either the file's value or the seeded one, and the two can no longer be told
		/// apart.
		/// </summary>
		protected override void DeserializeElement(System.Xml.XmlReader reader, bool serializeCollectionKey)
		{
			deleteDatabaseBehaviourGiven = reader.GetAttribute("DeleteDatabaseBehaviour") != null;
			base.DeserializeElement(reader, serializeCollectionKey);
		}

		protected override void PostDeserialize()
		{
			// Example: if a Schema element sets DeleteDatabaseBehaviour and a Table element
			// written as <Table TableTablespace="X"/> omits it, only the Schema element's
			// PostDeserialize writes the value. The Table element's flag is false, so it leaves
			// that value in place.
			if (deleteDatabaseBehaviourGiven)
				SetCommonDatabaseScriptConfig(this, EntityProviderConfig.GetDatabaseScript().GetSchema());
		}

		private static void SetCommonDatabaseScriptConfig(EntityProviderCommonSchemaConfigurationElement element, SchemaConfigOptions config)
		{
			config.SetDeleteDatabaseBehaviour(element.DeleteDatabaseBehaviour);
		}

		private static void SetCommonDatabaseScriptConfig(SchemaConfigOptions config, EntityProviderCommonSchemaConfigurationElement element)
		{
			element.DeleteDatabaseBehaviour = config.GetDeleteDatabaseBehaviour();
		}

		public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
		{
			get { return (DeleteDatabaseBehaviour)this["DeleteDatabaseBehaviour"]; }
			set { this["DeleteDatabaseBehaviour"] = value; }
		}
	}

	/// <summary>
	/// Redeclares DeleteDatabaseBehaviour with new only to attach the configuration key. Its
	/// accessors call the base property, so both names share one stored value.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderSchemaConfigurationElement : EntityProviderCommonSchemaConfigurationElement
	{
		public EntityProviderSchemaConfigurationElement()
		{
		}

		[ConfigurationProperty("DeleteDatabaseBehaviour")]
		public new DeleteDatabaseBehaviour DeleteDatabaseBehaviour
		{
			get { return base.DeleteDatabaseBehaviour; }
			set { base.DeleteDatabaseBehaviour = value; }
		}
	}
	#endregion

	#region Workaround

	/// <summary>
	/// Binds four workaround switches to EntityProviderConfig.GetWorkarounds(). Each switch moves
	/// through its matching Get and Set method pair, in both directions.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderWorkaroundConfigurationSection : ConfigurationElement
	{
		public EntityProviderWorkaroundConfigurationSection()
		{
			SetWorkaroundConfig(EntityProviderConfig.GetWorkarounds(), this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetWorkaroundConfig(EntityProviderConfig.GetWorkarounds(), this);
		}

		protected override void PostDeserialize()
		{
			// Pushes all four switches, including ones the file omitted, which still hold the
			// seeded values.
			SetWorkaroundConfig(this, EntityProviderConfig.GetWorkarounds());
		}

		private static void SetWorkaroundConfig(EntityProviderWorkaroundConfigurationSection element, WorkaroundConfigOptions config)
		{
			config.SetIgnoreSchemaName(element.IgnoreSchemaName);
			config.SetIgnoreDboSchemaName(element.IgnoreDboSchemaName);
			config.SetDisableQuoting(element.DisableQuoting);
			config.SetUseInvariantProviderManifestToken(element.UseInvariantProviderManifestToken);
		}

		private static void SetWorkaroundConfig(WorkaroundConfigOptions config, EntityProviderWorkaroundConfigurationSection element)
		{
			element.IgnoreSchemaName = config.GetIgnoreSchemaName();
			element.IgnoreDboSchemaName = config.GetIgnoreDboSchemaName();
			element.DisableQuoting = config.GetDisableQuoting();
			element.UseInvariantProviderManifestToken = config.GetUseInvariantProviderManifestToken();
		}

		[ConfigurationProperty("IgnoreSchemaName")]
		public bool IgnoreSchemaName
		{
			get { return (bool)this["IgnoreSchemaName"]; }
			set { this["IgnoreSchemaName"] = value; }
		}

		[ConfigurationProperty("IgnoreDboSchemaName")]
		public bool IgnoreDboSchemaName
		{
			get { return (bool)this["IgnoreDboSchemaName"]; }
			set { this["IgnoreDboSchemaName"] = value; }
		}

		[ConfigurationProperty("DisableQuoting")]
		public bool DisableQuoting
		{
			get { return (bool)this["DisableQuoting"]; }
			set { this["DisableQuoting"] = value; }
		}

		[ConfigurationProperty("UseInvariantProviderManifestToken")]
		public bool UseInvariantProviderManifestToken
		{
			get { return (bool)this["UseInvariantProviderManifestToken"]; }
			set { this["UseInvariantProviderManifestToken"] = value; }
		}
	}
	#endregion

	#region DmlConfig

	/// <summary>
	/// Binds four DML options to EntityProviderConfig.GetDmlOptions(). Values go in through the Set
	/// methods and come out of the members read by the seeding overload below.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderDmlConfigurationSection : ConfigurationElement
	{
		public EntityProviderDmlConfigurationSection()
		{
			SetDmlConfig(EntityProviderConfig.GetDmlOptions(), this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetDmlConfig(EntityProviderConfig.GetDmlOptions(), this);
		}

		protected override void PostDeserialize()
		{
			SetDmlConfig(this, EntityProviderConfig.GetDmlOptions());
		}

		private static void SetDmlConfig(EntityProviderDmlConfigurationSection element, ModificationSettings config)
		{
			config.SetEmptyUpdates(element.EmptyUpdates);
			config.SetInsertNullBehaviour(element.InsertNullBehaviour);
			config.SetParametersAsLiterals(element.ParametersAsLiterals);
			config.SetReuseParameters(element.ReuseParameters);
		}

		/// <summary>
		/// Seeding reads EmptyUpdates from UseBatching, InsertNullBehaviour from NullBehaviour and
		/// ReuseParameters from ReturnGeneratedValues. Only ParametersAsLiterals is read through a
		/// Get method.
		/// </summary>
		private static void SetDmlConfig(ModificationSettings config, EntityProviderDmlConfigurationSection element)
		{
			element.EmptyUpdates = config.UseBatching;
			element.InsertNullBehaviour = config.NullBehaviour;
			element.ParametersAsLiterals = config.GetParametersAsLiterals();
			element.ReuseParameters = config.ReturnGeneratedValues;
		}

		[ConfigurationProperty("ParametersAsLiterals")]
		public bool ParametersAsLiterals
		{
			get { return (bool)this["ParametersAsLiterals"]; }
			set { this["ParametersAsLiterals"] = value; }
		}

		[ConfigurationProperty("InsertNullBehaviour")]
		public InsertNullBehaviour InsertNullBehaviour
		{
			get { return (InsertNullBehaviour)this["InsertNullBehaviour"]; }
			set { this["InsertNullBehaviour"] = value; }
		}

		[ConfigurationProperty("ReuseParameters")]
		public bool ReuseParameters
		{
			get { return (bool)this["ReuseParameters"]; }
			set { this["ReuseParameters"] = value; }
		}

		[ConfigurationProperty("EmptyUpdates")]
		public bool EmptyUpdates
		{
			get { return (bool)this["EmptyUpdates"]; }
			set { this["EmptyUpdates"] = value; }
		}

	}

	/// <summary>
	/// Adds ConcurrencyCheck on top of the inherited batch-update element, targeting
	/// GetDmlOptions().Settings. It is seeded from UseDefaultSchema and written back with
	/// SetConcurrencyCheck.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderConcurentBatchUpdateConfigurationSection : EntityProviderCommonBatchUpdateConfigurationSection
	{
		public EntityProviderConcurentBatchUpdateConfigurationSection()
		{
			SetConcurentBatchUpdateConfig(EntityProviderConfig.GetDmlOptions().Settings, this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetConcurentBatchUpdateConfig(EntityProviderConfig.GetDmlOptions().Settings, this);
		}

		protected override void PostDeserialize()
		{
			// The inherited element's values are written first, then ConcurrencyCheck.
			base.PostDeserialize();
			SetConcurentBatchUpdateConfig(this, EntityProviderConfig.GetDmlOptions().Settings);
		}

		private static void SetConcurentBatchUpdateConfig(GenerationSettings config, EntityProviderConcurentBatchUpdateConfigurationSection element)
		{
			element.ConcurrencyCheck = config.UseDefaultSchema;
		}

		private static void SetConcurentBatchUpdateConfig(EntityProviderConcurentBatchUpdateConfigurationSection element, GenerationSettings config)
		{
			config.SetConcurrencyCheck(element.ConcurrencyCheck);
		}

		[ConfigurationProperty("ConcurrencyCheck")]
		public bool ConcurrencyCheck
		{
			get { return (bool)this["ConcurrencyCheck"]; }
			set { this["ConcurrencyCheck"] = value; }
		}

	}
	#endregion


	#region QueryConfigurationSection
	/// <summary>
	/// Adds CaseInsensitiveLike on top of the inherited query element. It is stored in the
	/// RemoveSchemaFromDefaultConstraintName member of EntityProviderConfig.GetQueryOptions(), both
	/// when seeding and when writing back.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EntityProviderCaseInsensitiveQueryConfigurationSection : EntityProviderQueryConfigurationSection
	{
		public EntityProviderCaseInsensitiveQueryConfigurationSection()
		{
			SetCaseInsensitiveQueryConfig(EntityProviderConfig.GetQueryOptions(), this);
		}

		// Mono resets the constructor's values before reading the element; left-out attributes keep these.
		protected override void Init()
		{
			base.Init();
			SetCaseInsensitiveQueryConfig(EntityProviderConfig.GetQueryOptions(), this);
		}

		protected override void PostDeserialize()
		{
			base.PostDeserialize();
			// The base query element's values go out before CaseInsensitiveLike.
			SetCaseInsensitiveQueryConfig(this, EntityProviderConfig.GetQueryOptions());
		}

		private static void SetCaseInsensitiveQueryConfig(EntityProviderCaseInsensitiveQueryConfigurationSection element, ProviderOptions config)
		{
			config.RemoveSchemaFromDefaultConstraintName = element.CaseInsensitiveLike;
		}

		private static void SetCaseInsensitiveQueryConfig(ProviderOptions config, EntityProviderCaseInsensitiveQueryConfigurationSection element)
		{
			element.CaseInsensitiveLike = config.RemoveSchemaFromDefaultConstraintName;
		}

		[ConfigurationProperty("CaseInsensitiveLike")]
		public bool CaseInsensitiveLike
		{
			get { return (bool)this["CaseInsensitiveLike"]; }
			set { this["CaseInsensitiveLike"] = value; }
		}

	}

	#endregion
	#endregion
}
