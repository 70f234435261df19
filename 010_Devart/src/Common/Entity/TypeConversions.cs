/*
 * Maps CLR types to EDM primitive kinds and back, and classifies types as integral or numeric.
 * Every check first strips Nullable<T>, so int? is treated as int. Type codes come from
 * Type.GetTypeCode, which reports an enum by its underlying type, so an int-based enum counts as
 * integral and maps to Int32.
 */
using System;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
    internal static class TypeConversions
    {
        public static Type GetNonNullableType(Type type)
        {
            Type unwrappedType = Nullable.GetUnderlyingType(type);
            // Non-nullable types, including reference types, are returned unchanged.
            return unwrappedType != null ? unwrappedType : type;
        }

        public static TypeCode GetTypeCode(Type type)
        {
            return Type.GetTypeCode(type);
        }

        public static bool IsIntegral(Type type)
        {
            // The eight signed and unsigned integer codes are integral; Char and Boolean are not
            // listed, so they are not.
            switch (GetTypeCode(GetNonNullableType(type)))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
            }
            return false;
        }

        public static bool IsNumeric(Type type)
        {
            // Adds Single, Double and Decimal to the integral set; Char and Boolean still return
            // false.
            switch (GetTypeCode(GetNonNullableType(type)))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }
            return false;
        }

        public static PrimitiveTypeKind ToPrimitiveTypeKind(Type type)
        {
            type = GetNonNullableType(type);
            // Types whose code is TypeCode.Object fall to the default branch, where TimeSpan,
            // DateTimeOffset, Guid and byte[] are matched by identity.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.String:
                    return PrimitiveTypeKind.String;
                case TypeCode.SByte:
                    return PrimitiveTypeKind.SByte;
                case TypeCode.Byte:
                    return PrimitiveTypeKind.Byte;
                case TypeCode.Int16:
                    return PrimitiveTypeKind.Int16;
                case TypeCode.Int32:
                    return PrimitiveTypeKind.Int32;
                case TypeCode.Int64:
                    return PrimitiveTypeKind.Int64;
                case TypeCode.Single:
                    return PrimitiveTypeKind.Single;
                case TypeCode.Double:
                    return PrimitiveTypeKind.Double;
                case TypeCode.Decimal:
                    return PrimitiveTypeKind.Decimal;
                case TypeCode.DateTime:
                    return PrimitiveTypeKind.DateTime;
                case TypeCode.Boolean:
                    return PrimitiveTypeKind.Boolean;
                // Char has no kind of its own and maps to String, so ToClrType on the result gives
                // string, not char.
                case TypeCode.Char:
                    return PrimitiveTypeKind.String;
                default:
                    if (type == typeof(TimeSpan)) return PrimitiveTypeKind.Time;
                    if (type == typeof(DateTimeOffset)) return PrimitiveTypeKind.DateTimeOffset;
                    if (type == typeof(Guid)) return PrimitiveTypeKind.Guid;
                    if (type == typeof(byte[])) return PrimitiveTypeKind.Binary;
                    // Unsigned integers, other arrays and other classes reach this point; uint,
                    // for example, gives Default, which ToClrType rejects.
                    return PrimitiveTypeKind.Default;
            }
        }

        /// <summary>
        /// Inverse direction for the kinds listed; unsigned CLR types never come back out, since no
        /// kind maps to them.
        /// </summary>
        public static Type ToClrType(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.String:
                    return typeof(string);
                case PrimitiveTypeKind.Int32:
                    return typeof(Int32);
                case PrimitiveTypeKind.Int64:
                    return typeof(Int64);
                case PrimitiveTypeKind.Double:
                    return typeof(Double);
                case PrimitiveTypeKind.Decimal:
                    return typeof(Decimal);
                case PrimitiveTypeKind.DateTime:
                    return typeof(DateTime);
                case PrimitiveTypeKind.Int16:
                    return typeof(Int16);
                case PrimitiveTypeKind.SByte:
                    return typeof(SByte);
                case PrimitiveTypeKind.Byte:
                    return typeof(Byte);
                case PrimitiveTypeKind.Single:
                    return typeof(Single);
                case PrimitiveTypeKind.DateTimeOffset:
                    return typeof(DateTimeOffset);
                case PrimitiveTypeKind.Time:
                    return typeof(TimeSpan);
                case PrimitiveTypeKind.Binary:
                    return typeof(byte[]);
                case PrimitiveTypeKind.Boolean:
                    return typeof(bool);
                case PrimitiveTypeKind.Guid:
                    return typeof(Guid);
                default:
                    // Default, and any kind without a CLR pairing above, raises NotSupported
                    // rather than returning null.
                    throw BatchErrorFactory.NotSupported(kind);
            }
        }
    }
}
