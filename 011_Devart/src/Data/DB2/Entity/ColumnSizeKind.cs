namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// Values start at 1, so default(ColumnSizeKind), which is 0, matches no member.
  /// </summary>
  internal enum ColumnSizeKind
  {
    Small = 1,
    Medium = 2,
    Large = 3,
    // The catalog flavours the database creator names: Modern (LUW, SYSCAT) is Small and
    // Legacy (z/OS, SYSIBM) is Large.
    Modern = Small,
    Legacy = Large,
  }
}
