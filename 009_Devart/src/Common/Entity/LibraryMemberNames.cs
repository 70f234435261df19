/*
 * Groups library member name constants into nested static classes by owning type. Some values
 * carry a type prefix and some do not. "Math.Max" and "Dictionary.Count" are qualified, while
 * "Sqrt" and "DayOfWeek" are bare, so compare against the full value rather than the identifier.
 */
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal static class LibraryMemberNames
  {
    internal static class DateTimeMembers
    {
      public const string DayOfWeek = "DayOfWeek";
      public const string Ticks = "Ticks";
      public const string Today = "Today";
    }

    internal static class IpAddressMembers
    {
      public const string IpAddressParse = "IPAddress.Parse";
    }

    internal static class DictionaryMembers
    {
      public const string AddRange = "Dictionary.AddRange";
      public const string Contains = "Dictionary.Contains";
      public const string ContainsKey = "Dictionary.ContainsKey";
      public const string Count = "Dictionary.Count";
      public const string GetItem = "Dictionary.GetItem";
      public const string IsEmpty = "Dictionary.IsEmpty";
    }

    internal static class PhysicalAddressMembers
    {
      public const string PhysicalAddressParse = "PhysicalAddress.Parse";
    }

    internal static class MathMembers
    {
      /// <summary>
      /// Because Math.Max and Math.Min are qualified, they never equal AggregateFunctionNames.Max
      /// or Min, whose values are "Max" and "Min".
      /// </summary>
      public const string Max = "Math.Max";
      public const string Min = "Math.Min";
      public const string Sqrt = "Sqrt";
      public const string Log = "Log";
      /// <summary>
      /// Log, Log2 and Log10 are distinct strings, and a prefix test on "Log" matches all three.
      /// </summary>
      public const string Log2 = "Log2";
      public const string Log10 = "Log10";
      public const string Sin = "Sin";
      public const string Cos = "Cos";
      public const string Tan = "Tan";
      public const string Asin = "Asin";
      public const string Acos = "Acos";
      public const string Atan = "Atan";
      public const string Atan2 = "Atan2";
      /// <summary>
      /// SinH, CosH and TanH keep a capital H, so an ordinal match against "Sinh" fails.
      /// </summary>
      public const string SinH = "SinH";
      public const string CosH = "CosH";
      public const string TanH = "TanH";
    }

    internal static class StringMembers
    {
      public const string IsNullOrWhiteSpace = "IsNullOrWhiteSpace";
    }
  }
}
