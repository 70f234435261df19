/*
 * Exposes DB2 scalar functions to LINQ to Entities queries: every public static method carries an
 * EdmFunction attribute naming a store function in the Devart.Data.DB2 namespace, and its body
 * only throws. When such a call appears inside a query, Entity Framework reads the attribute from
 * the expression tree and emits the named function in the SQL, with the call's arguments in the
 * same positions. The C# body never runs in that case. Calling a method directly in ordinary code
 * does run the body, which throws the NotSupportedException built by GetException. Overloads
 * differ only by CLR argument types, so C# overload resolution picks the signature a query binds
 * to, while every overload of one name reaches the same store function.
 */
using Devart;
using Devart.Data;
using Devart.Data.DB2;
using System;
using System.Data.Common;
using System.Data.Objects;
using System.Data.Objects.DataClasses;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// Provides DB2-specific functions for use in LINQ to Entities queries.
  /// </summary>
  public class DB2Functions
  {

    /// <summary>
    /// The first attribute argument is the namespace and the second is the function name. Both must
    /// match a function the provider's store schema declares, or translation fails when the query
    /// runs rather than at compile time. The three ACOS overloads let float, double and decimal
    /// columns bind without a cast; a double? column binds exactly to the double? overload.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "ACOS")]
    public static double? Acos(float? value)
    {
      // Reached only when the method is called outside a query, for example on values already
      // loaded into memory. Inside a LINQ to Entities query this line is never executed, because
      // the call is translated rather than invoked.
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ACOS")]
    public static double? Acos(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ACOS")]
    public static double? Acos(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Parameters are nullable so nullable DateTime and int properties can be passed as they are.
    /// The nullable return lets a NULL from the store materialize as null instead of failing on a
    /// non-nullable member.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "ADD_MONTHS")]
    public static DateTime? AddMonths(DateTime? value, int? months)
    {
      throw GetException();
    }

    /// <summary>
    /// The string parameter is a reference type, so unlike the numeric overloads it needs no
    /// Nullable wrapper to accept a NULL column.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "ASCII")]
    public static int? Ascii(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ASIN")]
    public static double? Asin(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ASIN")]
    public static double? Asin(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ASIN")]
    public static decimal? Asin(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATAN")]
    public static double? Atan(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATAN")]
    public static double? Atan(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATAN")]
    public static double? Atan(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Arguments go to ATAN2 in the order written, value1 first and value2 second. Nothing here
    /// swaps them, so code moved from Math.Atan2 has to be checked against the store function's own
    /// argument order.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "ATAN2")]
    public static double? Atan2(float? value1, float? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATAN2")]
    public static double? Atan2(double? value1, double? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATAN2")]
    public static double? Atan2(decimal? value1, decimal? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATANH")]
    public static double? Atanh(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATANH")]
    public static double? Atanh(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ATANH")]
    public static double? Atanh(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Takes a character code and returns its character; the mapping is by store name only, so
    /// these CLR types must agree with the store function's signature for the query to translate.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "CHR")]
    public static string Chr(int? value)
    {
      // As with every other body here, this is reached only on a direct call. The int? parameter
      // accepts a literal such as 65 as well as an int column, and inside a query either one is
      // passed to CHR as its single argument.
      throw GetException();
    }

    /// <summary>
    /// Returns Int16? rather than int?, so the result can be assigned to a short member. Both
    /// arguments are decimal?, and a double value does not convert implicitly to decimal?, so it
    /// needs an explicit cast to bind here.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "COMPARE_DECFLOAT")]
    public static Int16? CompareDecfloat(decimal? value1, decimal? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COS")]
    public static double? Cos(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COS")]
    public static double? Cos(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COS")]
    public static double? Cos(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COSH")]
    public static double? Cosh(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COSH")]
    public static double? Cosh(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COSH")]
    public static double? Cosh(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COT")]
    public static double? Cot(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COT")]
    public static double? Cot(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "COT")]
    public static double? Cot(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// The one-argument DAYNAME form sends no locale. The overload below adds locale_name as a
    /// string passed as the second store argument.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "DAYNAME")]
    public static string DayName(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DAYNAME")]
    public static string DayName(DateTime? value, string locale_name)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DAYOFWEEK")]
    public static int? DayOfWeek(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DAYOFWEEK_ISO")]
    public static int? DayOfWeekIso(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DAYOFYEAR")]
    public static int? DayOfYear(DateTime? value)
    {
      throw GetException();
    }

    /// <summary>
    /// DAYS is mapped to int?. An expression such as Days(end) - Days(start) written inside a query
    /// is translated as a whole, so the subtraction also happens in SQL.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "DAYS")]
    public static int? Days(DateTime? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Takes a string and returns decimal?. The format_string of the next overload is forwarded as
    /// the second store argument.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "DECFLOAT_FORMAT")]
    public static decimal? DecfloatFormat(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DECFLOAT_FORMAT")]
    public static decimal? DecfloatFormat(string value, string format_string)
    {
      throw GetException();
    }

    /// <summary>
    /// The one-argument decrypt form puts no password in the query, so the store function must get
    /// it from elsewhere. The two-argument overload below sends password as a second argument.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "DECRYPT_BIN")]
    public static byte[] DecryptBin(byte[] value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DECRYPT_BIN")]
    public static byte[] DecryptBin(byte[] value, string password)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DECRYPT_CHAR")]
    public static string DecryptChar(byte[] value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DECRYPT_CHAR")]
    public static string DecryptChar(byte[] value, string password)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DEGREES")]
    public static double? Degrees(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DEGREES")]
    public static double? Degrees(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DEGREES")]
    public static double? Degrees(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DIFFERENCE")]
    public static int? Difference(string value1, string value2)
    {
      throw GetException();
    }

    /// <summary>
    /// DIGITS has one overload per integer width, plus decimal. A byte column binds to the Int16?
    /// overload: byte converts implicitly to every listed type, and short converts to int, long and
    /// decimal but none of them converts back to short.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "DIGITS")]
    public static string Digits(Int16? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DIGITS")]
    public static string Digits(Int32? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DIGITS")]
    public static string Digits(Int64? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "DIGITS")]
    public static string Digits(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// ENCRYPT has three arities taking one, two and three strings. Each maps to the same store
    /// name, and only the argument count differs in the generated call.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "ENCRYPT")]
    public static byte[] Encrypt(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "ENCRYPT")]
    public static byte[] Encrypt(string value, string password)
    {
      throw GetException();
    }

    /// <summary>
    /// The hint is the third store argument. GetHint below takes the resulting byte array and
    /// returns that hint as a string.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "ENCRYPT")]
    public static byte[] Encrypt(string value, string password, string hint)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "EXP")]
    public static double? Exp(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "EXP")]
    public static double? Exp(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "EXP")]
    public static double? Exp(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Takes no arguments, so inside a query it translates to a bare GENERATE_UNIQUE() call. The
    /// byte[] return type receives the store's binary value.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "GENERATE_UNIQUE")]
    public static byte[] GenerateUnique()
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GETHINT")]
    public static string GetHint(byte[] value)
    {
      throw GetException();
    }

    /// <summary>
    /// GREATEST and LEAST each come in two- and three-argument forms for six numeric types, with
    /// all arguments of one type. Mixed arguments widen through overload resolution:
    /// Greatest(intColumn, longColumn) binds to the Int64? overload, because int? converts to long?
    /// but long? does not convert to int?, and long converts implicitly to float, double and
    /// decimal but not the reverse.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static Int16? Greatest(Int16? value1, Int16? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static Int16? Greatest(Int16? value1, Int16? value2, Int16? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static Int32? Greatest(Int32? value1, Int32? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static Int32? Greatest(Int32? value1, Int32? value2, Int32? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static Int64? Greatest(Int64? value1, Int64? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static Int64? Greatest(Int64? value1, Int64? value2, Int64? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static float? Greatest(float? value1, float? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static float? Greatest(float? value1, float? value2, float? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static double? Greatest(double? value1, double? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static double? Greatest(double? value1, double? value2, double? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static decimal? Greatest(decimal? value1, decimal? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "GREATEST")]
    public static decimal? Greatest(decimal? value1, decimal? value2, decimal? value3)
    {
      throw GetException();
    }

    /// <summary>
    /// HEX is mapped only for string input here. A byte array argument has no matching overload and
    /// will not compile.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "HEX")]
    public static string Hex(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "INITCAP")]
    public static string Initcap(string value)
    {
      throw GetException();
    }

    /// <summary>
    /// JULIAN_DAY returns int?. Because that return type is nullable, a NULL from the store becomes
    /// null rather than a materialization error.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "JULIAN_DAY")]
    public static int? JulianDay(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LAST_DAY")]
    public static DateTime? LastDay(DateTime? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Mirrors the GREATEST overload set. No overload takes more than three arguments, so four
    /// values need nested calls such as Least(Least(a, b, c), d), which translate to nested store
    /// calls.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static Int16? Least(Int16? value1, Int16? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static Int16? Least(Int16? value1, Int16? value2, Int16? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static Int32? Least(Int32? value1, Int32? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static Int32? Least(Int32? value1, Int32? value2, Int32? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static Int64? Least(Int64? value1, Int64? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static Int64? Least(Int64? value1, Int64? value2, Int64? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static float? Least(float? value1, float? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static float? Least(float? value1, float? value2, float? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static double? Least(double? value1, double? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static double? Least(double? value1, double? value2, double? value3)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static decimal? Least(decimal? value1, decimal? value2)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LEAST")]
    public static decimal? Least(decimal? value1, decimal? value2, decimal? value3)
    {
      throw GetException();
    }

    /// <summary>
    /// LN and LOG10 take float, double or decimal. An int column has no exact match; casting it to
    /// double? makes the double? overload the one chosen.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "LN")]
    public static double? Ln(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LN")]
    public static double? Ln(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LN")]
    public static double? Ln(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LOG10")]
    public static double? Log10(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LOG10")]
    public static double? Log10(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LOG10")]
    public static double? Log10(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// The locale_name of the second overload is forwarded as the store's second argument. The
    /// one-argument form sends only the string.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "LOWER")]
    public static string Lower(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LOWER")]
    public static string Lower(string value, string locale_name)
    {
      throw GetException();
    }

    /// <summary>
    /// LPAD has one-, two- and three-argument forms. length is int? and pad is a string, matching
    /// positions two and three of the store call.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "LPAD")]
    public static string Lpad(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LPAD")]
    public static string Lpad(string value, int? length)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LPAD")]
    public static string Lpad(string value, int? length, string pad)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LTRIM")]
    public static string Ltrim(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "LTRIM")]
    public static string Ltrim(string value, string trim)
    {
      throw GetException();
    }

    /// <summary>
    /// The whole DateTime? value is passed, and the int? result is the store's count of seconds
    /// since midnight for that value.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "MIDNIGHT_SECONDS")]
    public static int? MidnightSeconds(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "MONTHNAME")]
    public static string MonthName(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "MONTHNAME")]
    public static string MonthName(DateTime? value, string locale_name)
    {
      throw GetException();
    }

    /// <summary>
    /// Returns double? because the store result can be fractional. value1 and value2 are passed in
    /// that order, and swapping them changes the sign of the result.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "MONTHS_BETWEEN")]
    public static double? MonthsBetween(DateTime? value1, DateTime? value2)
    {
      throw GetException();
    }

    /// <summary>
    /// day_of_week is a string argument. The three-argument overload adds locale_name after it,
    /// matching the store's argument positions.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "NEXT_DAY")]
    public static DateTime? NextDay(DateTime? value, string day_of_week)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "NEXT_DAY")]
    public static DateTime? NextDay(DateTime? value, string day_of_week, string locale_name)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "QUARTER")]
    public static int? Quarter(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RADIANS")]
    public static double? Radians(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RADIANS")]
    public static double? Radians(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RADIANS")]
    public static double? Radians(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// The parameterless RAND maps to a call with no arguments. The int? overload below passes its
    /// value as the seed.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "RAND")]
    public static double? Rand()
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RAND")]
    public static double? Rand(int? value)
    {
      throw GetException();
    }

    /// <summary>
    /// count is int?, so a nullable int property can be passed directly. The store receives value
    /// and count in that order.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "REPEAT")]
    public static string Repeat(string value, int? count)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RPAD")]
    public static string Rpad(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RPAD")]
    public static string Rpad(string value, int? length)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RPAD")]
    public static string Rpad(string value, int? length, string pad)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RTRIM")]
    public static string Rtrim(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "RTRIM")]
    public static string Rtrim(string value, string trim)
    {
      throw GetException();
    }

    /// <summary>
    /// SIGN returns the same type as its argument, from SByte? through decimal?. A short column
    /// therefore yields Int16? rather than int?.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static SByte? Sign(SByte? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static Int16? Sign(Int16? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static Int32? Sign(Int32? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static Int64? Sign(Int64? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static float? Sign(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static double? Sign(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIGN")]
    public static decimal? Sign(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIN")]
    public static double? Sin(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIN")]
    public static double? Sin(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SIN")]
    public static double? Sin(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SINH")]
    public static double? Sinh(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SINH")]
    public static double? Sinh(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SINH")]
    public static double? Sinh(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// SOUNDEX yields a string code, while DIFFERENCE above compares two strings and returns int?.
    /// Both are translated to store calls.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "SOUNDEX")]
    public static string Soundex(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SPACE")]
    public static string Space(int? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Unlike the trigonometric functions, SQRT also has Int16?, Int32? and Int64? overloads. An
    /// int column therefore binds to Sqrt(Int32?) with no cast, and every form returns double?.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "SQRT")]
    public static double? Sqrt(Int16? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SQRT")]
    public static double? Sqrt(Int32? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SQRT")]
    public static double? Sqrt(Int64? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SQRT")]
    public static double? Sqrt(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SQRT")]
    public static double? Sqrt(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "SQRT")]
    public static double? Sqrt(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TAN")]
    public static double? Tan(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TAN")]
    public static double? Tan(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TAN")]
    public static double? Tan(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TANH")]
    public static double? Tanh(float? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TANH")]
    public static double? Tanh(double? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TANH")]
    public static double? Tanh(decimal? value)
    {
      throw GetException();
    }

    /// <summary>
    /// TIMESTAMP_FORMAT has five overloads: value alone, value with format_string, then one extra
    /// argument for precision or for locale_name, and finally one with both. The two three-argument
    /// forms differ only in the third parameter type, int? versus string. A null literal in that
    /// position is ambiguous between them, so it needs a cast such as (int?)null.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
    public static DateTime? TimestampFormat(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
    public static DateTime? TimestampFormat(string value, string format_string)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
    public static DateTime? TimestampFormat(string value, string format_string, int? precision)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
    public static DateTime? TimestampFormat(string value, string format_string, string locale_name)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TIMESTAMP_FORMAT")]
    public static DateTime? TimestampFormat(string value, string format_string, string locale_name, int? precision)
    {
      throw GetException();
    }

    /// <summary>
    /// to_string comes before from_string, in the same order as the store arguments. The
    /// four-argument form adds pad as the last argument.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "TRANSLATE")]
    public static string Translate(string value, string to_string, string from_string)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TRANSLATE")]
    public static string Translate(string value, string to_string, string from_string, string pad)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TRUNC_TIMESTAMP")]
    public static DateTime? TruncTimestamp(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TRUNC_TIMESTAMP")]
    public static DateTime? TruncTimestamp(string value, string format_string)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "TRUNC_TIMESTAMP")]
    public static DateTime? TruncTimestamp(string value, string format_string, string locale_name)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "UPPER")]
    public static string Upper(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "UPPER")]
    public static string Upper(string value, string locale_name)
    {
      throw GetException();
    }

    /// <summary>
    /// Takes a string and returns byte[], the opposite direction to VarcharFormatBit below, which
    /// takes byte[] and returns string. Each has an optional format_string.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "VARCHAR_BIT_FORMAT")]
    public static byte[] VarcharBitFormat(string value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "VARCHAR_BIT_FORMAT")]
    public static byte[] VarcharBitFormat(string value, string format_string)
    {
      throw GetException();
    }

    /// <summary>
    /// VARCHAR_FORMAT is overloaded on both DateTime? and decimal?. A DateTime property binds to
    /// the first group and a decimal property to the second, and locale_name is offered only for
    /// dates.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
    public static string VarcharFormat(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
    public static string VarcharFormat(DateTime? value, string format_string)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
    public static string VarcharFormat(DateTime? value, string format_string, string locale_name)
    {
      throw GetException();
    }

    /// <summary>
    /// An int or long column converts implicitly to decimal? but not to DateTime?, so it binds to
    /// this overload.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
    public static string VarcharFormat(decimal? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT")]
    public static string VarcharFormat(decimal? value, string format_string)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT_BIT")]
    public static string VarcharFormatBit(byte[] value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "VARCHAR_FORMAT_BIT")]
    public static string VarcharFormatBit(byte[] value, string format_string)
    {
      throw GetException();
    }

    /// <summary>
    /// WEEK and WEEK_ISO are separate store names with the same int? signature. Choosing one over
    /// the other changes only the function named in the SQL.
    /// </summary>
    [EdmFunction("Devart.Data.DB2", "WEEK")]
    public static int? Week(DateTime? value)
    {
      throw GetException();
    }

    [EdmFunction("Devart.Data.DB2", "WEEK_ISO")]
    public static int? WeekIso(DateTime? value)
    {
      throw GetException();
    }

    /// <summary>
    /// Builds a new exception on each call instead of sharing one instance. Each throw therefore
    /// gets its own stack trace, recorded where the public method throws it.
    /// </summary>
    private static NotSupportedException GetException()
    {
      // This is the message a caller sees when a mapped method runs outside a query, for example
      // after AsEnumerable or on a plain in-memory value.
      return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
    }
  }
}
