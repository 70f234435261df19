/*
 * Turns a typed value into the text of a SQL literal. FormatLiteral unpacks a LiteralValue, and
 * FormatLiteralValue dispatches on its PrimitiveTypeKind to one Format method per kind; a kind
 * with no case throws the error built by ExceptionFactory. Derived formatters must supply DateTime
 * and Time and may override the rest. DateTimeOffset and Binary throw NotSupportedException here,
 * so a provider that supports them overrides those methods. String and Guid results pass through
 * QuoteString.
 */
using System;
using System.Text;
using System.Globalization;

namespace Devart.Common.Entity
{
  internal abstract class LiteralFormatter
  {
    internal abstract string FormatDateTime(object value, int storeType);
    internal abstract string FormatTime(object value, int storeType);

    /// <summary>
    /// Upper-case digits indexed by nibble value, so ToHexString emits only the characters 0-9 and
    /// A-F.
    /// </summary>
    private static readonly char[] HexDigits = new char[]
			{
				'0','1','2','3',
				'4','5','6','7',
				'8','9','A','B',
				'C','D','E','F'
			};


    internal string FormatLiteral(LiteralValue literal)
    {
      return FormatLiteralValue(literal.Value, literal.TypeKind, literal.StoreType);
    }

    internal string FormatLiteralValue(object value, PrimitiveTypeKind typeKind, int storeType)
    {
      string ret;
      switch (typeKind)
      {
        case PrimitiveTypeKind.String:
          ret = FormatString(value, storeType);
          break;
        case PrimitiveTypeKind.Int32:
          ret = FormatInt32(value, storeType);
          break;
        case PrimitiveTypeKind.Int64:
          ret = FormatInt64(value, storeType);
          break;
        case PrimitiveTypeKind.Double:
          ret = FormatDouble(value, storeType);
          break;
        case PrimitiveTypeKind.Decimal:
          ret = FormatDecimal(value, storeType);
          break;
        case PrimitiveTypeKind.DateTime:
          ret = FormatDateTime(value, storeType);
          break;
        case PrimitiveTypeKind.Int16:
          ret = FormatInt16(value, storeType);
          break;
        case PrimitiveTypeKind.SByte:
          ret = FormatSByte(value, storeType);
          break;
        case PrimitiveTypeKind.Byte:
          ret = FormatByte(value, storeType);
          break;
        case PrimitiveTypeKind.Single:
          ret = FormatSingle(value, storeType);
          break;
        case PrimitiveTypeKind.DateTimeOffset:
          ret = FormatDateTimeOffset(value, storeType);
          break;
        case PrimitiveTypeKind.Time:
          ret = FormatTime(value, storeType);
          break;
        case PrimitiveTypeKind.Binary:
          ret = FormatBinary(value, storeType);
          break;
        case PrimitiveTypeKind.Boolean:
          ret = FormatBoolean(value, storeType);
          break;
        case PrimitiveTypeKind.Guid:
          ret = FormatGuid(value, storeType);
          break;
        default:
          throw ExceptionFactory.CreateUnsupportedTypeError(typeKind);
      }
      return ret;
    }

    /// <summary>
    /// Integer kinds use the value's own ToString with no culture argument.
    /// </summary>
    internal virtual string FormatSByte(object value, int storeType)
    {
      return value.ToString();
    }

    internal virtual string FormatByte(object value, int storeType)
    {
      return value.ToString();
    }

    internal virtual string FormatInt16(object value, int storeType)
    {
      return value.ToString();
    }

    internal virtual string FormatInt32(object value, int storeType)
    {
      return value.ToString();
    }

    internal virtual string FormatInt64(object value, int storeType)
    {
      return value.ToString();
    }

    /// <summary>
    /// Accepts boxed float, double or decimal values and writes them with the invariant culture, so
    /// 1.5 is written with a point even under a culture that uses a comma; any other type falls
    /// back to ToString.
    /// </summary>
    internal virtual string FormatSingle(object value, int storeType)
    {
      if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);
      if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);

      
      return value.ToString();
    }

    /// <summary>
    /// Same checks as FormatSingle, with double tried first.
    /// </summary>
    internal virtual string FormatDouble(object value, int storeType)
    {
      if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);
      if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);

      
      return value.ToString();
    }

    /// <summary>
    /// Same checks again, with decimal tried first.
    /// </summary>
    internal virtual string FormatDecimal(object value, int storeType)
    {
      if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);
      if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);

      
      return value.ToString();
    }


    internal virtual string FormatDateTimeOffset(object value, int storeType)
    {
      throw this.CreateUnsupportedError(PrimitiveTypeKind.DateTimeOffset);
    }

    /// <summary>
    /// A non-string value becomes null through the as cast before quoting.
    /// </summary>
    internal virtual string FormatString(object value, int storeType)
    {
      return QuoteString(value as string);
    }

    internal virtual string FormatBinary(object value, int storeType)
    {
      throw this.CreateUnsupportedError(PrimitiveTypeKind.Binary);
    }

    /// <summary>
    /// Writes true as 1 and false as 0; the cast throws if value is not a boxed bool.
    /// </summary>
    internal virtual string FormatBoolean(object value, int storeType)
    {
      return ((bool)value) ? "1" : "0";
    }

    internal virtual string FormatGuid(object value, int storeType)
    {
      // Uses the default Guid.ToString form of 32 hex digits in hyphenated groups, then quotes it.
      return QuoteString(((Guid)value).ToString());
    }

    /// <summary>
    /// Writes two characters per byte, high nibble first: 0xAF becomes AF and 0x0A becomes 0A. An
    /// empty array gives an empty string.
    /// </summary>
    internal static string ToHexString(byte[] bytes)
    {
      StringBuilder ret = new StringBuilder(bytes.Length * 2);

      for (int i = 0; i < bytes.Length; i++)
      {
        //high nibble
        ret.Append(HexDigits[(bytes[i] & 0xF0) >> 4]);
        //low nibble
        ret.Append(HexDigits[bytes[i] & 0x0F]);
      }

      return ret.ToString();
    }

    protected string QuoteString(string value)
    {
      return StringLiteralHelper.Quote(value);
    }

    /// <summary>
    /// The exception is returned, not thrown, so callers write throw CreateUnsupportedError(...).
    /// </summary>
    protected NotSupportedException CreateUnsupportedError(PrimitiveTypeKind typeKind)
    {
      return new NotSupportedException(string.Format("Unsupported literal primitive type kind '{0}'.", typeKind));
    }
  }
}
