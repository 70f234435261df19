/*
 * Splits Extended Well-Known Text of the form "SRID=<digits>;<wkt>" into an SRID and the WKT body;
 * Format builds that form back. The public readers call Parse unless a forced default SRID
 * applies. Parse's flags choose whether the WKT is returned, whether a missing prefix is allowed,
 * and which SRID to use in that case. ProviderRegistry's spatial settings supply those flags and
 * defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.Extensions.DependencyInjection;

namespace Devart.Common.Entity
{
  internal static class ExtendedWktParser
  {
    private const string SridPrefix = "SRID=";

    public static int GetGeographySrid(string ewktValue)
    {
      // With the flag set, the text is only checked for emptiness and its own SRID is ignored, so
      // "SRID=3857;POINT(0 0)" yields the configured geography default.
      if (ProviderRegistry.GetSpatialSettings().GetAlwaysUseGeographyDefaultSrid())
      {
        ExtendedWktParser.EnsureNotEmpty(ewktValue);
        return ProviderRegistry.GetSpatialSettings().GetGeographyDefaultSrid();
      }

      int srid;
      string wkt;
      ExtendedWktParser.Parse(ewktValue, out srid, out wkt, false, false, -1);
      return srid;
    }

    public static int GetGeometrySrid(string ewktValue)
    {
      if (ProviderRegistry.GetSpatialSettings().GetAlwaysUseGeometryDefaultSrid())
      {
        ExtendedWktParser.EnsureNotEmpty(ewktValue);
        return ProviderRegistry.GetSpatialSettings().GetGeometryDefaultSrid();
      }

      int srid;
      string wkt;
      ExtendedWktParser.Parse(ewktValue, out srid, out wkt, false, false, -1);
      return srid;
    }

    public static string ExtractWkt(string ewktValue)
    {
      int srid;
      string wkt;
      ExtendedWktParser.Parse(ewktValue, out srid, out wkt, true, true, -1);
      return wkt;
    }

    public static void ParseGeography(string ewktValue, out int srid, out string wkt)
    {
      // A missing prefix is allowed only when the always-use flag is set, and then yields the
      // default SRID; a prefix that is present still supplies its own SRID.
      ExtendedWktParser.Parse(ewktValue, out srid, out wkt, true, ProviderRegistry.GetSpatialSettings().GetAlwaysUseGeographyDefaultSrid(), ProviderRegistry.GetSpatialSettings().GetGeographyDefaultSrid());
    }

    public static void ParseGeometry(string ewktValue, out int srid, out string wkt)
    {
      ExtendedWktParser.Parse(ewktValue, out srid, out wkt, true, ProviderRegistry.GetSpatialSettings().GetAlwaysUseGeometryDefaultSrid(), ProviderRegistry.GetSpatialSettings().GetGeometryDefaultSrid());
    }

    private static void Parse(string ewktValue, out int srid, out string wkt, bool extractWkt, bool srid_optional,
      int sourceNoSridDefaultSrid)
    {
      ExtendedWktParser.EnsureNotEmpty(ewktValue);
      // Checked first so Substring(0, 5) cannot run past the end; strings under five characters
      // are rejected even when the prefix is optional.
      if (ewktValue.Length < ExtendedWktParser.SridPrefix.Length)
        throw ExtendedWktParser.InvalidValue(ewktValue);

      bool noExtendedInfo = false;
      if (ewktValue.Substring(0, 5).ToUpperInvariant() != ExtendedWktParser.SridPrefix)
      {
        if (srid_optional)
          noExtendedInfo = true;
        else
          throw ExtendedWktParser.InvalidValue(ewktValue);
      }

      // With no prefix, index stays -1, so the WKT below starts at position 0 and the whole string
      // is returned.
      int index = -1;

      if (noExtendedInfo)
      {
        srid = sourceNoSridDefaultSrid;
      }
      else
      {
        index = ExtendedWktParser.SridPrefix.Length;
        StringBuilder sridBuilder = new StringBuilder(8);
        // For "SRID=4326;POINT(1 2)", the digits at positions 5 to 8 give 4326, the ';' at 9 ends
        // the loop, and the WKT starts at 10. "SRID=4326" has no ';', so the loop ends at its
        // length and the WKT is empty.
        for (; index < ewktValue.Length; index++)
        {
          char c = ewktValue[index];
          if (Char.IsDigit(c))
            sridBuilder.Append(c);
          else if (c == ';')
            break;
          else
            throw ExtendedWktParser.InvalidValue(ewktValue);
        }
        if (sridBuilder.Length == 0)
          throw ExtendedWktParser.InvalidValue(ewktValue);

        srid = Convert.ToInt32(sridBuilder.ToString());
      }

      if (extractWkt)
      {
        int wktStartIndex = index + 1;
        wkt = wktStartIndex < ewktValue.Length ? ewktValue.Substring(wktStartIndex) : String.Empty;
      }
      else
        wkt = null;
    }

    internal static string Format(int srid, string wkt)
    {
      return "SRID=" + srid.ToString(CultureInfo.InvariantCulture) + ";" + wkt;
    }


    private static void EnsureNotEmpty(string ewktValue)
    {
      if (String.IsNullOrEmpty(ewktValue))
        throw new InvalidOperationException("Null or empty Extended Well-Known Text (EWKT) value.");
    }

    /// <summary>
    /// Returned rather than thrown, so callers write throw InvalidValue(...). That lets the
    /// compiler see the path ends, and the out parameters need no assignment on it.
    /// </summary>
    private static Exception InvalidValue(string ewktValue)
    {
      return new InvalidOperationException(
        String.Format("Invalid Extended Well-Known Text (EWKT) value '{0}'.", ewktValue));
    }
  }
}
