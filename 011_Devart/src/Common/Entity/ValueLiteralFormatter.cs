/*
 * Renders values as SQL literal text, choosing the form by primitive kind. FormatTypedValue takes
 * kind and size from an expression, and FormatObjectValue infers the kind from the CLR type with a
 * default size. Both go through FormatPrimitiveValue, which dispatches to one virtual formatter
 * per kind. Subclasses must supply date and time formatting and may override the rest.
 * DateTimeOffset and Binary throw NotSupportedException unless overridden. Strings and Guids are
 * quoted by RelationalSqlGenerator.QuoteString.
 */
using System;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Common.Entity {
  internal abstract class ValueLiteralFormatter {

    /// <summary>
    /// Uppercase hex digits indexed by nibble value, used by ToHexString.
    /// </summary>
    private static readonly char[] theHexCharacters = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8' , '9', 'A', 'B', 'C', 'D', 'E', 'F' };

    internal abstract string FormatDateTime(object value, int size);
    internal abstract string FormatTime(object value, int size);

    protected ValueLiteralFormatter() {}

    internal string FormatTypedValue(ValueExpression parameter) {
      return FormatPrimitiveValue(parameter.Value, parameter.GetTypeKind(), parameter.GetSize());
    }

    /// <summary>
    /// Null is rejected up front, since the kind comes from value.GetType().
    /// </summary>
    internal string FormatObjectValue(object value) {
      ArgumentValidator.ThrowIfNull(value, "value");
      var kind = ClrTypeHelpers.GetPrimitiveTypeKind(value.GetType());
      return FormatPrimitiveValue(value, kind, TypedExpression.DefaultSize);
    }

    internal string FormatPrimitiveValue(object value, PrimitiveTypeKind kind, int size) {
      switch (kind) {
        case PrimitiveTypeKind.String:
          return FormatString(value, size);
        case PrimitiveTypeKind.Int32:
          return FormatInt32(value, size);
        case PrimitiveTypeKind.Int64:
          return FormatInt64(value, size);
        case PrimitiveTypeKind.Double:
          return FormatDouble(value, size);
        case PrimitiveTypeKind.Decimal:
          return FormatDecimal(value, size);
        case PrimitiveTypeKind.DateTime:
          return FormatDateTime(value, size);
        case PrimitiveTypeKind.Int16:
          return FormatInt16(value, size);
        case PrimitiveTypeKind.SByte:
          return FormatSByte(value, size);
        case PrimitiveTypeKind.Byte:
          return FormatByte(value, size);
        case PrimitiveTypeKind.Single:
          return FormatSingle(value, size);
        case PrimitiveTypeKind.DateTimeOffset:
          return FormatDateTimeOffset(value, size);
        case PrimitiveTypeKind.Time:
          return FormatTime(value, size);
        case PrimitiveTypeKind.Binary:
          return FormatBinary(value, size);
        case PrimitiveTypeKind.Boolean:
          return FormatBoolean(value, size);
        case PrimitiveTypeKind.Guid:
          return FormatGuid(value, size);
        // Enums are written as their numeric value, e.g. a member with underlying value 3 becomes
        // "3". EnumAsString writes the member name as a quoted string instead.
        case PrimitiveTypeKind.Enum:
          return FormatInt64(Convert.ToInt64(value), size);
        case PrimitiveTypeKind.EnumAsString:
          return FormatString(value.ToString(), size);
        default:
          throw ExceptionFactory.ExprNotSupportedUnknownEnum(kind);
      }
    }

    /// <summary>
    /// Integer kinds use plain ToString with no quoting.
    /// </summary>
    internal virtual string FormatSByte(object value, int size) {
      return value.ToString();
    }

    internal virtual string FormatByte(object value, int size) {
      return value.ToString();
    }

    internal virtual string FormatInt16(object value, int size) {
      return value.ToString();
    }

    internal virtual string FormatInt32(object value, int size) {
      return value.ToString();
    }

    internal virtual string FormatInt64(object value, int size) {
      return value.ToString();
    }

    /// <summary>
    /// Floating-point and decimal values use the invariant culture, so the decimal separator is
    /// always '.' whatever the thread culture. For example 1.5 prints as "1.5", never "1,5". A double
    /// is written with 17 significant digits, so it reads back as the same value; a float is written
    /// as the double it holds (1.1f as "1.1000000238418579"), so it stores the same REAL and compares
    /// equal with one. Other types fall back to culture-dependent ToString.
    /// </summary>
    internal virtual string FormatSingle(object value, int size) {
      if (value is float)
        return ((double)(float)value).ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
      else if (value is double)
        return ((double)value).ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
      else if (value is decimal)
        return ((decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
      return value.ToString();
    }

    /// <summary>
    /// Same rules as FormatSingle, with double checked first. A decimal keeps its scale, so 1.50m
    /// prints as "1.50".
    /// </summary>
    internal virtual string FormatDouble(object value, int size) {
      if (value is double)
        return ((double)value).ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
      else if (value is float)
        return ((double)(float)value).ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
      else if (value is decimal)
        return ((decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
      return value.ToString();
    }

    /// <summary>
    /// Decimal is tried first and keeps its scale; doubles and floats use the same G17 invariant
    /// form as FormatDouble.
    /// </summary>
    internal virtual string FormatDecimal(object value, int size) {
      if (value is decimal)
        return ((decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
      else if (value is double)
        return ((double)value).ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
      else if (value is float)
        return ((double)(float)value).ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
      return value.ToString();
    }

    /// <summary>
    /// No literal form is provided at this level; a subclass must override this method to support
    /// DateTimeOffset literals.
    /// </summary>
    internal virtual string FormatDateTimeOffset(object value, int size) {
      throw CreateNotSupportedException(PrimitiveTypeKind.DateTimeOffset);
    }

    /// <summary>
    /// Only a string value is passed through as given; EnumAsString values are turned into strings
    /// before they reach this method.
    /// </summary>
    internal virtual string FormatString(object value, int size) {
      return EscapeStringLiteral(value as string);
    }

    internal virtual string FormatBinary(object value, int size) {
      throw CreateNotSupportedException(PrimitiveTypeKind.Binary);
    }

    /// <summary>
    /// Unboxes to bool, so a non-bool value throws InvalidCastException; true becomes "1" and false
    /// "0".
    /// </summary>
    internal virtual string FormatBoolean(object value, int size) {
      return (bool)value == false ? "0" : "1";
    }

    /// <summary>
    /// The Guid's default hyphenated text, quoted like a string literal.
    /// </summary>
    internal virtual string FormatGuid(object value, int size) {
      return EscapeStringLiteral(((Guid)value).ToString());
    }

    /// <summary>
    /// Writes two uppercase digits per byte, high nibble first, with no prefix; e.g. bytes 0x3F,
    /// 0x0A give "3F0A".
    /// </summary>
    internal static string ToHexString(byte[] binaryArray) {
      var sb = new StringBuilder(binaryArray.Length * 2);
      for (var i = 0; i < binaryArray.Length; i++) {
        sb.Append(theHexCharacters[(binaryArray[i] & 0xf0) >> 4]);
        sb.Append(theHexCharacters[binaryArray[i] & 0x0f]);
      }
      return sb.ToString();
    }

    protected string EscapeStringLiteral(string str) {
      return RelationalSqlGenerator.QuoteString(str);
    }

    /// <summary>
    /// Builds the exception thrown by the unsupported formatters, naming the kind.
    /// </summary>
    protected NotSupportedException CreateNotSupportedException(PrimitiveTypeKind expected) {
      return new NotSupportedException(string.Format("Unsupported literal primitive type kind '{0}'.", expected));
    }
  }
}
