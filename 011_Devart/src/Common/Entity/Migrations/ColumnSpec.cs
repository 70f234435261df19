namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Collections.Generic;
  using Microsoft.EntityFrameworkCore.Infrastructure;

  /// <summary>
  /// Mutable description of one column used while building migrations; null Nullable or IsIdentity
  /// means not specified.
  /// </summary>
  internal class ColumnSpec
  {
    private string name;
    private Type type;
    private PrimitiveTypeKind typeKind;
    private string dbType;
    private bool? nullable;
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
      // FixedLength starts false and has a private setter, so callers cannot change it.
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
  

    public PrimitiveTypeKind PrimitiveTypeKind
    {
      get { return typeKind; }
      set { typeKind = value; }
    }

    // The short names the migrations builder and the type mapper use. tb sets by argument type
    // and tb() reads the name; the others:
    // b(string) store type, b(bool) identity, b() CLR type; c(string) default SQL, c() kind;
    // d(string) computed SQL, d() store type; e() nullable; f() identity; g() computed SQL;
    // h() maximum length; i() default value; j() default SQL; k() CLR type; m() annotations.
    public string tb() { return this.Name; }
    public void tb(string value) { this.Name = value; }
    public void tb(Type value) { this.Type = value; }
    public void tb(PrimitiveTypeKind value) { this.TypeKind = value; }
    public void tb(bool? value) { this.Nullable = value; }
    public void tb(int? value) { this.MaxLength = value; }
    public void tb(object value) { this.DefaultValue = value; }
    public void tb(IEnumerable<Annotation> value) { this.Annotations = value; }
    public void b(string value) { this.DbType = value; }
    public void b(bool value) { this.IsIdentity = value; }
    public Type b() { return this.Type; }
    public void c(string value) { this.DefaultSQL = value; }
    public PrimitiveTypeKind c() { return this.TypeKind; }
    public void d(string value) { this.ComputedColumnSQL = value; }
    public string d() { return this.DbType; }
    public bool? e() { return this.Nullable; }
    public bool f() { return this.IsIdentity ?? false; }
    public string g() { return this.ComputedColumnSQL; }
    public int? h() { return this.MaxLength; }
    public object i() { return this.DefaultValue; }
    public string j() { return this.DefaultSQL; }
    public Type k() { return this.Type; }
    public IEnumerable<Annotation> m() { return this.Annotations; }
  }

}
