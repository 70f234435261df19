/*
 * A DbParameterCollection backed by a List of DbParameterBase that keeps insertion order and
 * allows duplicate names. Object-typed members cast their argument to DbParameterBase, so other
 * parameter types raise InvalidCastException, while AddRange silently drops them. Name lookups
 * compare ParameterName with ordinal, case-sensitive equality.
 */
namespace Devart.Common.Entity
{
    using System;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Linq;

    internal class ParameterList : System.Data.Common.DbParameterCollection
    {
        public override int Add(object value)
        {
            var parameterBase = (DbParameterBase)value;
            AddParameter(parameterBase);
            // Returns the index of the appended item; with 3 items before the call, the new one
            // sits at index 3.
            return items.Count - 1;
        }

        public override void AddRange(System.Array values)
        {
            // OfType filters the array, so elements that are not DbParameterBase, including nulls,
            // are skipped without error.
            items.AddRange(values.OfType<DbParameterBase>());
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(string value)
        {
            return items.Any(x => x.ParameterName == value);
        }

        public override bool Contains(object value)
        {
            var parameterBase = (DbParameterBase)value;
            return items.Contains(parameterBase);
        }

        public override void CopyTo(System.Array array, int index)
        {
            System.Array.Copy(items.ToArray(), 0, array, index, Count);
        }

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            // Single throws InvalidOperationException when no parameter, or more than one
            // parameter, has this name.
            return items.Single(x => x.ParameterName == parameterName);
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        public override int IndexOf(string parameterName)
        {
            // Returns -1 when the name is absent; RemoveAt(string) and SetParameter(string) pass
            // that -1 straight to the list, which then throws ArgumentOutOfRangeException.
            return this.items.FindIndex(x => x.ParameterName == parameterName);
        }

        public override int IndexOf(object value)
        {
            var parameterBase = (DbParameterBase)value;
            return this.items.IndexOf(parameterBase);
        }

        public override void Insert(int index, object value)
        {
            var parameterBase = (DbParameterBase)value;
            this.items.Insert(index, parameterBase);
        }

        public override bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The only storage; every member of the collection reads or writes this list.
        /// </summary>
        List<DbParameterBase> items = new List<DbParameterBase>();
        /// <summary>
        /// Returned by SyncRoot for callers that lock externally; no member of this class takes the
        /// lock itself.
        /// </summary>
        object syncRoot = new object();

        public override void Remove(object value)
        {
            var parameterBase = (DbParameterBase)value;
            items.Remove(parameterBase);
        }

        public override void RemoveAt(string parameterName)
        {
            items.RemoveAt(this.IndexOf(parameterName));
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            var parameterBase = (DbParameterBase)value;
            this.items[this.IndexOf(parameterName)] = parameterBase;
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            var parameterBase = (DbParameterBase)value;
            this.items[index] = parameterBase;
        }

        public override object SyncRoot
        {
            get { return this.syncRoot; }
        }

        /// <summary>
        /// Typed add for callers that already hold DbParameterBase instances; Add(object) also
        /// routes through it.
        /// </summary>
        public void AddParameter(DbParameterBase parameter)
        {
            items.Add(parameter);
        }

        public void AddParameters(IEnumerable<DbParameterBase> collection)
        {
            items.AddRange(collection);
        }
    }
}
