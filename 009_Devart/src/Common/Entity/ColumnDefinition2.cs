/*
 * Describes one column of a DML target as a property of a DmlScanExpression. It adds primary-key,
 * identity, computed and default-value settings, which start as false, false, false and null until
 * a caller sets them. Db2InsertSqlGenerator reads these settings when it chooses the key column
 * for returned values.
 */
namespace Devart.Common.Entity
{
	internal class ColumnDefinition2 : PropertyExpression
	{
		private bool isPrimaryKey;
		private bool isIdentity;
		private bool isComputed;
		private string defaultValue;
		public ColumnDefinition2(string name, DmlScanExpression instance) : base(name, instance)
		{
		}
		public bool IsPrimaryKey
		{
			get
			{
				return this.isPrimaryKey;
			}
			set
			{
				this.isPrimaryKey = value;
			}
		}
		public bool IsIdentity
		{
			get
			{
				return this.isIdentity;
			}
			set
			{
				this.isIdentity = value;
			}
		}
		public bool IsComputed
		{
			get
			{
				return this.isComputed;
			}
			set
			{
				this.isComputed = value;
			}
		}
		public string DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
			set
			{
				this.defaultValue = value;
			}
		}
		/// <summary>
		/// True when the column is an identity column, a computed column, or both. A column with
		/// only a DefaultValue gives false.
		/// </summary>
		public bool IsExpression
		{
			get
			{
				return this.IsIdentity || this.IsComputed;
			}
		}
		/// <summary>
		/// The constructor accepts only a DmlScanExpression, so this cast matches the instance that
		/// was passed in.
		/// </summary>
		public DmlScanExpression Instance
		{
			get
			{
				return (DmlScanExpression)base.Instance;
			}
		}
		/// <summary>
		/// Routes to the PropertyExpression callback, so ExpressionWalker visits the scan instance
		/// when it is not null.
		/// </summary>
		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitColumnExpression(this);
		}
		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitBv(this);
		}
	}
}
