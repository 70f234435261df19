/*
 * Supplies DB2 objects through one shared Instance, since the constructor is private. CreateTable
 * returns a DB2DatabaseTable filled with tablespace names read from
 * DB2EntityProviderConfig.Instance on each call. Columns and indexes get DB2-specific types, and
 * other kinds come from the base.
 */
namespace Devart.Data.DB2.Entity
{
	using global::Devart.Data;
	using global::Devart.Common;
	using global::Devart.Data.DB2;
	using global::Devart.Common.Entity;
	using global::Devart.Data.DB2.Entity.Configuration;

	internal class Db2ObjectFactory : DbObjectBase
	{
		private Db2ObjectFactory()
		{
		}

		internal override ObjectCollection CreateTable()
		{
			DB2DatabaseTable table = new DB2DatabaseTable();
			table.Tablespace = DB2EntityProviderConfig.Instance.DatabaseScript.Table.TableTablespace;
			table.IndexTablespace = DB2EntityProviderConfig.Instance.DatabaseScript.Table.IndexTablespace;
			table.LongTablespace = DB2EntityProviderConfig.Instance.DatabaseScript.Table.LongTablespace;
			return table;
		}

		internal override StoreColumn CreateColumn()
		{
			return new Db2ColumnDefinition();
		}

		internal override ValueHolderBase CreateIndex()
		{
			return new DescriptionHolder();
		}

		/// <summary>
		/// The single instance callers use; no other instance can be created outside this class.
		/// </summary>
		internal static Db2ObjectFactory Instance = new Db2ObjectFactory();
	}
}
