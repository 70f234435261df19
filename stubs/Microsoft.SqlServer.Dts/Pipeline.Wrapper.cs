/*
 * Stand-in for SSIS's Microsoft.SqlServer.Dts.Pipeline.Wrapper (no registry serves SSIS): the
 * component metadata a data flow hands its components (custom properties, inputs, outputs, their
 * columns, external metadata columns and runtime connections). SSIS's COM interfaces are plain
 * classes here so that a host (the example, the tests) can build the metadata; only the members
 * the SSIS components call, plus what a host needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    public enum DTSRowDisposition
    {
        RD_NotUsed = 0,
        RD_IgnoreFailure = 1,
        RD_RedirectRow = 2,
        RD_FailComponent = 3
    }

    public enum DTSValidationStatus
    {
        VS_ISVALID = 0,
        VS_NEEDSNEWMETADATA = 1,
        VS_ISBROKEN = 2,
        VS_ISCORRUPT = 3
    }

    public interface IDTSObject100
    {
        int ID { get; }

        string Name { get; set; }
    }

    /// <summary>
    /// Gives every metadata object of the process its own ID, as a package does.
    /// </summary>
    public abstract class DTSObject100 : IDTSObject100
    {
        private static int lastID;

        protected DTSObject100()
        {
            ID = Interlocked.Increment(ref lastID);
        }

        public int ID { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// A list of metadata objects, found by position, name or (GetObjectByID) ID.
    /// </summary>
    public class DTSCollection100<T> : IEnumerable where T : DTSObject100, new()
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T New()
        {
            T item = new T();
            items.Add(item);
            return item;
        }

        public void RemoveAll()
        {
            items.Clear();
        }

        public T this[object index]
        {
            get
            {
                if (index is int)
                    return items[(int)index];
                string name = Convert.ToString(index);
                T item = items.Find(i => i.Name == name);
                if (item == null)
                    throw new ArgumentException("The object " + name + " is not found.");
                return item;
            }
        }

        public T GetObjectByID(int id)
        {
            T item = items.Find(i => i.ID == id);
            if (item == null)
                throw new ArgumentException("The object with ID " + id + " is not found.");
            return item;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class IDTSCustomProperty100 : DTSObject100
    {
        public object Value { get; set; }
    }

    public class IDTSCustomPropertyCollection100 : DTSCollection100<IDTSCustomProperty100>
    {
    }

    /// <summary>
    /// Column data type settings shared by output, input and external metadata columns.
    /// </summary>
    public abstract class DTSColumn100 : DTSObject100
    {
        public DataType DataType { get; set; }

        public int Length { get; set; }

        public int Precision { get; set; }

        public int Scale { get; set; }

        public int CodePage { get; set; }
    }

    public class IDTSExternalMetadataColumn100 : DTSColumn100
    {
    }

    public class IDTSExternalMetadataColumnCollection100 : DTSCollection100<IDTSExternalMetadataColumn100>
    {
        public bool IsUsed { get; set; }
    }

    public class IDTSOutputColumn100 : DTSColumn100
    {
        public IDTSOutputColumn100()
        {
            LineageID = ID;
        }

        public int LineageID { get; set; }

        public int ExternalMetadataColumnID { get; set; }

        public DTSRowDisposition ErrorRowDisposition { get; set; }

        public DTSRowDisposition TruncationRowDisposition { get; set; }

        public void SetDataTypeProperties(DataType eDataType, int lLength, int lPrecision, int lScale, int lCodePage)
        {
            DataType = eDataType;
            Length = lLength;
            Precision = lPrecision;
            Scale = lScale;
            CodePage = lCodePage;
        }
    }

    public class IDTSOutputColumnCollection100 : DTSCollection100<IDTSOutputColumn100>
    {
    }

    /// <summary>
    /// An input column: LineageID names the upstream output column that feeds it.
    /// </summary>
    public class IDTSInputColumn100 : DTSColumn100
    {
        public int LineageID { get; set; }

        public int ExternalMetadataColumnID { get; set; }
    }

    public class IDTSInputColumnCollection100 : DTSCollection100<IDTSInputColumn100>
    {
    }

    public class IDTSOutput100 : DTSObject100
    {
        public IDTSOutput100()
        {
            OutputColumnCollection = new IDTSOutputColumnCollection100();
            ExternalMetadataColumnCollection = new IDTSExternalMetadataColumnCollection100();
        }

        public IDTSOutputColumnCollection100 OutputColumnCollection { get; private set; }

        public IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; private set; }

        public bool IsErrorOut { get; set; }

        public int SynchronousInputID { get; set; }

        public int ExclusionGroup { get; set; }

        /// <summary>
        /// The buffer type that carries the output's rows (set by the host).
        /// </summary>
        public int Buffer { get; set; }
    }

    public class IDTSOutputCollection100 : DTSCollection100<IDTSOutput100>
    {
    }

    public class IDTSInput100 : DTSObject100
    {
        public IDTSInput100()
        {
            InputColumnCollection = new IDTSInputColumnCollection100();
            ExternalMetadataColumnCollection = new IDTSExternalMetadataColumnCollection100();
        }

        public IDTSInputColumnCollection100 InputColumnCollection { get; private set; }

        public IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; private set; }

        public DTSRowDisposition ErrorRowDisposition { get; set; }

        public bool HasSideEffects { get; set; }

        /// <summary>
        /// The buffer type that carries the input's rows (set by the host).
        /// </summary>
        public int Buffer { get; set; }
    }

    public class IDTSInputCollection100 : DTSCollection100<IDTSInput100>
    {
    }

    public class IDTSRuntimeConnection100 : DTSObject100
    {
        public string ConnectionManagerID { get; set; }

        public IDTSConnectionManager100 ConnectionManager { get; set; }
    }

    public class IDTSRuntimeConnectionCollection100 : DTSCollection100<IDTSRuntimeConnection100>
    {
    }

    public class IDTSComponentMetaData100 : DTSObject100
    {
        public IDTSComponentMetaData100()
        {
            CustomPropertyCollection = new IDTSCustomPropertyCollection100();
            InputCollection = new IDTSInputCollection100();
            OutputCollection = new IDTSOutputCollection100();
            RuntimeConnectionCollection = new IDTSRuntimeConnectionCollection100();
        }

        public IDTSCustomPropertyCollection100 CustomPropertyCollection { get; private set; }

        public IDTSInputCollection100 InputCollection { get; private set; }

        public IDTSOutputCollection100 OutputCollection { get; private set; }

        public IDTSRuntimeConnectionCollection100 RuntimeConnectionCollection { get; private set; }

        public int Version { get; set; }

        public bool UsesDispositions { get; set; }

        public bool ValidateExternalMetadata { get; set; }

        public void RemoveInvalidInputColumns()
        {
        }
    }

    /// <summary>
    /// Finds where a column (by lineage ID) sits in the rows of a buffer type. The host registers
    /// each buffer type's column order.
    /// </summary>
    public class IDTSBufferManager100
    {
        private readonly Dictionary<int, int[]> layouts = new Dictionary<int, int[]>();

        public void RegisterBuffer(int hBufferType, int[] lineageIDs)
        {
            layouts[hBufferType] = lineageIDs;
        }

        public int FindColumnByLineageID(int hBufferType, int nLineageID)
        {
            int[] layout;
            if (!layouts.TryGetValue(hBufferType, out layout))
                throw new ArgumentException("The buffer type " + hBufferType + " is not registered.");
            int index = Array.IndexOf(layout, nLineageID);
            if (index < 0)
                throw new ArgumentException("The column with lineage ID " + nLineageID + " is not in the buffer.");
            return index;
        }
    }
}
