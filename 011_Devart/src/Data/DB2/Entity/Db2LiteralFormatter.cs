/*
 * Writes DB2 SQL literals for strings, binary data, timestamps, times, GUIDs and booleans, and
 * shapes some of them by the server version info passed in at construction. Binary values become
 * hex literals cast to a target type chosen by the type code, split into concatenated chunks.
 * GUIDs reuse the binary path. Timestamp and time literals drop parts that are zero, and offset
 * timestamps are refused when the server lacks offset support.
 */
using System;
using System.Globalization;
using System.Text;
using Devart.Common.Entity;
using JetBrains.Annotations;

namespace Devart.Data.DB2.Entity
{
	internal class Db2LiteralFormatter : ValueLiteralFormatter
	{
		private Db2VersionInfo versionInfo;

		/// <summary>
		/// The server version the literals are written for.
		/// </summary>
		internal Db2VersionInfo VersionInfo
		{
			get { return this.versionInfo; }
		}

		internal Db2LiteralFormatter(Db2VersionInfo versionInfo)
		{
			this.versionInfo = versionInfo;
		}

		[NotNull]
		internal override string FormatString(object value, int typeCode)
		{
			return EscapeStringLiteral(value as string);
		}

		[NotNull]
		internal override string FormatBinary(object value, int typeCode)
		{
			Db2TypeCode code = (Db2TypeCode)typeCode;
			StringBuilder builder = new StringBuilder();
			string hex = ToHexString((byte[])value);
			string prefix;
			// The BX prefix is used only for the Medium dialect with major version 6; every other
			// server gets X.
			if (versionInfo.Dialect == ColumnSizeKind.Medium && versionInfo.Version.Major == 6)
			{
				prefix = "BX";
			}
			else
			{
				prefix = "X";
			}
			int i;
			string separator = string.Empty;
			// Each chunk holds up to 16000 hex digits, 8000 bytes; a 20000-byte value gives 40000
			// digits and three chunks of 16000, 16000 and 8000 digits.
			// An empty value still gives one chunk, cast to length 1 (DB2 lengths start at 1).
			for (i = 0; i < hex.Length || i == 0; i = checked(i + 16000))
			{
				// The separator is empty before the first chunk and is the provider's
				// concatenation operator before each later one. With 32000 hex digits the loop
				// makes two full chunks, since at i = 16000 the test 32000 >= 32000 takes the
				// remaining 16000.
				builder.Append(separator);
				separator = ProviderRegistry.GetSqlOperatorFormat().GetConcat();
				int length = 16000;
				if (checked(i + 16000) >= hex.Length)
				{
					length = hex.Length - i;
				}
				string chunk = hex.Substring(i, length);
				builder.Append("CAST(");
				builder.Append(prefix);
				builder.Append("'");
				builder.Append(chunk);
				builder.Append("'");
				builder.Append(" AS ");
				switch (code)
				{
				case Db2TypeCode.LongVarGraphic:
				case Db2TypeCode.DbClob:
					if (code == Db2TypeCode.DbClob)
					{
						builder.Append("VAR");
					}
					if (versionInfo.SupportsIdentity)
					{
						builder.Append("BINARY(");
					}
					else
					{
						builder.Append("CHAR(");
					}
					// The cast length counts bytes, two hex digits each, so a 16000-digit chunk is
					// cast to length 8000.
					builder.Append(Math.Max(chunk.Length / 2, 1).ToString(CultureInfo.InvariantCulture));
					builder.Append(")");
					if (!versionInfo.SupportsIdentity)
					{
						builder.Append(" FOR BIT DATA");
					}
					break;
				case Db2TypeCode.Xml:
					builder.Append("LONG VARCHAR FOR BIT DATA");
					break;
				case Db2TypeCode.Smallint:
				case Db2TypeCode.Binary:
					builder.Append("BLOB(");
					builder.Append(Math.Max(chunk.Length / 2, 1).ToString(CultureInfo.InvariantCulture));
					builder.Append(")");
					break;
				default:
					// Type codes other than these five make the binary path throw.
					throw new InvalidOperationException(string.Format("Unexpected DB2 entity type #{0}.", typeCode));
				}
				builder.Append(")");
			}
			return builder.ToString();
		}

		[NotNull]
		internal override string FormatDateTime(object value, int typeCode)
		{
			StringBuilder builder = new StringBuilder();
			DateTime dateTime = (DateTime)value;
			builder.Append("TIMESTAMP ");
			// Fractional seconds are written whenever the value has a fraction of a second, below
			// one millisecond too.
			if (dateTime.Ticks % TimeSpan.TicksPerSecond != 0)
			{
				builder.Append(EscapeStringLiteral(dateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture)));
			}
			else
			{
				builder.Append(EscapeStringLiteral(dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
			}
			return builder.ToString();
		}

		[NotNull]
		internal override string FormatDateTimeOffset(object value, int typeCode)
		{
			if (!versionInfo.SupportsOffset)
			{
				throw new NotSupportedException("DateTimeOffset not supported by current database.");
			}
			StringBuilder builder = new StringBuilder();
			builder.Append("TIMESTAMP ");
			DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
			if (dateTimeOffset.Ticks % TimeSpan.TicksPerSecond != 0)
			{
				// K writes the offset, so a value at +02:00 with no fraction becomes TIMESTAMP
				// '2001-02-03 04:05:06+02:00'.
				builder.Append(EscapeStringLiteral(dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss.fffffffK", CultureInfo.InvariantCulture)));
			}
			else
			{
				builder.Append(EscapeStringLiteral(dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ssK", CultureInfo.InvariantCulture)));
			}
			return builder.ToString();
		}

		[NotNull]
		internal override string FormatTime(object value, int typeCode)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("TIME ");
			TimeSpan time = (TimeSpan)value;
			// Seconds are written only when not zero, so 09:30:00 becomes TIME '09:30' and
			// 09:30:15 becomes TIME '09:30:15'. Days and fractions of a second are not written.
			if (time.Seconds != 0)
			{
				builder.Append(EscapeStringLiteral(string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds)));
			}
			else
			{
				builder.Append(EscapeStringLiteral(string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}", time.Hours, time.Minutes)));
			}
			return builder.ToString();
		}

		[NotNull]
		internal override string FormatGuid(object value, int typeCode)
		{
			byte[] bytes = ((Guid)value).ToByteArray();
			// The 16 GUID bytes go through the binary formatter with type code 15.
			return FormatBinary(bytes, 15);
		}

		[NotNull]
		internal override string FormatBoolean(object value, int typeCode)
		{
			// Type code 40 stores booleans as the characters Y and N; every other code uses the
			// base formatting.
			if (typeCode == 40)
			{
				if (!((bool)value))
				{
					return "'N'";
				}
				return "'Y'";
			}
			return base.FormatBoolean(value, typeCode);
		}
	}
}
