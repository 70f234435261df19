/*
 * Keeps an ordered list of loader columns, each a name plus three integer settings, and finds them
 * by position or by name. Name lookup goes through IndexOfName, which tries a first match pass and
 * then a second pass that rejects names matching more than one column. Any column added or
 * inserted with an empty name is given the first free name of the form ColumnN before it is
 * stored.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
	#region LoaderColumnCollection
	[ListBindableAttribute(false), DefaultMember("Item")]
	public class LoaderColumnCollection : CollectionBase, IList
	{
		public LoaderColumn GetColumn(int index)
		{
			return (LoaderColumn)List[index];
		}

		public void SetColumn(int index, LoaderColumn value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Returns null when no column matches, and throws through IndexOfName when the name
		/// matches two columns.
		/// </summary>
		public LoaderColumn GetColumn(string name)
		{
			int index = IndexOfName(name); return index < 0 ? null : (LoaderColumn)List[index];
		}

		/// <summary>
		/// Does nothing when no column matches the name, so it cannot be used to add a column.
		/// </summary>
		public void SetColumn(string name, LoaderColumn value)
		{
			int index = IndexOfName(name); if (index >= 0) List[index] = value;
		}

		public int AddColumn(LoaderColumn value)
		{
			return List.Add(value);
		}

		public void InsertColumn(int index, LoaderColumn value)
		{
			List.Insert(index, value);
		}

		public int IndexOfColumn(LoaderColumn value)
		{
			return List.IndexOf(value);
		}

		public int IndexOfName(string name)
		{
			int index = GetIndexByName(name);
			// -2 is the ambiguous result from GetIndexByName's second pass; -1 passes through to
			// callers as not found.
			if (index == -2)
				throw new ArgumentException(string.Format(ResourceStrings.GetString("DbLoader_TwoColunmsExist"), name));
			return index;
		}

		public bool ContainsColumn(LoaderColumn value)
		{
			return List.Contains(value);
		}

		public bool ContainsName(string name)
		{
			for (int i = 0; i < List.Count; i++)
			{
				if (String.Compare(((LoaderColumn)List[i]).GetName(), name, true) == 0)
					return true;
			}
			return false;
		}

		public void RemoveColumn(LoaderColumn value)
		{
			List.Remove(value);
		}

		public void CopyColumnsTo(LoaderColumn[] array, int index)
		{
			List.CopyTo(array, index);
		}

		protected override void OnInsert(int index, Object value)
		{
			LoaderColumn column = (LoaderColumn)value;
			// CollectionBase calls OnInsert before the item is stored, so the numbering below only
			// sees columns already in the list.
			if (CommonUtils.IsEmpty(column.GetName()))
				column.SetName("Column" + GetValidColumnNumber().ToString());
		}

		private int GetIndexByName(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			// First pass: the first column matching with the false flag wins outright, and the
			// second pass is skipped.
			int index = -1;
			for (int i = 0; i < List.Count; ++i)
			{
				if (CommonUtils.CompareStr(name, GetColumn(i).GetName(), false))
				{
					index = i;
					break;
				}
			}

			if (index > -1)
				return index;

			// Second pass with the true flag: one match gives its index, a second match gives -2,
			// and no match leaves -1.
			for (int i = 0; i < List.Count; ++i)
			{
				if (CommonUtils.CompareStr(name, GetColumn(i).GetName(), true))
				{
					if (index == -1)
						index = i;
					else
					{
						index = -2;
						break;
					}
				}
			}

			return index;
		}

		private int GetValidColumnNumber()
		{
			// Restarts the scan after every hit, so the result is the smallest N with no column
			// named exactly ColumnN; with Column1 and Column2 present, num goes 1, 2, 3 and 3 is
			// returned.
			int num = 1;
			bool changed = false;
			do
			{
				changed = false;
				for (int i = 0; i < List.Count; i++)
				{
					if (((LoaderColumn)List[i]).GetName() == "Column" + num.ToString())
					{
						changed = true;
						++num;
						break;
					}
				}
			} while (changed);
			return num;
		}
	}
	#endregion

	#region  LoaderColumn

	public class LoaderColumn : MarshalByRefObject
	{
		public LoaderColumn()
		{
		}

		public LoaderColumn(string sourceColumn, int seqLength, int preLength, int scale)
		{
			if (sourceColumn == null)
				throw new ArgumentNullException("name");

			this.sourceColumn = sourceColumn;
			this.seqLength = seqLength;
			this.seqPrecision = preLength;
			this.seqScale = scale;
		}

		#region Properties

		public string GetName()
		{
			return sourceColumn;
		}

		public void SetName(string value)
		{
			// Checks the new value, so null is never stored here.
			if (value == null)
				throw new ArgumentNullException("name");
			sourceColumn = value;
		}

		public virtual int GetSize()
		{
			return seqLength;
		}

		public virtual void SetSize(int value)
		{
			seqLength = value;
		}

		public virtual int GetPrecision()
		{
			return seqPrecision;
		}

		public virtual void SetPrecision(int value)
		{
			seqPrecision = value;
		}

		/// <summary>
		/// Returns the value passed as the constructor's scale argument, since both share one
		/// field.
		/// </summary>
		public int GetOrdinal()
		{
			return seqScale;
		}

		public void SetOrdinal(int value)
		{
			seqScale = value;
		}

		#endregion

		#region implementation

		public override string ToString()
		{
			return GetName();
		}
		#endregion

		private string sourceColumn = String.Empty;
		private int seqLength = 0;
		private int seqPrecision = 0;
		private int seqScale = 0;
	}
	#endregion
}
