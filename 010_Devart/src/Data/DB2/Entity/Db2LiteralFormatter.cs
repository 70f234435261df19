/*
 * Produces DB2 SQL literal text for the types that the shared LiteralFormatter leaves open or
 * formats differently. The Db2VersionInfo passed in selects the syntax per server: the binary
 * prefix, the binary target type, and whether DateTimeOffset is allowed. Binary values become one
 * or more CAST expressions over hex strings, and Guid reuses that path with its 16 bytes. Dates
 * and times become TIMESTAMP and TIME literals over quoted invariant-culture text.
 */
using System;
using System.Text;
using System.Globalization;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2LiteralFormatter : LiteralFormatter
  {
    private Db2VersionInfo versionInfo;

    internal Db2LiteralFormatter(Db2VersionInfo info)
    {
      versionInfo = info;
    }

    internal override string FormatString(object value, int storeType)
    {
      return QuoteString(value as string);
    }

    internal override string FormatBinary(object value, int storeType)
    {
      DB2EntityDbType entityType = (DB2EntityDbType)storeType;
      StringBuilder ret = new StringBuilder();

      string hexValue = ToHexString((byte[])value);

      string hexChar;
      // The prefix is BX only for an Identity server with major version 6; every other server gets
      // X.
      if (versionInfo.ServerType == Db2TargetKind.Identity && versionInfo.Version.Major == 6)
        hexChar = "BX";
      else
        hexChar = "X";

      // The hex text is cut into blocks of at most 16000 characters (8000 bytes), each cast
      // separately and joined by the configured ConcatOperator, which is not written before the
      // first block. A 20000-byte value gives 40000 hex characters and blocks of 16000, 16000 and
      // 8000, cast to sizes 8000, 8000 and 4000. An empty array produces no block and an empty
      // string.
      int blockStart = 0;
      string comma = string.Empty;
      while (blockStart < hexValue.Length)
      {
        ret.Append(comma);
        comma = EntityProviderConfig.Instance.ConcatOperator;
        int blockLength = 16000;
        if (blockStart + 16000 >= hexValue.Length)
          blockLength = hexValue.Length - blockStart;

        string block = hexValue.Substring(blockStart, blockLength);

        ret.Append("CAST(");
        ret.Append(hexChar);
        ret.Append("'");
        ret.Append(block);
        ret.Append("'");
        ret.Append(" AS ");
        switch (entityType)
        {
          case DB2EntityDbType.Binary:
          case DB2EntityDbType.VarBinary:
            {
              if (entityType == DB2EntityDbType.VarBinary)
                ret.Append("VAR");
              // With HasSequences the target is BINARY(n) or VARBINARY(n); without it, CHAR(n) or
              // VARCHAR(n) followed by FOR BIT DATA, where n is the block's byte count. Three
              // bytes 01 AB FF as VarBinary with HasSequences give CAST(X'01ABFF' AS
              // VARBINARY(3)).
              if (versionInfo.HasSequences)
                ret.Append("BINARY(");
              else
                ret.Append("CHAR(");
              ret.Append((block.Length / 2).ToString(CultureInfo.InvariantCulture));
              ret.Append(")");
              if (!versionInfo.HasSequences)
                ret.Append(" FOR BIT DATA");
            }
            break;
          case DB2EntityDbType.LongVarBinary:
            ret.Append("LONG VARCHAR FOR BIT DATA");
            break;
          // The Default store type is cast as BLOB.
          case DB2EntityDbType.Default:
          case DB2EntityDbType.Blob:
            {
              ret.Append("BLOB(");
              ret.Append((block.Length / 2).ToString(CultureInfo.InvariantCulture));
              ret.Append(")");
            }
            break;
          default:
            throw new InvalidOperationException(string.Format("Unexpected DB2 entity type #{0}.", storeType));
        }
        ret.Append(")");

        blockStart += 16000;
      }

      return ret.ToString();
    }

    internal override string FormatDateTime(object value, int storeType)
    {
      StringBuilder ret = new StringBuilder();

      DateTime dateTime = (DateTime)value;

      ret.Append("TIMESTAMP ");
      // Fractional seconds are written only when the value has a non-zero fraction of a second.
      if (dateTime.Ticks % TimeSpan.TicksPerSecond != 0)
      {
        ret.Append(QuoteString(dateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture)));
      }
      else
      {
        ret.Append(QuoteString(dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
      }

      return ret.ToString();
    }

    internal override string FormatDateTimeOffset(object value, int storeType)
    {
      // DateTimeOffset is accepted only when versionInfo reports HasMerge; the K specifier appends
      // the offset, such as +02:00.
      if (!versionInfo.HasMerge)
        throw new NotSupportedException("DateTimeOffset not supported by current database.");

      StringBuilder ret = new StringBuilder();

      ret.Append("TIMESTAMP ");
      DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
      if (dateTimeOffset.Ticks % TimeSpan.TicksPerSecond != 0)
      {
        ret.Append(QuoteString(dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss.fffffffK", CultureInfo.InvariantCulture)));
      }
      else
      {
        ret.Append(QuoteString(dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ssK", CultureInfo.InvariantCulture)));
      }

      return ret.ToString();
    }

    internal override string FormatTime(object value, int storeType)
    {
      StringBuilder ret = new StringBuilder();

      ret.Append("TIME ");
      TimeSpan time = (TimeSpan)value;
      // Seconds are written only when the Seconds component is non-zero: 01:02:03 gives TIME
      // '01:02:03', and 01:02:00 gives TIME '01:02'.
      if (time.Seconds != 0)
      {
        ret.Append(QuoteString(string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds)));
      }
      else
      {
        ret.Append(QuoteString(string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}", time.Hours, time.Minutes)));
      }

      return ret.ToString();
    }

    internal override string FormatGuid(object value, int storeType)
    {
      // The Guid's ToByteArray bytes are written as a 16-byte Binary literal, whatever storeType
      // was passed.
      byte[] bytes = ((Guid)value).ToByteArray();
      return FormatBinary(bytes, (int)DB2EntityDbType.Binary);
    }

    internal override string FormatBoolean(object value, int storeType)
    {
      // Only YesNoCharAsBoolean gives the quoted 'Y' or 'N'; every other store type uses the base
      // 1 or 0.
      if (storeType == (int)DB2EntityDbType.YesNoCharAsBoolean)
      {
        if ((bool)value == false)
          return "'N'";
        else
          return "'Y'";
      }
      return base.FormatBoolean(value, storeType);
    }
  }
}
