/*
 * Gives the shared SSIS component helper its DB2 specifics through one static instance: names, the
 * designer, icons and identifier quoting. Schema work goes through GetSchemaTable, which asks the
 * provider for column metadata and key info without reading rows. MapColumnType is then called for
 * each schema row to turn the DB2 provider type into a pipeline DataType with length, precision
 * and scale. GetTableNames lists tables and returns an empty array on any error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using Devart.Data.DB2;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.DB2
{
	internal class ConnectionEditorHost : ComponentHelper
	{
		internal static readonly ConnectionEditorHost Instance;

		/// <summary>
		/// The name the DB2 components and connection manager reach the single instance by.
		/// </summary>
		internal static ConnectionEditorHost Helper
		{
			get
			{
				return Instance;
			}
		}

		static ConnectionEditorHost()
		{
			Instance = new ConnectionEditorHost();
		}

		public override string ProviderName
		{
			get
			{
				return "DB2";
			}
		}

		public override string ConnectionType
		{
			get
			{
				return ConnectionTypeName;
			}
		}

		public override string Identifier
		{
			get
			{
				return ComponentIdentifier;
			}
		}

		public override string Description
		{
			get
			{
				return "Devart DB2 Connection Manager";
			}
		}

		public override int SortOrder
		{
			get
			{
				return 30;
			}
		}

		public override ConnectionManagerEditor CreateEditor(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool isSource)
		{
			return new Design.DB2SourceDesigner(serviceProvider, metaData, variables, connections, isSource);
		}

		/// <summary>
		/// With isTable, commandText is a table name read with TableDirect. SchemaOnly plus KeyInfo
		/// returns only column metadata, which the reader supplies before it is disposed.
		/// </summary>
		public override DataTable GetSchemaTable(string commandText, IDbConnection connection, bool isTable)
		{
			DataTable result = null;
			DB2Command command = new DB2Command(commandText, (DB2Connection)connection);
			command.CommandType = (isTable ? CommandType.TableDirect : CommandType.Text);
			using (DB2DataReader reader = command.ExecuteReaderWithBehavior(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
			{
				result = reader.GetSchemaTable();
			}
			return result;
		}

		/// <summary>
		/// All size outputs start at 0, so types with no length or scale report 0. Any type not
		/// listed throws with the type and column named in the message.
		/// </summary>
		public override void MapColumnType(out string columnName, out DataType dataType, out int length, out int scale, out int precision, out int codePage, DataRow row)
		{
			columnName = (string)row[SchemaTableColumn.ColumnName];
			length = 0;
			scale = 0;
			precision = 0;
			codePage = 0;
			DB2Type dB2Type = (DB2Type)row[SchemaTableColumn.ProviderType];
			switch (dB2Type)
			{
			case DB2Type.Binary:
			case DB2Type.VarBinary:
			{
				// A binary column that is not long and has 1 to 8000 bytes maps to DT_BYTES with
				// that length. A long, zero-size or larger column becomes DT_IMAGE with length 0;
				// for example, size 9000 gives DT_IMAGE.
				bool num2 = (bool)row[SchemaTableColumn.IsLong];
				length = (int)row[SchemaTableColumn.ColumnSize];
				if (!num2 && length <= 8000 && length > 0)
				{
					dataType = DataType.DT_BYTES;
					break;
				}
				length = 0;
				dataType = DataType.DT_IMAGE;
				break;
			}
			case DB2Type.LongVarBinary:
			case DB2Type.Blob:
			case DB2Type.BinaryXml:
				dataType = DataType.DT_IMAGE;
				break;
			case DB2Type.Char:
			case DB2Type.VarChar:
			case DB2Type.Graphic:
			case DB2Type.VarGraphic:
			{
				// Text uses the same rule with a 4000 ceiling: a 100-character VARCHAR gives
				// DT_WSTR length 100, while 5000 gives DT_NTEXT with length 0.
				bool num = (bool)row[SchemaTableColumn.IsLong];
				length = (int)row[SchemaTableColumn.ColumnSize];
				if (!num && length <= 4000 && length > 0)
				{
					dataType = DataType.DT_WSTR;
					break;
				}
				length = 0;
				dataType = DataType.DT_NTEXT;
				break;
			}
			case DB2Type.LongVarChar:
			case DB2Type.LongVarGraphic:
			case DB2Type.Clob:
			case DB2Type.DbClob:
			case DB2Type.Xml:
				dataType = DataType.DT_NTEXT;
				break;
			case DB2Type.SmallInt:
				dataType = DataType.DT_I2;
				break;
			case DB2Type.Integer:
				dataType = DataType.DT_I4;
				break;
			case DB2Type.BigInt:
				dataType = DataType.DT_I8;
				break;
			case DB2Type.Double:
			case DB2Type.Float:
				dataType = DataType.DT_R8;
				break;
			case DB2Type.Real:
				dataType = DataType.DT_R4;
				break;
			case DB2Type.Decimal:
			case DB2Type.DecimalFloat:
				// A missing or unconvertible precision falls back to 28. A missing scale becomes
				// the 255 marker handled below.
				try
				{
					precision = Convert.ToInt16(row[SchemaTableColumn.NumericPrecision], CultureInfo.InvariantCulture);
				}
				catch
				{
					precision = 28;
				}
				try
				{
					scale = Convert.ToInt16(row[SchemaTableColumn.NumericScale], CultureInfo.InvariantCulture);
				}
				catch
				{
					scale = 255;
				}
				// Scale 255 means no usable scale was reported. Precision 10 gives scale 10 and
				// precision 20. Precision 20 gives scale 8 and precision 28. Precision 26 gives
				// scale 2, which is raised to 4, with precision 28.
				if (scale == 255)
				{
					if (precision <= 14)
					{
						scale = precision;
						precision = (short)(scale * 2);
					}
					else
					{
						scale = (short)(28 - precision);
						precision = 28;
						if (scale < 5)
						{
							scale = 4;
						}
					}
				}
				dataType = DataType.DT_NUMERIC;
				break;
			case DB2Type.Numeric:
				// This follows the DECIMAL rule, with 38 as the ceiling and 19 as the split point;
				// precision 30 with no scale gives scale 8 and precision 38.
				try
				{
					precision = Convert.ToInt16(row[SchemaTableColumn.NumericPrecision], CultureInfo.InvariantCulture);
				}
				catch
				{
					precision = 38;
				}
				try
				{
					scale = Convert.ToInt16(row[SchemaTableColumn.NumericScale], CultureInfo.InvariantCulture);
				}
				catch
				{
					scale = 255;
				}
				if (scale == 255)
				{
					if (precision <= 19)
					{
						scale = precision;
						precision = (short)(scale * 2);
					}
					else
					{
						scale = (short)(38 - precision);
						precision = 38;
						if (scale < 5)
						{
							scale = 4;
						}
					}
				}
				dataType = DataType.DT_NUMERIC;
				break;
			case DB2Type.Time:
				dataType = DataType.DT_DBTIME;
				break;
			case DB2Type.Date:
			case DB2Type.Timestamp:
				dataType = DataType.DT_DBTIMESTAMP;
				break;
			case DB2Type.TimeStampWithTimeZone:
				dataType = DataType.DT_DBTIMESTAMPOFFSET;
				break;
			case DB2Type.Datalink:
			case DB2Type.RowId:
				length = (int)row[SchemaTableColumn.ColumnSize];
				dataType = DataType.DT_WSTR;
				break;
			default:
				throw new Exception(FormatMessage(UnsupportedTypeMessage, dB2Type.ToString(), columnName));
			}
		}

		public override string QuoteIdentifier(string name)
		{
			return Devart.Data.DB2.DB2Utils.QuoteIfNeed(name);
		}

		public override string UnquoteIdentifier(string name)
		{
			return Devart.Data.DB2.DB2Utils.UnQuoteName(name);
		}

		/// <summary>
		/// Any exception from the provider discards a partly filled list and yields an empty array,
		/// so the caller sees no tables instead of an error.
		/// </summary>
		public override string[] GetTableNames(IDbConnection connection)
		{
			List<string> list = new List<string>();
			try
			{
				Devart.Data.DB2.DB2Utils.FillTableNames(connection, list, true);
			}
			catch
			{
				list = new List<string>();
			}
			return list.ToArray();
		}

		public override string ShortName
		{
			get
			{
				return "DB2";
			}
		}

		public override Icon ComponentIcon()
		{
			// The small icon loads from a fixed embedded resource name, and the large icon from
			// IconResourceName; each call creates a new Icon.
			return new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.DB2.Images.Lookup.ico"));
		}

		public override Icon ComponentIconLarge()
		{
			return new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(IconResourceName));
		}
	}
}
