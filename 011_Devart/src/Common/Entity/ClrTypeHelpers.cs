/*
 * Maps CLR types to PrimitiveTypeKind values and back, and sorts types into integer or numeric.
 * Most helpers first strip Nullable<T>, so int? is treated like int. GetPrimitiveTypeKind and
 * GetClrType are not exact inverses: Char maps to String and comes back as string, and the Enum
 * and Default kinds have no CLR type.
 */
using System;
using System.Reflection;

namespace Devart.Common.Entity
{
	internal static class ClrTypeHelpers
	{
		public static Type GetNonNullableType(Type type)
		{
			// Nullable.GetUnderlyingType returns null for any type that is not Nullable<T>, so the
			// type is then returned unchanged.
			Type result = Nullable.GetUnderlyingType(type);
			if (result != null)
				return result;
			return type;
		}

		public static bool IsEnumType(Type type)
		{
			return type.IsEnum;
		}

		public static Type GetStorageType(Type type)
		{
			// The Nullable wrapper is not stripped first, so an enum? is returned as-is because
			// Nullable<E> itself is not an enum.
			if (IsEnumType(type))
				return type.GetEnumUnderlyingType();
			return type;
		}

		public static TypeCode GetTypeCode(Type type)
		{
			return Type.GetTypeCode(type);
		}

		public static bool IsIntegerType(Type type)
		{
			// Type.GetTypeCode reports an enum's underlying code, so an int-backed enum also
			// counts as an integer here; bool and char do not.
			TypeCode dataTypeCode = GetTypeCode(GetNonNullableType(type));
			switch (dataTypeCode)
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
				default:
					return false;
			}
		}

		public static bool IsNumericType(Type type)
		{
			TypeCode dataTypeCode = GetTypeCode(GetNonNullableType(type));
			switch (dataTypeCode)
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
				default:
					return false;
			}
		}

		public static PrimitiveTypeKind GetPrimitiveTypeKind(Type type)
		{
			type = GetNonNullableType(type);
			// For an enum this yields the underlying code, such as Int32 for an int-backed enum.
			TypeCode dataTypeCode = Type.GetTypeCode(type);
			switch (dataTypeCode)
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
					// This check has to come before the second switch, or an int-backed enum would
					// be reported as Int32 instead of Enum.
					if (type.GetTypeInfo().IsEnum)
						return PrimitiveTypeKind.Enum;
					break;
			}
			switch (dataTypeCode)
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
				case TypeCode.Char:
					return PrimitiveTypeKind.String;
			}
			// Types such as TimeSpan, Guid and byte[] report TypeCode.Object, so they are matched
			// by identity after the switch.
			if (type == typeof(TimeSpan))
				return PrimitiveTypeKind.Time;
			if (type == typeof(DateTimeOffset))
				return PrimitiveTypeKind.DateTimeOffset;
			if (type == typeof(Guid))
				return PrimitiveTypeKind.Guid;
			if (type == typeof(byte[]))
				return PrimitiveTypeKind.Binary;
			// UInt16, UInt32, UInt64, enums over those types and any other unlisted type, such as
			// object, end up here.
			return PrimitiveTypeKind.Default;
		}

		public static Type GetClrType(PrimitiveTypeKind kind)
		{
			switch (kind)
			{
				case PrimitiveTypeKind.String:
					return typeof(string);
				case PrimitiveTypeKind.Int32:
					return typeof(int);
				case PrimitiveTypeKind.Int64:
					return typeof(long);
				case PrimitiveTypeKind.Double:
					return typeof(double);
				case PrimitiveTypeKind.Decimal:
					return typeof(decimal);
				case PrimitiveTypeKind.DateTime:
					return typeof(DateTime);
				case PrimitiveTypeKind.Int16:
					return typeof(short);
				case PrimitiveTypeKind.SByte:
					return typeof(sbyte);
				case PrimitiveTypeKind.Byte:
					return typeof(byte);
				case PrimitiveTypeKind.Single:
					return typeof(float);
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
					// Enum and Default have no case, so asking for their CLR type throws the
					// exception built from the kind.
					throw ExceptionFactory.a(kind);
			}
		}
	}
}
