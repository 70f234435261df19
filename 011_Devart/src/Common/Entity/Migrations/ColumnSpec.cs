/*
 * Holds one column's migration description, meaning its name, CLR and primitive type, database
 * type, nullability, length, default, computed SQL, identity and annotations, as plain mutable
 * state. Each Get/Set method forwards to the matching property, so both ways of access read and
 * write the same fields. TypeKind and PrimitiveTypeKind share one field. FixedLength can only be
 * set inside the class, and the class sets it only to false.
 */
namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Collections.Generic;
  using Microsoft.EntityFrameworkCore.Infrastructure;

  internal class ColumnSpec
  {
    private string name;
    private Type type;
    private PrimitiveTypeKind typeKind;
    private string dbType;
    /// <summary>
    /// Nullable and isIdentity are tri-state: null means the column description leaves the setting
    /// unspecified.
    /// </summary>
    private bool? nullable;
    /// <summary>
    /// Never assigned in the constructor, so a new spec reads as non-Unicode until Unicode is set.
    /// </summary>
    private bool unicode;
    private bool fixedLength;
    private int? maxLength;
    private object defaultValue;
    private string defaultSQL;
    private string computedColumnSQL;
    private bool? isIdentity;
    private IEnumerable<Annotation> annotations;

    public ColumnSpec()
    {
      // The setter is private and this is its only call, so FixedLength reads false for every
      // instance.
      FixedLength = false;
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public Type Type
    {
      get { return type; }
      set { type = value; }
    }

    public PrimitiveTypeKind TypeKind
    {
      get { return typeKind; }
      set { typeKind = value; }
    }

    public string DbType
    {
      get { return dbType; }
      set { dbType = value; }
    }

    public bool? Nullable
    {
      get { return nullable; }
      set { nullable = value; }
    }

    public bool Unicode
    {
      get { return unicode; }
      set { unicode = value; }
    }

    public bool FixedLength
    {
      get { return fixedLength; }
      private set { fixedLength = value; }
    }

    public int? MaxLength
    {
      get { return maxLength; }
      set { maxLength = value; }
    }

    public object DefaultValue
    {
      get { return defaultValue; }
      set { defaultValue = value; }
    }

    public string DefaultSQL
    {
      get { return defaultSQL; }
      set { defaultSQL = value; }
    }

    public string ComputedColumnSQL
    {
      get { return computedColumnSQL; }
      set { computedColumnSQL = value; }
    }

    public bool? IsIdentity
    {
      get { return isIdentity; }
      set { isIdentity = value; }
    }

    public IEnumerable<Annotation> Annotations
    {
      get { return annotations; }
      set { annotations = value; }
    }
  

    /// <summary>
    /// Aliases TypeKind: both properties read and write the typeKind field, so setting one changes
    /// the other.
    /// </summary>
    public PrimitiveTypeKind PrimitiveTypeKind
    {
      get { return typeKind; }
      set { typeKind = value; }
    }

    // The accessors the migrations builder and the type mapper use; GetIsIdentity() reads an
    // unspecified identity as false.
    public string GetName() { return this.Name; }
    public void SetName(string value) { this.Name = value; }
    public void SetType(Type value) { this.Type = value; }
    public void SetTypeKind(PrimitiveTypeKind value) { this.TypeKind = value; }
    public void SetNullable(bool? value) { this.Nullable = value; }
    public void SetMaxLength(int? value) { this.MaxLength = value; }
    public void SetDefaultValue(object value) { this.DefaultValue = value; }
    public void SetAnnotations(IEnumerable<Annotation> value) { this.Annotations = value; }
    public void SetDbType(string value) { this.DbType = value; }
    /// <summary>
    /// Takes a non-nullable bool, so once this is called IsIdentity can no longer be null through
    /// this method.
    /// </summary>
    public void SetIsIdentity(bool value) { this.IsIdentity = value; }
    public Type GetClrType() { return this.Type; }
    public void SetDefaultSql(string value) { this.DefaultSQL = value; }
    public PrimitiveTypeKind GetTypeKind() { return this.TypeKind; }
    public void SetComputedColumnSql(string value) { this.ComputedColumnSQL = value; }
    public string GetDbType() { return this.DbType; }
    public bool? GetNullable() { return this.Nullable; }
    public bool GetIsIdentity() { return this.IsIdentity ?? false; }
    public string GetComputedColumnSql() { return this.ComputedColumnSQL; }
    public int? GetMaxLength() { return this.MaxLength; }
    public object GetDefaultValue() { return this.DefaultValue; }
    public string GetDefaultSql() { return this.DefaultSQL; }
    public IEnumerable<Annotation> GetAnnotations() { return this.Annotations; }
  }

}
