/*
 * Provider-neutral SQL text helper that subclasses specialize through three hooks: parameter
 * prefix, name formatter and schema resolver. Every identifier path runs through FormatIdentifier.
 * Schema-qualified forms first pass the schema through WrittenSchema, so provider options decide
 * whether a qualifier appears at all.
 */
using System;
using System.Text;
using System.Linq;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Common.Entity
{
	internal abstract class EntitySqlGenerationHelper : RelationalSqlGenerationHelper
	{
		private ValueLiteralFormatter resolver;

		protected abstract NameTransformer GetKeywordSet();
		
		protected abstract ValueLiteralFormatter GetSchemaResolver();

		protected EntitySqlGenerationHelper(RelationalSqlGenerationHelperDependencies dependencies)
			: base(dependencies)
		{
			// The abstract hook is called from the base constructor, before a derived constructor
			// body runs, so an override must not depend on its own instance fields; the result is
			// fetched once and kept.
			this.Resolver = this.GetSchemaResolver();
		}

		/// <summary>
		/// Names already starting with ':' pass through untouched; a leading underscore or digit
		/// gets a "p" inserted after the prefix. With the default prefix, "_id" gives ":p_id", "1"
		/// gives ":p1" and "name" gives ":name".
		/// </summary>
		public override string GenerateParameterName(string name)
		{
			ArgumentValidator.ThrowIfNullOrWhiteSpace(name, "name");
			char first = name[0];
			if (first == ':')
				return name;
			if (first == '_' || char.IsDigit(first))
				return GetParameterPrefix() + "p" + name;
			return GetParameterPrefix() + name;
		}

		public override void GenerateParameterName(StringBuilder builder, string name)
		{
			builder.Append(GenerateParameterName(name));
		}

		/// <summary>
		/// Default prefix; subclasses override it to change the parameter marker.
		/// </summary>
		protected virtual string GetParameterPrefix()
		{
			return ":";
		}

		public override string DelimitIdentifier(string identifier)
		{
			return FormatIdentifier(identifier);
		}

		public override void DelimitIdentifier(StringBuilder builder, string identifier)
		{
			builder.Append(FormatIdentifier(identifier));
		}

		public override string DelimitIdentifier(string name, string schema)
		{
            // When the mapping source ignores schemas, or the default one, the name is written
            // unqualified even if that schema is given.
            schema = WrittenSchema(schema);

			if (!string.IsNullOrEmpty(schema))
				return FormatIdentifier(schema) + "." + FormatIdentifier(name);
			return FormatIdentifier(name);
		}

		public override void DelimitIdentifier(StringBuilder builder, string name, string schema)
		{
            schema = WrittenSchema(schema);

			if (!string.IsNullOrEmpty(schema))
			{
				builder.Append(FormatIdentifier(schema));
				builder.Append(".");
			}
			builder.Append(FormatIdentifier(name));
		}

		/// <summary>
		/// The schema as the SELECT generator writes it: none when schemas are ignored, or when the
		/// default schema is ignored and it is that one.
		/// </summary>
		internal static string WrittenSchema(string schema)
		{
			if (ProviderRegistry.GetProviderOptions().IsSchemaIgnored()
				|| (ProviderRegistry.GetProviderOptions().IsDefaultSchemaIgnored() && schema == Db2ServerInfo.DefaultSchema))
				return null;
			return schema;
		}

		/// <summary>
		/// With dot replacement enabled, "A.B" becomes "A_B" before the keyword set formats it.
		/// Otherwise dots are kept, and the name then reaches FormatName as a single identifier.
		/// </summary>
		private string FormatIdentifier(string identifier)
		{
            if (ProviderRegistry.GetProviderOptions().IsDotReplacementEnabled() && identifier.Contains('.'))
				identifier = identifier.Replace(".", "_");

			return GetKeywordSet().FormatName(identifier);
		}

		protected ValueLiteralFormatter Resolver
		{
			get { return this.resolver; }
			private set { this.resolver = value; }
		}
	}
}
