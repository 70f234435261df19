/*
 * Describes DB2 for z/OS capabilities by major version. Versions below 7 are rejected; schemas,
 * sequences, temp tables and locks need 9 or later, MERGE needs 10 or later, identity is always
 * available, and the size limits are fixed at 32704.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
    internal class DB2ZosManifest : Db2VersionInfo
    {
        public DB2ZosManifest(System.Version Version) : base(Version) { }

        public const string ZosProductName = "DB2 for z/OS";
        public override Db2TargetKind ServerType { get { return Db2TargetKind.Sequence; } }
        public override string ProductName { get { return ZosProductName; } }

        protected override void ApplyVersion(System.Version version)
        {
            // Only the major part counts, so 6.9 is rejected and 7.0 passes.
            if (version.Major < 7)
                throw VersionInfo.CreateNotSupportedException("DB2 for z/OS version V7 or higher");
        }

        #region Functions

        public override bool HasSchemas
        {
            get { return Version.Major >= 9; }
        }

        public override bool HasSequences
        {
            get { return Version.Major >= 9; }
        }

        public override bool HasIdentity
        {
            get { return true; }
        }

        public override bool HasTempTables
        {
            get { return Version.Major >= 9; }
        }

        public override bool HasMerge
        {
            // Strictly greater than 9, so version 9 has schemas but no merge.
            get { return Version.Major > 9; }
        }

        public override bool HasLocks
        {
            get { return Version.Major >= 9; }
        }
        #endregion

        #region Storage

        public override int MaxSqlLength
        {
            get { return 32704; }
        }

        public override int MaxLiteralLength
        {
            get { return 32704; }
        }

        public override int MaxBatchSize
        {
            get { return 32704; }
        }

        public override bool IsCaseSensitive
        {
            get { return false; }
        }

        public override int DefaultTimeout
        {
            get
            {
                // Version 8 or later gives 128; earlier supported versions give 18.
                return Version.Major >= 8 ? 128 : 18;
            }
        }
        #endregion
    }
}
