/*
 * IdentityValue returns its input unchanged, and GetSpatialReferenceId maps null or DBNull to SRID
 * 0 and delegates other values to EntitySpatialServices.
 */
using System;

namespace Devart.Common.Entity {

  internal static class SpatialValueHelpers {

    internal static object IdentityValue(object value) {
      return value;
    }

    internal static int GetSpatialReferenceId(object value) {
      if (value == null || value == (object)DBNull.Value)
        return 0;
      return EntitySpatialServices.Default.GetSridFromProviderValue(value);
    }
  }
}
