/*
 * Holds one buffered row as a column-name dictionary, kept by reference rather than copied. The
 * indexer only reads it and throws KeyNotFoundException for unknown names.
 */
using System.Collections.Generic;

namespace Devart.Common.Web.Identity
{
	/// <summary>
	/// A non-forward-only immutable DataReader.
	/// </summary>
	public class DataRecord
	{
		private Dictionary<string, object> dictionary;

		internal DataRecord(Dictionary<string, object> dictionary)
		{
			this.dictionary = dictionary;
		}

		public object this[string columnName]
		{
			get
			{
				return this.dictionary[columnName];
			}
		}
	}
}
