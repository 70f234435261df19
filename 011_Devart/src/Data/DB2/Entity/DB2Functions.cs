/*
 * Exposes database functions to LINQ to Entities queries as static C# methods whose bodies never
 * compute a result. Each method carries a ServerFunction attribute that pairs the
 * "Devart.Data.DB2" string with an upper-case function name, and every body throws
 * NotSupportedException. A method is therefore only usable where a query's expression tree is
 * translated rather than executed. Overloads that share one function name differ only in parameter
 * types or count: C# overload resolution picks a signature at compile time, while all of them
 * carry the same server name. No state is stored, and no call order is required.
 */
namespace Devart.Data.DB2.Entity {

using System;

/// <summary>
/// Holds no fields and every member is static. The implicit public constructor can create
/// instances, but they carry nothing. Value-type parameters are all nullable (float?, int?,
/// DateTime? and so on), and the rest are string or byte[], so a nullable entity column can be
/// passed into a query without unwrapping .Value first.
/// </summary>
public class DB2Functions
{
	/// <summary>
	/// ACOS has three overloads, for float?, double? and decimal?, and all three return double?. A
	/// decimal column passed in therefore comes back in the projection as double?, not decimal?.
	/// The same float/double/decimal triple with a double? result repeats for ASIN, ATAN, ATANH,
	/// COS, COSH, COT, DEGREES, EXP, LN, LOG10, RADIANS, SIN, SINH, TAN and TANH.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ACOS")]
	public static double? Acos(float? value)
	{
		// The throw is unconditional and happens before the argument is looked at. A direct call
		// in ordinary code, such as DB2Functions.Acos(0.5) or even Acos(null), always ends here;
		// only a query expression that is translated, not run, gets past it.
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ACOS")]
	public static double? Acos(double? value)
	{
		// Same body as the float? overload. Picking the double? signature changes only which C#
		// argument types compile, not the server name the attribute carries.
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ACOS")]
	public static double? Acos(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ADD_MONTHS takes both the date and the month count as nullable, so either can come from a
	/// nullable column or a literal. The result keeps the DateTime? type of its first argument.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ADD_MONTHS")]
	public static DateTime? AddMonths(DateTime? value, int? months)
	{
		// A direct call like AddMonths(DateTime.Now, 1) throws here even though both arguments are
		// valid and non-null.
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ASCII maps a string to int?. Because string is already a reference type, it needs no
	/// nullable wrapper, and a null string is still accepted by the signature.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ASCII")]
	public static int? Ascii(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ASIN follows the ACOS pattern exactly: three floating and decimal input types, one double?
	/// result type, one server name.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ASIN")]
	public static double? Asin(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ASIN")]
	public static double? Asin(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ASIN")]
	public static double? Asin(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ATAN keeps the same three-overload layout. A float column is accepted directly by the float?
	/// overload, without widening to double first.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATAN")]
	public static double? Atan(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATAN")]
	public static double? Atan(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATAN")]
	public static double? Atan(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ATAN2 takes two arguments of a single type, and there is no mixed overload. With a float and
	/// a double argument, the float? form cannot take the double, and double does not convert
	/// implicitly to decimal?. So Atan2(f, d) resolves to the double? overload.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATAN2")]
	public static double? Atan2(float? value1, float? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATAN2")]
	public static double? Atan2(double? value1, double? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATAN2")]
	public static double? Atan2(decimal? value1, decimal? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ATANH repeats the float/double/decimal triple with a double? result.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATANH")]
	public static double? Atanh(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATANH")]
	public static double? Atanh(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ATANH")]
	public static double? Atanh(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// CHR takes int? and returns string, the reverse of ASCII's signature. A long or decimal
	/// argument has no matching overload here and needs an explicit cast.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "CHR")]
	public static string Chr(int? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// COMPARE_DECFLOAT takes two decimal? values and returns short?, a narrower result type than
	/// the int? used by the other integer-valued functions in this class.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COMPARE_DECFLOAT")]
	public static short? CompareDecfloat(decimal? value1, decimal? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// COS, COSH and COT each have the same three overloads returning double?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COS")]
	public static double? Cos(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COS")]
	public static double? Cos(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COS")]
	public static double? Cos(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COSH")]
	public static double? Cosh(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COSH")]
	public static double? Cosh(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COSH")]
	public static double? Cosh(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COT")]
	public static double? Cot(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COT")]
	public static double? Cot(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "COT")]
	public static double? Cot(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DAYNAME has a one-argument form and a form with an extra locale_name string. Both carry the
	/// same server name, so the two are told apart only by argument count.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DAYNAME")]
	public static string DayName(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DAYNAME")]
	public static string DayName(DateTime? value, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DAYOFWEEK and DAYOFWEEK_ISO are separate server names, not overloads of one name. Choosing
	/// between them means choosing the C# method. Both take DateTime? and return int?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DAYOFWEEK")]
	public static int? DayOfWeek(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DAYOFWEEK_ISO")]
	public static int? DayOfWeekIso(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DAYOFYEAR")]
	public static int? DayOfYear(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// Like DAYOFYEAR, JULIAN_DAY, MIDNIGHT_SECONDS, QUARTER, WEEK and WEEK_ISO, DAYS takes a
	/// single DateTime? and returns int?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DAYS")]
	public static int? Days(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DECFLOAT_FORMAT maps a string to decimal?, the reverse of the VARCHAR_FORMAT(decimal?)
	/// overloads further down, which map decimal? to string. The second overload adds a
	/// format_string after the value.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DECFLOAT_FORMAT")]
	public static decimal? DecfloatFormat(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DECFLOAT_FORMAT")]
	public static decimal? DecfloatFormat(string value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DECRYPT_BIN and DECRYPT_CHAR each come with and without a password string. Both take byte[]
	/// input and differ only in return type: byte[] versus string.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DECRYPT_BIN")]
	public static byte[] DecryptBin(byte[] value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DECRYPT_BIN")]
	public static byte[] DecryptBin(byte[] value, string password)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DECRYPT_CHAR returns string from the same byte[] input that DECRYPT_BIN accepts, so the C#
	/// method name alone decides which server function is named.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DECRYPT_CHAR")]
	public static string DecryptChar(byte[] value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DECRYPT_CHAR")]
	public static string DecryptChar(byte[] value, string password)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DEGREES and RADIANS share the float/double/decimal overload triple, and both return double?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DEGREES")]
	public static double? Degrees(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DEGREES")]
	public static double? Degrees(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DEGREES")]
	public static double? Degrees(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DIFFERENCE compares two strings and returns int?. SOUNDEX further down takes one string and
	/// returns a string.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DIFFERENCE")]
	public static int? Difference(string value1, string value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// DIGITS accepts short?, int?, long? and decimal? but has no float or double overload. Neither
	/// float nor double converts implicitly to any of these four types, so a floating-point
	/// argument matches no overload and needs an explicit cast.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DIGITS")]
	public static string Digits(short? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// An int argument binds to this overload exactly. A short argument binds to the short?
	/// overload and a long argument to the long? one, so each integer width reaches the server
	/// through its own signature.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DIGITS")]
	public static string Digits(int? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DIGITS")]
	public static string Digits(long? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "DIGITS")]
	public static string Digits(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// ENCRYPT takes one, two or three strings (value, password, hint), all under the same ENCRYPT
	/// name. The byte[] result matches the byte[] input of DECRYPT_BIN, DECRYPT_CHAR and GETHINT.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ENCRYPT")]
	public static byte[] Encrypt(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ENCRYPT")]
	public static byte[] Encrypt(string value, string password)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// The hint is a third positional string. Encrypt(v, p, h) must keep value, password and hint
	/// in that order, because all three share the same string type and the compiler cannot catch a
	/// swap.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "ENCRYPT")]
	public static byte[] Encrypt(string value, string password, string hint)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// EXP repeats the float/double/decimal triple with a double? result.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "EXP")]
	public static double? Exp(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "EXP")]
	public static double? Exp(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "EXP")]
	public static double? Exp(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// GENERATE_UNIQUE is parameterless and returns byte[]. With no argument at all, a direct call
	/// still reaches the throw.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GENERATE_UNIQUE")]
	public static byte[] GenerateUnique()
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// GETHINT reads a byte[] and returns a string, so it takes the same input type as the ENCRYPT
	/// output.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GETHINT")]
	public static string GetHint(byte[] value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// GREATEST comes in two- and three-argument forms for each of short?, int?, long?, float?,
	/// double? and decimal?. Each returns the same type as its arguments. Four or more values need
	/// nesting, for example Greatest(Greatest(a, b, c), d).
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static short? Greatest(short? value1, short? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static short? Greatest(short? value1, short? value2, short? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// With mixed argument types, the narrowest overload that takes every argument wins. In
	/// Greatest((short)3, 7), the short? overload cannot take the int 7, so int? is chosen and the
	/// result is int?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static int? Greatest(int? value1, int? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static int? Greatest(int? value1, int? value2, int? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static long? Greatest(long? value1, long? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static long? Greatest(long? value1, long? value2, long? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// Because float? and double? are separate overloads, Greatest over two float columns stays
	/// float? instead of widening to double?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static float? Greatest(float? value1, float? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static float? Greatest(float? value1, float? value2, float? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static double? Greatest(double? value1, double? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static double? Greatest(double? value1, double? value2, double? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static decimal? Greatest(decimal? value1, decimal? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// The three-argument decimal? form is the widest GREATEST overload. With an int, a double and
	/// a decimal there is no common overload, since double and decimal do not convert implicitly to
	/// each other.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "GREATEST")]
	public static decimal? Greatest(decimal? value1, decimal? value2, decimal? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// HEX is declared here only for a string argument, with no byte[] or numeric overload.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "HEX")]
	public static string Hex(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// INITCAP maps a string to a string and has no locale_name overload, unlike LOWER and UPPER.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "INITCAP")]
	public static string Initcap(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// JULIAN_DAY returns int?, the same result type as DAYS.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "JULIAN_DAY")]
	public static int? JulianDay(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// LAST_DAY keeps the DateTime? type in and out, as ADD_MONTHS and NEXT_DAY do.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LAST_DAY")]
	public static DateTime? LastDay(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// LEAST mirrors GREATEST overload for overload: the same six numeric types, two- and
	/// three-argument forms, and a result type equal to the argument type.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static short? Least(short? value1, short? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static short? Least(short? value1, short? value2, short? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// Resolution works as for GREATEST. Least(a, b) with two int? columns binds here exactly and
	/// yields int?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static int? Least(int? value1, int? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static int? Least(int? value1, int? value2, int? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static long? Least(long? value1, long? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static long? Least(long? value1, long? value2, long? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static float? Least(float? value1, float? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static float? Least(float? value1, float? value2, float? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static double? Least(double? value1, double? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static double? Least(double? value1, double? value2, double? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static decimal? Least(decimal? value1, decimal? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LEAST")]
	public static decimal? Least(decimal? value1, decimal? value2, decimal? value3)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// LN and LOG10 each take float?, double? or decimal? and return double?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LN")]
	public static double? Ln(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LN")]
	public static double? Ln(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LN")]
	public static double? Ln(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LOG10")]
	public static double? Log10(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LOG10")]
	public static double? Log10(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LOG10")]
	public static double? Log10(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// LOWER and UPPER each have a plain form and a form with a trailing locale_name string, both
	/// under one server name.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LOWER")]
	public static string Lower(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LOWER")]
	public static string Lower(string value, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// LPAD comes in one-, two- and three-argument forms: value, then an int? length, then a pad
	/// string. RPAD further down uses the same three shapes in the same order.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LPAD")]
	public static string Lpad(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LPAD")]
	public static string Lpad(string value, int? length)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LPAD")]
	public static string Lpad(string value, int? length, string pad)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// LTRIM and RTRIM each take an optional second string named trim after the value.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LTRIM")]
	public static string Ltrim(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "LTRIM")]
	public static string Ltrim(string value, string trim)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// MIDNIGHT_SECONDS takes a DateTime? and returns int?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "MIDNIGHT_SECONDS")]
	public static int? MidnightSeconds(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// MONTHNAME has the same plain and locale_name pair of overloads as DAYNAME.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "MONTHNAME")]
	public static string MonthName(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "MONTHNAME")]
	public static string MonthName(DateTime? value, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// MONTHS_BETWEEN takes two DateTime? values and returns double?, not an integer type, unlike
	/// the other date functions here that return numbers.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "MONTHS_BETWEEN")]
	public static double? MonthsBetween(DateTime? value1, DateTime? value2)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// NEXT_DAY requires a day_of_week string in both overloads. The second adds locale_name after
	/// it, so the argument order is value, day_of_week, locale_name.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "NEXT_DAY")]
	public static DateTime? NextDay(DateTime? value, string day_of_week)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "NEXT_DAY")]
	public static DateTime? NextDay(DateTime? value, string day_of_week, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// QUARTER takes one DateTime? and returns int?.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "QUARTER")]
	public static int? Quarter(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RADIANS")]
	public static double? Radians(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RADIANS")]
	public static double? Radians(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RADIANS")]
	public static double? Radians(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// RAND has a parameterless form and a form taking an int?. Both return double? and share the
	/// RAND name.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RAND")]
	public static double? Rand()
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RAND")]
	public static double? Rand(int? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// REPEAT takes the string first and the int? count second.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "REPEAT")]
	public static string Repeat(string value, int? count)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// RPAD's one-argument form, like LPAD's, passes only the value, with no length or pad.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RPAD")]
	public static string Rpad(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RPAD")]
	public static string Rpad(string value, int? length)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RPAD")]
	public static string Rpad(string value, int? length, string pad)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RTRIM")]
	public static string Rtrim(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "RTRIM")]
	public static string Rtrim(string value, string trim)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// SIGN is the only function here with an sbyte? overload. Each of its seven overloads returns
	/// the same type as its argument, whereas the trigonometric group returns double? for every
	/// input type.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static sbyte? Sign(sbyte? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static short? Sign(short? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static int? Sign(int? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static long? Sign(long? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// Sign(float?) returns float? and Sign(decimal?) returns decimal?, so the result type of a
	/// SIGN call follows whichever overload the argument selects.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static float? Sign(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static double? Sign(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIGN")]
	public static decimal? Sign(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIN")]
	public static double? Sin(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIN")]
	public static double? Sin(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SIN")]
	public static double? Sin(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SINH")]
	public static double? Sinh(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SINH")]
	public static double? Sinh(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SINH")]
	public static double? Sinh(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// SOUNDEX maps one string to another string.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SOUNDEX")]
	public static string Soundex(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// SPACE takes an int? and returns a string.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SPACE")]
	public static string Space(int? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// SQRT has six overloads (short?, int?, long?, float?, double?, decimal?), all returning
	/// double?. An int literal as in Sqrt(9) binds to the int? overload exactly, so integer columns
	/// need no cast.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SQRT")]
	public static double? Sqrt(short? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SQRT")]
	public static double? Sqrt(int? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SQRT")]
	public static double? Sqrt(long? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SQRT")]
	public static double? Sqrt(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SQRT")]
	public static double? Sqrt(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "SQRT")]
	public static double? Sqrt(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// TAN and TANH repeat the float/double/decimal triple with a double? result.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TAN")]
	public static double? Tan(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TAN")]
	public static double? Tan(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TAN")]
	public static double? Tan(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TANH")]
	public static double? Tanh(float? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TANH")]
	public static double? Tanh(double? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TANH")]
	public static double? Tanh(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// TIMESTAMP_FORMAT has five shapes: value; value and format; value, format and int? precision;
	/// value, format and locale_name; and value, format, locale_name and precision. The type of the
	/// third argument picks between precision and locale_name. A bare null fits both int? and
	/// string, so it needs a cast.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
	public static DateTime? TimestampFormat(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
	public static DateTime? TimestampFormat(string value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
	public static DateTime? TimestampFormat(string value, string format_string, int? precision)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
	public static DateTime? TimestampFormat(string value, string format_string, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// This is the only four-argument shape. The precision comes last, after locale_name, and keeps
	/// the int? type it has in the three-argument form.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
	public static DateTime? TimestampFormat(string value, string format_string, string locale_name, int? precision)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// TRANSLATE takes value, then to_string, then from_string, with to_string placed before
	/// from_string. The four-argument overload adds a pad string at the end.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TRANSLATE")]
	public static string Translate(string value, string to_string, string from_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TRANSLATE")]
	public static string Translate(string value, string to_string, string from_string, string pad)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// TRUNC_TIMESTAMP takes its value as a string, not as DateTime? like most date functions in
	/// this class, yet returns DateTime?. Its overloads add format_string and then locale_name.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TRUNC_TIMESTAMP")]
	public static DateTime? TruncTimestamp(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TRUNC_TIMESTAMP")]
	public static DateTime? TruncTimestamp(string value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "TRUNC_TIMESTAMP")]
	public static DateTime? TruncTimestamp(string value, string format_string, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// UPPER pairs with LOWER: a plain form and a locale_name form.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "UPPER")]
	public static string Upper(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "UPPER")]
	public static string Upper(string value, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// VARCHAR_BIT_FORMAT maps string to byte[], and VARCHAR_FORMAT_BIT below maps byte[] to
	/// string. The two names differ only in word order, so the C# method name must match the
	/// intended direction.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_BIT_FORMAT")]
	public static byte[] VarcharBitFormat(string value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_BIT_FORMAT")]
	public static byte[] VarcharBitFormat(string value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// VARCHAR_FORMAT has DateTime? overloads that go up to format_string plus locale_name, and
	/// decimal? overloads that go up to format_string only. There is no locale form for a decimal
	/// value.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
	public static string VarcharFormat(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
	public static string VarcharFormat(DateTime? value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
	public static string VarcharFormat(DateTime? value, string format_string, string locale_name)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
	public static string VarcharFormat(decimal? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
	public static string VarcharFormat(decimal? value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// VARCHAR_FORMAT_BIT accepts a byte[] with an optional format_string and returns a string.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT_BIT")]
	public static string VarcharFormatBit(byte[] value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "VARCHAR_FORMAT_BIT")]
	public static string VarcharFormatBit(byte[] value, string format_string)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	/// <summary>
	/// WEEK and WEEK_ISO are separate server names, each taking a DateTime? and returning int?. As
	/// with DAYOFWEEK, the method name alone selects the variant.
	/// </summary>
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "WEEK")]
	public static int? Week(DateTime? value)
	{
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
	[global::Devart.Common.Entity.ServerFunction("Devart.Data.DB2", "WEEK_ISO")]
	public static int? WeekIso(DateTime? value)
	{
		// As in every method of this class, the throw runs on any direct call, whatever the
		// argument.
		throw (new System.NotSupportedException("This function can only be invoked from LINQ to Entities."));
	}
}


}
