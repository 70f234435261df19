/*
 * Defines string constants for canonical function names. Each value is spelled exactly like its
 * identifier, including case. Because they are const, they can serve as case labels in a switch
 * over function names.
 */
namespace Devart.Common.Entity
{
    /// <summary>
    /// A static holder with no state, so its members can be read from any thread at any time.
    /// </summary>
    internal static class CanonicalFunctionNames
    {
        public const string Edm = "Edm";
        public const string Abs = "Abs";
        /// <summary>
        /// The Add and Diff groups list the same nine units, from Years down to Nanoseconds. Each
        /// AddX here has a DiffX further down, for example AddMonths and DiffMonths.
        /// </summary>
        public const string AddDays = "AddDays";
        public const string AddHours = "AddHours";
        public const string AddMilliseconds = "AddMilliseconds";
        public const string AddMicroseconds = "AddMicroseconds";
        public const string AddMinutes = "AddMinutes";
        public const string AddMonths = "AddMonths";
        public const string AddNanoseconds = "AddNanoseconds";
        public const string AddSeconds = "AddSeconds";
        public const string AddYears = "AddYears";
        public const string BitwiseAnd = "BitwiseAnd";
        public const string BitwiseNot = "BitwiseNot";
        public const string BitwiseOr = "BitwiseOr";
        public const string BitwiseXor = "BitwiseXor";
        public const string Ceiling = "Ceiling";
        public const string Concat = "Concat";
        public const string Contains = "Contains";
        public const string CreateDateTime = "CreateDateTime";
        public const string CreateDateTimeOffset = "CreateDateTimeOffset";
        public const string CreateTime = "CreateTime";
        public const string CurrentDateTime = "CurrentDateTime";
        public const string CurrentUtcDateTime = "CurrentUtcDateTime";
        public const string CurrentDateTimeOffset = "CurrentDateTimeOffset";
        public const string Day = "Day";
        public const string DayOfYear = "DayOfYear";
        public const string DiffDays = "DiffDays";
        public const string DiffHours = "DiffHours";
        public const string DiffMicroseconds = "DiffMicroseconds";
        public const string DiffMilliseconds = "DiffMilliseconds";
        public const string DiffMinutes = "DiffMinutes";
        public const string DiffMonths = "DiffMonths";
        public const string DiffNanoseconds = "DiffNanoseconds";
        public const string DiffSeconds = "DiffSeconds";
        public const string DiffYears = "DiffYears";
        public const string EndsWith = "EndsWith";
        /// <summary>
        /// The value is "StringEquals", not "Equals", so a lookup by the bare word Equals will not
        /// find it.
        /// </summary>
        public const string StringEquals = "StringEquals";
        public const string Floor = "Floor";
        public const string GetTotalOffsetMinutes = "GetTotalOffsetMinutes";
        public const string Hour = "Hour";
        public const string IndexOf = "IndexOf";
        public const string Left = "Left";
        public const string Length = "Length";
        /// <summary>
        /// LTrim and RTrim keep a capital T, so an ordinal comparison against "Ltrim" fails.
        /// </summary>
        public const string LTrim = "LTrim";
        public const string Millisecond = "Millisecond";
        public const string Minute = "Minute";
        public const string Month = "Month";
        public const string NewGuid = "NewGuid";
        public const string Power = "Power";
        public const string Replace = "Replace";
        public const string Reverse = "Reverse";
        public const string Round = "Round";
        public const string RTrim = "RTrim";
        public const string Right = "Right";
        public const string Second = "Second";
        public const string Substring = "Substring";
        public const string ToLower = "ToLower";
        public const string ToUpper = "ToUpper";
        public const string Trim = "Trim";
        public const string Truncate = "Truncate";
        /// <summary>
        /// Truncate and TruncateTime are separate names, and a prefix test on "Truncate" matches
        /// both.
        /// </summary>
        public const string TruncateTime = "TruncateTime";
        public const string StartsWith = "StartsWith";
        public const string Year = "Year";
    }
}
