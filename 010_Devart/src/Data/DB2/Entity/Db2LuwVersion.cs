/*
 * Describes DB2 for LUW, where several capabilities depend on the server version. Identity and
 * locks start at 9, temp tables at 9.5 and case sensitivity at 9.7, while sequences and merge stay
 * off. ApplyVersion rejects major versions below 8.
 */
namespace Devart.Data.DB2.Entity
{
	using System;
	using global::Devart.Common.Entity;

	internal class Db2LuwVersion : Db2VersionInfo
	{
		public Db2LuwVersion(Version version)
			: base(version)
		{
		}

		public override Db2TargetKind ServerType
		{
			get { return Db2TargetKind.Default; }
		}

		public override string ProductName
		{
			get { return "DB2 for LUW"; }
		}

		protected override void ApplyVersion(Version version)
		{
			if (version.Major < 8)
				throw VersionInfo.CreateNotSupportedException("DB2 for LUW version 8.0 or higher");
		}

		public override bool HasSchemas
		{
			get { return true; }
		}

		public override bool HasSequences
		{
			get { return false; }
		}

		public override bool HasIdentity
		{
			get { return Version.Major >= 9; }
		}

		public override bool HasTempTables
		{
			get { return Version.Major > 9 || (Version.Major == 9 && Version.Minor >= 5); }
		}

		public override bool HasMerge
		{
			get { return false; }
		}

		public override bool HasLocks
		{
			get { return Version.Major >= 9; }
		}

		public override int MaxSqlLength
		{
			get { return 32672; }
		}

		/// <summary>
		/// Because this is above MaxSqlLength, GetFacetTypeUsage maps non-Unicode lengths from
		/// 32673 to 32700 to long varchar.
		/// </summary>
		public override int MaxLiteralLength
		{
			get { return 32700; }
		}

		public override int GetMaxGraphicLength()
		{
			return 32672;
		}

		public override bool IsCaseSensitive
		{
			get { return Version.Major > 9 || (Version.Major == 9 && Version.Minor >= 7); }
		}

		public override int DefaultTimeout
		{
			get { return 128; }
		}
	}
}
