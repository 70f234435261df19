/*
 * Describes DB2 for iSeries as a fixed set of capabilities for the type-mapping code. Schemas,
 * sequences, identity and temp tables are on, merge and locks are off, and 32740 is the SQL,
 * graphic and batch length limit. ApplyVersion rejects anything older than V5R3, so 5.2 throws
 * while 5.3 and 6.1 pass.
 */
namespace Devart.Data.DB2.Entity
{
	using System;
	using global::Devart.Common.Entity;

	internal class Db2ISeriesVersion : Db2VersionInfo
	{
		public Db2ISeriesVersion(Version version)
			: base(version)
		{
		}

		public override Db2TargetKind ServerType
		{
			get { return Db2TargetKind.Identity; }
		}

		public override string ProductName
		{
			get { return "DB2 for iSeries"; }
		}

		protected override void ApplyVersion(Version version)
		{
			if (version.Major < 5 || (version.Major == 5 && version.Minor < 3))
				throw VersionInfo.CreateNotSupportedException("DB2 for iSeries version V5R3 or higher");
		}

		public override bool HasSchemas
		{
			get { return true; }
		}

		public override bool HasSequences
		{
			get { return true; }
		}

		public override bool HasIdentity
		{
			get { return true; }
		}

		public override bool HasTempTables
		{
			get { return true; }
		}

		public override bool HasMerge
		{
			get { return false; }
		}

		public override bool HasLocks
		{
			get { return false; }
		}

		public override int MaxSqlLength
		{
			get { return 32740; }
		}

		public override int GetMaxGraphicLength()
		{
			return 32740;
		}

		public override int MaxBatchSize
		{
			get { return 32740; }
		}

		public override bool IsCaseSensitive
		{
			// Being false, this makes GetStoreTypeName emit TIMESTAMP without a precision.
			get { return false; }
		}

		public override int DefaultTimeout
		{
			get { return 128; }
		}
	}
}
