/*
 * A mutable set of spatial defaults: a default SRID for geometry and one for geography, a flag for
 * each that forces its default, and a precision-model value. The configuration section writes
 * these and ExtendedWktParser reads them, through the object ProviderRegistry.GetSpatialSettings()
 * returns.
 */
namespace Devart.Common.Entity
{
  internal class SpatialSettings
  {
    public SpatialSettings()
    {
      // The geometry default starts at 0 and the geography default at 4326. The two flags are not
      // set, so they start false and the parser reads the SRID from the text until configuration
      // turns them on.
      this.SetGeometryDefaultSrid(0);
      this.SetGeographyDefaultSrid(4326);
      // Nothing in this class reads the precision model; it is only stored and returned.
      this.SetPrecisionModel(0d);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetGeometryDefaultSrid()
    {
      return this.geometryDefaultSrid;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetGeometryDefaultSrid(int value)
    {
      this.geometryDefaultSrid = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GetGeographyDefaultSrid()
    {
      return this.geographyDefaultSrid;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetGeographyDefaultSrid(int value)
    {
      this.geographyDefaultSrid = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetAlwaysUseGeometryDefaultSrid()
    {
      return this.alwaysUseGeometryDefaultSrid;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetAlwaysUseGeometryDefaultSrid(bool value)
    {
      this.alwaysUseGeometryDefaultSrid = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetAlwaysUseGeographyDefaultSrid()
    {
      return this.alwaysUseGeographyDefaultSrid;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetAlwaysUseGeographyDefaultSrid(bool value)
    {
      this.alwaysUseGeographyDefaultSrid = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double GetPrecisionModel()
    {
      return this.precisionModel;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetPrecisionModel(double value)
    {
      this.precisionModel = value;
    }

    private int geometryDefaultSrid;
    private int geographyDefaultSrid;
    private bool alwaysUseGeometryDefaultSrid;
    private bool alwaysUseGeographyDefaultSrid;
    private double precisionModel;
  }
}
