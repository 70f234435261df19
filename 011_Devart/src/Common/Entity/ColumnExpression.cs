/*
 * Represents a table column as a SQL expression node whose type details come from a DB2 type
 * mapping. Create finds the mapping for a CLR type, and the constructor copies the mapping's
 * primitive kind and length into the node's own fields. Db2ExpressionVisitor receives the node
 * through VisitColumn, and printing writes its alias-qualified name.
 */
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Linq.Expressions;
using System.Text;

namespace Devart.Common.Entity
{
	internal class ColumnExpression : SqlExpression, IParameterDescriptor
	{
		private PrimitiveTypeKind primitiveKind;

		private int length;

		/// <summary>
		/// Nothing in this class sets it except SetNullable, so it stays false until that is
		/// called.
		/// </summary>
		private bool nullable;

		private string name;

		private string tableAlias;

		/// <summary>
		/// The first argument is stored as the column name. A null table leaves the alias null, so
		/// GetQualifiedName prints the bare name.
		/// </summary>
		private ColumnExpression(string tableName, TableExpressionBase table, Db2TypeMappingBase elementTypeMapping)
			: base(elementTypeMapping.ClrType, (RelationalTypeMapping)elementTypeMapping)
		{
			this.SetName(tableName);
			this.SetTableAlias((table == null) ? null : table.Alias);
			this.CopyFrom(elementTypeMapping);
		}

		public static ColumnExpression Create(string storeType, Type type, EntityTypeMappingSource typeMappingSource, TableExpressionBase table)
		{
			// The casts throw InvalidCastException if the source is not a TypeMappingSourceBase or
			// the mapping found is not a Db2TypeMappingBase.
			Db2TypeMappingBase elementTypeMapping = (Db2TypeMappingBase)((TypeMappingSourceBase)typeMappingSource).FindMapping(type);
			return new ColumnExpression(storeType, table, elementTypeMapping);
		}

		private void CopyFrom(IParameterDescriptor source)
		{
			Guard.ArgumentNotNull(source, "source");
			this.SetPrimitiveKind(source.GetPrimitiveKind());
			this.SetLength(source.GetLength());
		}

		public PrimitiveTypeKind GetPrimitiveKind()
		{
			return this.primitiveKind;
		}

		public void SetPrimitiveKind(PrimitiveTypeKind value)
		{
			this.primitiveKind = value;
		}

		public int GetLength()
		{
			return this.length;
		}

		public void SetLength(int value)
		{
			this.length = value;
		}

		public bool IsNullable()
		{
			return this.nullable;
		}

		public void SetNullable(bool value)
		{
			this.nullable = value;
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public string GetTableAlias()
		{
			return this.tableAlias;
		}

		public void SetTableAlias(string value)
		{
			this.tableAlias = value;
		}

		public string GetQualifiedName()
		{
			// Example: alias "t" and name "ID" give "t.ID". A null or empty alias gives just "ID".
			StringBuilder stringBuilder = new StringBuilder(100);
			string schemaName = this.GetTableAlias();
			if (!string.IsNullOrEmpty(schemaName))
			{
				stringBuilder.Append(schemaName);
				stringBuilder.Append('.');
			}
			stringBuilder.Append(this.GetName());
			return stringBuilder.ToString();
		}

		protected override Expression Accept(ExpressionVisitor visitor)
		{
			Guard.ArgumentNotNull(visitor, "visitor");
			// Only Db2ExpressionVisitor offers VisitColumn, so any other visitor takes the base
			// dispatch.
			if (visitor is Db2ExpressionVisitor batchExpressionVisitor)
			{
				return batchExpressionVisitor.VisitColumn(this);
			}
			return base.Accept(visitor);
		}

		/// <summary>
		/// The node has no child expressions, so visiting returns the same instance unchanged.
		/// </summary>
		protected override Expression VisitChildren(ExpressionVisitor visitor)
		{
			return this;
		}

		public override void Print(ExpressionPrinter expressionPrinter)
		{
			expressionPrinter.Append(this.GetQualifiedName());
		}
	}
}
