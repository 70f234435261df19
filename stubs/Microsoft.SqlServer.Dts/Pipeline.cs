/*
 * Stand-in for SSIS's Microsoft.SqlServer.Dts.Pipeline (no registry serves SSIS): the base of
 * managed data flow components, their attribute and the pipeline buffer that carries rows between
 * components. The host (the example, the tests) plays the data flow engine: it gives a component
 * its metadata and buffer manager, calls the phases in order and moves the buffers.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline
{
    public enum ComponentType
    {
        Transform = 0,
        DestinationAdapter = 1,
        SourceAdapter = 2
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DtsPipelineComponentAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public ComponentType ComponentType { get; set; }
        public string Description { get; set; }
        public string IconResource { get; set; }
        public string UITypeName { get; set; }
        public Type LocalizationType { get; set; }
        public int CurrentVersion { get; set; }
    }

    /// <summary>
    /// Base of managed data flow components. The design-time phases (ProvideComponentProperties,
    /// Validate, ReinitializeMetaData) and the run-time phases (AcquireConnections, PreExecute,
    /// PrimeOutput or ProcessInput, PostExecute, ReleaseConnections) are called by the host.
    /// </summary>
    public class PipelineComponent
    {
        /// <summary>
        /// Set by the host before any phase runs.
        /// </summary>
        public IDTSComponentMetaData100 ComponentMetaData { get; set; }

        /// <summary>
        /// Set by the host before the run-time phases.
        /// </summary>
        public IDTSBufferManager100 BufferManager { get; set; }

        public virtual void ProvideComponentProperties()
        {
            RemoveAllInputsOutputsAndCustomProperties();
        }

        public virtual DTSValidationStatus Validate()
        {
            return DTSValidationStatus.VS_ISVALID;
        }

        public virtual void ReinitializeMetaData()
        {
        }

        public virtual void AcquireConnections(object transaction)
        {
        }

        public virtual void ReleaseConnections()
        {
        }

        public virtual void PreExecute()
        {
        }

        public virtual void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
        {
        }

        public virtual void ProcessInput(int inputID, PipelineBuffer buffer)
        {
        }

        public virtual void PostExecute()
        {
        }

        public void RemoveAllInputsOutputsAndCustomProperties()
        {
            ComponentMetaData.InputCollection.RemoveAll();
            ComponentMetaData.OutputCollection.RemoveAll();
            ComponentMetaData.CustomPropertyCollection.RemoveAll();
        }
    }

    /// <summary>
    /// Rows of one buffer type. A source fills an output buffer (AddRow, then the indexer); a
    /// destination reads an input buffer (NextRow, then the indexer) and directs each row to one
    /// of its outputs, which the host reads back with GetDirectedOutput.
    /// </summary>
    public class PipelineBuffer
    {
        private readonly List<object[]> rows;
        private readonly int columnCount;
        private readonly Dictionary<int, int> directed = new Dictionary<int, int>();
        private readonly Dictionary<int, int> errorCodes = new Dictionary<int, int>();
        private int currentRow = -1;
        private bool endOfRowset;

        /// <summary>
        /// An empty output buffer with the given number of columns.
        /// </summary>
        public PipelineBuffer(int columnCount)
        {
            this.columnCount = columnCount;
            rows = new List<object[]>();
        }

        private PipelineBuffer(List<object[]> rows, int columnCount, bool endOfRowset)
        {
            this.rows = rows;
            this.columnCount = columnCount;
            this.endOfRowset = endOfRowset;
        }

        /// <summary>
        /// The same rows as an input buffer, positioned before the first row.
        /// </summary>
        public PipelineBuffer AsInput(bool endOfRowset)
        {
            return new PipelineBuffer(rows, columnCount, endOfRowset);
        }

        public int ColumnCount
        {
            get { return columnCount; }
        }

        public int RowCount
        {
            get { return rows.Count; }
        }

        public int CurrentRow
        {
            get { return currentRow; }
            set { currentRow = value; }
        }

        public bool EndOfRowset
        {
            get { return endOfRowset; }
        }

        public void SetEndOfRowset()
        {
            endOfRowset = true;
        }

        public void AddRow()
        {
            object[] row = new object[columnCount];
            for (int i = 0; i < columnCount; i++)
                row[i] = DBNull.Value;
            rows.Add(row);
            currentRow = rows.Count - 1;
        }

        public bool NextRow()
        {
            if (currentRow + 1 >= rows.Count)
                return false;
            currentRow++;
            return true;
        }

        public object this[int columnIndex]
        {
            get
            {
                object value = Row[columnIndex];
                return value == DBNull.Value ? null : value;
            }
            set { Row[columnIndex] = value ?? DBNull.Value; }
        }

        public bool IsNull(int columnIndex)
        {
            return Row[columnIndex] == DBNull.Value;
        }

        public void SetNull(int columnIndex)
        {
            Row[columnIndex] = DBNull.Value;
        }

        public void DirectRow(int outputID)
        {
            directed[currentRow] = outputID;
        }

        public void DirectErrorRow(int outputID, int errorCode, int errorColumn)
        {
            directed[currentRow] = outputID;
            errorCodes[currentRow] = errorCode;
        }

        /// <summary>
        /// The output a row was directed to, or -1.
        /// </summary>
        public int GetDirectedOutput(int row)
        {
            int outputID;
            return directed.TryGetValue(row, out outputID) ? outputID : -1;
        }

        private object[] Row
        {
            get
            {
                if (currentRow < 0 || currentRow >= rows.Count)
                    throw new InvalidOperationException("The buffer has no current row.");
                return rows[currentRow];
            }
        }
    }
}
