/*
 * Exposes code-first options for DB2. Three properties forward to the shared
 * EntityProviderConfig.CodeFirstOptions, so setting them on any instance changes the global
 * options. The non-Unicode, non-LOB and date-as-date switches are stored per instance.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Configuration
{
    public class DB2EntityProviderCodeFirstConfig : DbEntityProviderConfig
    {
        /// <summary>
        /// These backing fields start false and, unlike the forwarded properties, do not touch the
        /// global options.
        /// </summary>
        bool useNonUnicodeStrings;
        bool useNonLobStrings;
        bool useDateTimeAsDate;

        internal DB2EntityProviderCodeFirstConfig() : base()
        {
            // Writes through to the shared CodeFirstOptions, so creating an instance turns
            // long-name truncation on globally.
            TruncateLongDefaultNames = true;
        }

        public bool RemoveSchemaFromDefaultConstraintName
        {
            get { return EntityProviderConfig.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName; }
            set { EntityProviderConfig.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName = value; }
        }

        public bool AddTableNameInDefaultIndexName
        {
            get { return EntityProviderConfig.CodeFirstOptions.AddTableNameInDefaultIndexName; }
            set { EntityProviderConfig.CodeFirstOptions.AddTableNameInDefaultIndexName = value; }
        }

        public bool UseNonUnicodeStrings
        {
            get { return this.useNonUnicodeStrings; }
            set { this.useNonUnicodeStrings = value; }
        }

        public bool UseNonLobStrings
        {
            get { return this.useNonLobStrings; }
            set { this.useNonLobStrings = value; }
        }

        public bool UseDateTimeAsDate
        {
            get { return this.useDateTimeAsDate; }
            set { this.useDateTimeAsDate = value; }
        }

        public bool TruncateLongDefaultNames
        {
            get { return EntityProviderConfig.CodeFirstOptions.TruncateLongDefaultNames; }
            set { EntityProviderConfig.CodeFirstOptions.TruncateLongDefaultNames = value; }
        }
    }
}
