/*
 * A column node that carries the primitive kind, database-specific type and nullability of its
 * property. Create looks up the property's DevartTypeMapping through EntityTypeMapper2 and copies
 * kind and type from that mapping. Visiting rebuilds the node only when the table changes.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query.Expressions;

namespace Devart.Common.Entity
{
	internal class TypedColumnExpression : ColumnExpression, IKindedValue
	{
		private PrimitiveTypeKind primitiveKind;
		private int databaseSpecificType;
		private bool isNullable;

		private TypedColumnExpression(string name, IProperty property, TableExpressionBase table, IKindedValue source)
			: base(name, property, table)
		{
			CopyFrom(source);
		}

		/// <summary>
		/// A property is required, and a null property throws InvalidOperationException.
		/// Nullability is taken from the property after the type data is copied from the mapping.
		/// </summary>
		public static TypedColumnExpression Create(string name, IProperty property, Type type, TableExpressionBase table, EntityTypeMapper2 typeMapper)
		{
			if (property != null)
			{
				DevartTypeMapping mapping = typeMapper.GetPropertyMapping(property);
				TypedColumnExpression expression = new TypedColumnExpression(name, property, table, mapping);

				expression.IsNullable(property.IsNullable);
		 
				return expression;
			}

			throw new InvalidOperationException("Invalid null property expression.");
		}

		/// <summary>
		/// Source is validated before it is read; for Create, this means the mapper must have found
		/// a mapping for the property.
		/// </summary>
		private void CopyFrom(IKindedValue source)
		{
			ArgumentValidator.ThrowIfNull(source, "source");

			PrimitiveKind(source.PrimitiveKind());
			DatabaseSpecificType2(source.Ordinal());
		}

		#region Public properties

    public PrimitiveTypeKind PrimitiveKind()
    {
      return primitiveKind;
    }

    public void PrimitiveKind(PrimitiveTypeKind value)
    {
      primitiveKind = value;
    }

    public int Ordinal()
    {
      return databaseSpecificType;
    }

    public void DatabaseSpecificType2(int value)
    {
      databaseSpecificType = value;
    }
    public bool IsNullable()
    {
      return isNullable;
    }

    public void IsNullable(bool value)
    {
      isNullable = value;
    }

		public string ColumnName()
		{
			return Name;
		}

		public string TableAlias()
		{
			return Table.Alias;
		}

		/// <summary>
		/// Example: alias "t0" and column "Name" give "t0.Name", while a null or empty alias gives
		/// just "Name".
		/// </summary>
		public string GetQualifiedName()
		{
			StringBuilder result = new StringBuilder(100);

			string tableAlias = TableAlias();
			if (!string.IsNullOrEmpty(tableAlias))
			{
				result.Append(tableAlias);
				result.Append('.');
			}

			result.Append(ColumnName());

			return result.ToString();
		}

		#endregion

		protected override Expression Accept(ExpressionVisitor visitor)
		{
			return base.Accept(visitor);
		}

		/// <summary>
		/// Only the table is visited. A new table gives a new node that copies kind and type from
		/// this one and keeps its nullability, which the private constructor does not set.
		/// </summary>
		protected override Expression VisitChildren(ExpressionVisitor visitor)
		{
			TableExpressionBase table = (TableExpressionBase)visitor.Visit(Table);

			if (table != Table)
			{
				TypedColumnExpression expression = new TypedColumnExpression(Name, Property, table, this);
				expression.IsNullable(isNullable);
				return expression;
			}

			return this;
		}
	}
}
