/*
 * Two abstract spatial-service bases that pass spatial values to the database as strings. The WKT
 * base fixes DbType.String, requires SQL transformation, names the EDM functions for converting to
 * and from plain text, and accepts only string provider values. The EWKT subclass adds the
 * extended-text function names and strips an optional SRID prefix when converting a value for the
 * database.
 */
using System;
using System.Data;
using System.ComponentModel;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provides the base-class for the common Well-Known Text (WKT) and the
  /// Extended Well-Known Text (EWKT) spatial services.
  /// Users are not supposed to create custom spatial services from this class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityWktSpatialServices : EntitySpatialServices
  {
    internal override string SpatialServiceName
    {
      get { return "Well-Known Text (WKT) spatial service"; }
    }

    internal override bool SqlTransformationNeeded { get { return true; } }

    internal override string FromProviderValueAsSimpleValueEdmFunction
    {
      get { return "AsText"; }
    }

    internal override string SimpleValueToProviderValueEdmFunction
    {
      get { return "GeometryFromText"; }
    }

    internal override DbType DbType
    {
      get { return DbType.String; }
    }

    internal override bool UseWkbComparison
    {
      get { return false; }
    }

    internal override SridHandling SridValueHandling
    {
      get { return SridHandling.c; }
    }

    /// <summary>
    /// Accepting only strings matches the DbType reported above; any other provider value type
    /// returns false.
    /// </summary>
    protected override bool ProviderValueTypeSupported(object providerValue)
    {
      return providerValue is string;
    }
  }

  /// <summary> Extended Well-Known text spatial services</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityExtendedWktSpatialServices : EntityWktSpatialServices
  {
    internal override string SpatialServiceName
    {
      get { return "Extended Well-Known Text (EWKT) spatial service"; }
    }

    internal override string FromProviderValueAsSimpleValueEdmFunction
    {
      get { return "AsText"; }
    }

    internal override string FromProviderValueAsExtendedValueEdmFunction
    {
      get { return "AsExtendedText"; }
    }

    internal override string ExtendedValueToProviderValueEdmFunction
    {
      get { return "SpatialFromExtendedText"; }
    }

    internal override SridHandling SridValueHandling
    {
      get { return SridHandling.b; }
    }

    protected internal override object ConvertToDbValue(object spatialValue)
    {
      // Null passes through unchanged, before any type check.
      if (spatialValue == null)
        return null;

      CheckProviderValueType(spatialValue);
      // ExtractWkt makes the prefix optional: "SRID=4326;POINT(1 2)" becomes "POINT(1 2)", and
      // text without a prefix is returned whole.
      return ExtendedWktParser.ExtractWkt((string)spatialValue);
    }
  }
}
