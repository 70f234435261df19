/*
 * Public enumerations for DB2 entity configuration; of these, only QueryOptimizations is a flags
 * type.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
  public enum DeleteDatabaseBehaviour
  {
    ModelObjectsOnly = 0,
    AllSchemaObjects = 1,
    Schema = 2,
  }

  public enum InsertNullBehaviour
  {
    InsertNull = 0,
    InsertDefaultOrNull = 1,
    InsertDefaultOrOmit = 2,
    Omit = 3,
  }

  public enum NumericIdentityBehavior
  {
    GeneratedAlwaysAsIdentity = 0,
    GeneratedByDefaultAsIdentity = 1,
    None = 2,
  }

  /// <summary>
  /// Default and SubQueryElimination are both 1, so the two cannot be told apart at runtime.
  /// EditorBrowsable Never hides the type from IntelliSense listings.
  /// </summary>
  [System.Flags]
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public enum QueryOptimizations
  {
    None = 0,
    SubQueryElimination = 1,
    Default = 1,
  }
}
