/*
 * Collects string names for spatial functions, SQL Server specific functions, string conditions
 * and a set of CLR members. They are grouped into static classes of const fields with no behaviour
 * of their own. Each member is a compile-time constant, so every reference to it is replaced by
 * its value, and changing a value changes each such use on the next build. The values differ in
 * shape: spatial and condition names are PascalCase, SQL Server names are upper case after a fixed
 * prefix, and several CLR names carry a type qualifier.
 */
namespace Devart.Common.Entity
{
  /// <summary>
  /// Spatial names come in regular families. Geometry and Geography each have a FromBinary,
  /// FromText and FromGml constructor name, then FromBinary and FromText pairs for Point, Line,
  /// Polygon, MultiPoint, MultiLine, MultiPolygon and Collection. Accessor, predicate and operation
  /// names follow those.
  /// </summary>
  internal static class SpatialFunctionNames
  {
    public const string AsText = "AsText";
    public const string AsBinary = "AsBinary";
    public const string AsGml = "AsGml";
    public const string GeometryFromBinary = "GeometryFromBinary";
    public const string GeometryFromText = "GeometryFromText";
    public const string GeometryFromGml = "GeometryFromGml";
    /// <summary>
    /// Typed constructors have only Binary and Text variants; no Gml name exists below the untyped
    /// GeometryFromGml, and the Geography side has the same shape.
    /// </summary>
    public const string GeometryPointFromBinary = "GeometryPointFromBinary";
    public const string GeometryPointFromText = "GeometryPointFromText";
    public const string GeometryLineFromBinary = "GeometryLineFromBinary";
    public const string GeometryLineFromText = "GeometryLineFromText";
    public const string GeometryPolygonFromBinary = "GeometryPolygonFromBinary";
    public const string GeometryPolygonFromText = "GeometryPolygonFromText";
    public const string GeometryMultiPointFromBinary = "GeometryMultiPointFromBinary";
    public const string GeometryMultiPointFromText = "GeometryMultiPointFromText";
    public const string GeometryMultiLineFromBinary = "GeometryMultiLineFromBinary";
    public const string GeometryMultiLineFromText = "GeometryMultiLineFromText";
    public const string GeometryMultiPolygonFromBinary = "GeometryMultiPolygonFromBinary";
    public const string GeometryMultiPolygonFromText = "GeometryMultiPolygonFromText";
    public const string GeometryCollectionFromBinary = "GeometryCollectionFromBinary";
    public const string GeometryCollectionFromText = "GeometryCollectionFromText";
    public const string GeographyFromBinary = "GeographyFromBinary";
    public const string GeographyFromText = "GeographyFromText";
    public const string GeographyFromGml = "GeographyFromGml";
    public const string GeographyPointFromBinary = "GeographyPointFromBinary";
    public const string GeographyPointFromText = "GeographyPointFromText";
    public const string GeographyLineFromBinary = "GeographyLineFromBinary";
    public const string GeographyLineFromText = "GeographyLineFromText";
    public const string GeographyPolygonFromBinary = "GeographyPolygonFromBinary";
    public const string GeographyPolygonFromText = "GeographyPolygonFromText";
    public const string GeographyMultiPointFromBinary = "GeographyMultiPointFromBinary";
    public const string GeographyMultiPointFromText = "GeographyMultiPointFromText";
    public const string GeographyMultiLineFromBinary = "GeographyMultiLineFromBinary";
    public const string GeographyMultiLineFromText = "GeographyMultiLineFromText";
    public const string GeographyMultiPolygonFromBinary = "GeographyMultiPolygonFromBinary";
    public const string GeographyMultiPolygonFromText = "GeographyMultiPolygonFromText";
    public const string GeographyCollectionFromBinary = "GeographyCollectionFromBinary";
    public const string GeographyCollectionFromText = "GeographyCollectionFromText";
    /// <summary>
    /// From here on no name carries a Geometry or Geography prefix, unlike the constructor names
    /// above; IsValidGeometry and IsSimpleGeometry are the only ones that mention a family at all.
    /// </summary>
    public const string CoordinateSystemId = "CoordinateSystemId";
    public const string SpatialTypeName = "SpatialTypeName";
    public const string SpatialDimension = "SpatialDimension";
    public const string XCoordinate = "XCoordinate";
    public const string YCoordinate = "YCoordinate";
    public const string Measure = "Measure";
    public const string Elevation = "Elevation";
    public const string Latitude = "Latitude";
    public const string Longitude = "Longitude";
    public const string IsValidGeometry = "IsValidGeometry";
    public const string IsSimpleGeometry = "IsSimpleGeometry";
    public const string IsClosedSpatial = "IsClosedSpatial";
    public const string IsEmptySpatial = "IsEmptySpatial";
    public const string IsRing = "IsRing";
    public const string Area = "Area";
    public const string Distance = "Distance";
    public const string SpatialLength = "SpatialLength";
    public const string SpatialEnvelope = "SpatialEnvelope";
    public const string SpatialElementAt = "SpatialElementAt";
    public const string SpatialElementCount = "SpatialElementCount";
    public const string PointAt = "PointAt";
    public const string PointCount = "PointCount";
    public const string StartPoint = "StartPoint";
    public const string EndPoint = "EndPoint";
    public const string Centroid = "Centroid";
    public const string PointOnSurface = "PointOnSurface";
    public const string SpatialBuffer = "SpatialBuffer";
    public const string SpatialConvexHull = "SpatialConvexHull";
    public const string SpatialBoundary = "SpatialBoundary";
    public const string ExteriorRing = "ExteriorRing";
    public const string InteriorRingCount = "InteriorRingCount";
    public const string InteriorRingAt = "InteriorRingAt";
    /// <summary>
    /// SpatialIntersection and SpatialIntersects are separate constants whose values differ only in
    /// their last letters, so using one in place of the other still compiles to a valid name.
    /// </summary>
    public const string SpatialIntersection = "SpatialIntersection";
    public const string SpatialIntersects = "SpatialIntersects";
    public const string SpatialUnion = "SpatialUnion";
    public const string SpatialDifference = "SpatialDifference";
    public const string SpatialSymmetricDifference = "SpatialSymmetricDifference";
    public const string SpatialEquals = "SpatialEquals";
    public const string SpatialDisjoint = "SpatialDisjoint";
    public const string SpatialContains = "SpatialContains";
    public const string SpatialRelate = "SpatialRelate";
    public const string SpatialTouches = "SpatialTouches";
    public const string SpatialCrosses = "SpatialCrosses";
    public const string SpatialOverlaps = "SpatialOverlaps";
    public const string SpatialWithin = "SpatialWithin";
    /// <summary>
    /// AsExtendedText and SpatialFromExtendedText form the one pair whose constructor-side name
    /// starts with Spatial rather than Geometry or Geography.
    /// </summary>
    public const string AsExtendedText = "AsExtendedText";
    public const string SpatialFromExtendedText = "SpatialFromExtendedText";

  }

  /// <summary>
  /// Every function constant here is SqlServerFunctionPrefix followed by an upper-case name; for
  /// example, SqlServerAcos is "SqlServer_" plus "ACOS". SqlServerPrefix is the same text without
  /// the underscore.
  /// </summary>
  internal static class SqlServerFunctionNames
  {
    public const string SqlServerPrefix = "SqlServer";
    public const string SqlServerFunctionPrefix = "SqlServer_";

    public const string SqlServerAcos = "SqlServer_ACOS";

    public const string SqlServerAscii = "SqlServer_ASCII";

    public const string SqlServerAsin = "SqlServer_ASIN";

    public const string SqlServerAtan = "SqlServer_ATAN";

    public const string SqlServerAtn2 = "SqlServer_ATN2";

    public const string SqlServerChar = "SqlServer_CHAR";

    public const string SqlServerCos = "SqlServer_COS";

    /// <summary>
    /// The part after the prefix can itself contain an underscore. Splitting SqlServer_CURRENT_USER
    /// at the first underscore gives SqlServer and CURRENT_USER, while splitting at the last gives
    /// SqlServer_CURRENT and USER.
    /// </summary>
    public const string SqlServerCurrentUser = "SqlServer_CURRENT_USER";

    public const string SqlServerDatalength = "SqlServer_DATALENGTH";

    public const string SqlServerDatepart = "SqlServer_DATEPART";

    public const string SqlServerExp = "SqlServer_EXP";


    public const string SqlServerRand = "SqlServer_RAND";

    public const string SqlServerSign = "SqlServer_SIGN";

    public const string SqlServerSin = "SqlServer_SIN";

    public const string SqlServerSoundex = "SqlServer_SOUNDEX";

    public const string SqlServerSqrt = "SqlServer_SQRT";

    public const string SqlServerStr = "SqlServer_STR";

    public const string SqlServerTan = "SqlServer_TAN";
  }

  /// <summary>
  /// Three condition names, each with a value equal to its constant's own name.
  /// </summary>
  internal static class StringConditionNames
  {
    public const string ContainsCondition = "ContainsCondition";


    public const string EndsWithCondition = "EndsWithCondition";

    public const string StartsWithCondition = "StartsWithCondition";
  }

  /// <summary>
  /// Nested classes group member names by the CLR type they belong to. Some values are bare member
  /// names (DayOfWeek, Sqrt) and some are qualified as Type.Member (Math.Max, IPAddress.Parse,
  /// Dictionary.Count). Text compared against them has to be in the same form each constant uses.
  /// </summary>
  internal static class ClrMemberNames
  {
    internal static class StringMethodNames
    {
      public const string IsNullOrWhiteSpace = "IsNullOrWhiteSpace";
    }


    internal static class DateTimeNames
    {
      public const string DayOfWeek = "DayOfWeek";

      public const string Ticks = "Ticks";
     

      public const string Today = "Today";
    }

    internal static class MathMethodNames
    {
      /// <summary>
      /// Only Max and Min carry the Math. qualifier in this class; every other value is the bare
      /// method name.
      /// </summary>
      public const string MathMax = "Math.Max";

      public const string MathMin = "Math.Min";
     

      public const string Sqrt = "Sqrt";



      public const string Log = "Log";



      public const string Log2 = "Log2";


      public const string Log10 = "Log10";



      public const string Sin = "Sin";

      public const string Cos = "Cos";


      public const string Tan = "Tan";
      

      public const string Asin = "Asin";


      public const string Acos = "Acos";



      public const string Atan = "Atan";



      public const string Atan2 = "Atan2";

      public const string SinH = "SinH";

      public const string CosH = "CosH";



      public const string TanH = "TanH";
    }

    internal static class IpAddressNames
    {
      public const string IpAddressParse = "IPAddress.Parse";
    }

    internal static class PhysicalAddressNames
    {
      public const string PhysicalAddressParse = "PhysicalAddress.Parse";
    }

    internal static class DictionaryNames
    {
      /// <summary>
      /// All six values share the Dictionary. qualifier and differ only in the member part.
      /// </summary>
      public const string DictionaryAddRange = "Dictionary.AddRange";

      public const string DictionaryContains = "Dictionary.Contains";

      public const string DictionaryContainsKey = "Dictionary.ContainsKey";

      public const string DictionaryCount = "Dictionary.Count";

      public const string DictionaryGetItem = "Dictionary.GetItem";

      public const string DictionaryIsEmpty = "Dictionary.IsEmpty";
    }
  }
}
