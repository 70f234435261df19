/*
 * Stand-in for SSIS's Microsoft.SqlServer.Dts.Runtime (no registry serves SSIS): connection manager
 * base and attribute, the package's connections and variables, events and persistence interfaces.
 * Only the members the SSIS components call, plus what a host needs to build them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Runtime
{
    public enum DTSExecResult
    {
        Success = 0,
        Failure = 1,
        Completion = 2,
        Canceled = 3
    }

    public interface IDTSInfoEvents
    {
        void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext);
    }

    public interface IDTSComponentPersist
    {
        void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents);

        void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents);
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DtsConnectionAttribute : Attribute
    {
        public string ConnectionType { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string IconResource { get; set; }
        public string UITypeName { get; set; }
        public Type LocalizationType { get; set; }
        public string ConnectionContact { get; set; }
    }

    /// <summary>
    /// Base of custom connection managers.
    /// </summary>
    public abstract class ConnectionManagerBase
    {
        public virtual string ConnectionString { get; set; }

        public virtual object AcquireConnection(object txn)
        {
            return null;
        }

        public virtual void ReleaseConnection(object connection)
        {
        }

        public virtual DTSExecResult Validate(IDTSInfoEvents infoEvents)
        {
            return DTSExecResult.Success;
        }
    }

    /// <summary>
    /// A connection manager of the package: wraps the custom manager (InnerObject).
    /// </summary>
    public class ConnectionManager
    {
        public ConnectionManager(string id, string name, ConnectionManagerBase innerObject)
        {
            ID = id;
            Name = name;
            InnerObject = innerObject;
        }

        public string ID { get; private set; }

        public string Name { get; set; }

        public object InnerObject { get; private set; }

        public string ConnectionString
        {
            get { return ((ConnectionManagerBase)InnerObject).ConnectionString; }
            set { ((ConnectionManagerBase)InnerObject).ConnectionString = value; }
        }

        public object AcquireConnection(object txn)
        {
            return ((ConnectionManagerBase)InnerObject).AcquireConnection(txn);
        }

        public void ReleaseConnection(object connection)
        {
            ((ConnectionManagerBase)InnerObject).ReleaseConnection(connection);
        }
    }

    /// <summary>
    /// The package's connection managers, found by ID or name.
    /// </summary>
    public class Connections : IEnumerable
    {
        private readonly List<ConnectionManager> items = new List<ConnectionManager>();

        /// <summary>
        /// Takes a ready-made manager, unlike SSIS, whose Connections.Add takes a creation name and
        /// returns the new manager; duplicate IDs or names are not checked here, and a lookup
        /// returns the first match in insertion order.
        /// </summary>
        public void Add(ConnectionManager connectionManager)
        {
            items.Add(connectionManager);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool Contains(object index)
        {
            return Find(index) != null;
        }

        public ConnectionManager this[object index]
        {
            get
            {
                ConnectionManager result = Find(index);
                if (result == null)
                    throw new ArgumentException("The connection manager " + index + " is not found.");
                return result;
            }
        }

        private ConnectionManager Find(object index)
        {
            if (index is int)
                return (int)index >= 0 && (int)index < items.Count ? items[(int)index] : null;
            string key = Convert.ToString(index);
            return items.Find(c => c.ID == key || c.Name == key);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Variable
    {
        /// <summary>
        /// SSIS gives Variable no public constructor and creates variables through Variables.Add
        /// with a name, a read-only flag, a namespace and a value; this stub keeps no read-only
        /// flag, so Value can always be set.
        /// </summary>
        public Variable(string nameSpace, string name, object value)
        {
            Namespace = nameSpace;
            Name = name;
            Value = value;
        }

        public string Namespace { get; private set; }

        public string Name { get; private set; }

        public string QualifiedName
        {
            get { return Namespace + "::" + Name; }
        }

        public object Value { get; set; }
    }

    /// <summary>
    /// The package's variables, found by name or qualified name.
    /// </summary>
    public class Variables : IEnumerable
    {
        private readonly List<Variable> items = new List<Variable>();

        public void Add(Variable variable)
        {
            items.Add(variable);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool Contains(object index)
        {
            return Find(index) != null;
        }

        public Variable this[object index]
        {
            get
            {
                Variable result = Find(index);
                if (result == null)
                    throw new ArgumentException("The variable " + index + " is not found.");
                return result;
            }
        }

        /// <summary>
        /// An int index is turned into text and compared with names, so Variables[0] finds a
        /// variable named 0 rather than the first one, unlike SSIS, whose indexer also accepts a
        /// position.
        /// </summary>
        private Variable Find(object index)
        {
            string key = Convert.ToString(index);
            return items.Find(v => v.QualifiedName == key || v.Name == key);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public static class DtsConvert
    {
        /// <summary>
        /// The runtime-wrapper view of a package connection manager.
        /// </summary>
        public static IDTSConnectionManager100 GetExtendedInterface(ConnectionManager connectionManager)
        {
            return new ConnectionManagerWrapper(connectionManager);
        }

        private class ConnectionManagerWrapper : IDTSConnectionManager100
        {
            private readonly ConnectionManager connectionManager;

            public ConnectionManagerWrapper(ConnectionManager connectionManager)
            {
                this.connectionManager = connectionManager;
            }

            public string ID
            {
                get { return connectionManager.ID; }
            }

            public object InnerObject
            {
                get { return connectionManager.InnerObject; }
            }

            public object AcquireConnection(object pTransaction)
            {
                return connectionManager.AcquireConnection(pTransaction);
            }

            public void ReleaseConnection(object pConnection)
            {
                connectionManager.ReleaseConnection(pConnection);
            }
        }
    }
}

namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
    /// <summary>
    /// Integration Services data types of pipeline columns.
    /// </summary>
    public enum DataType
    {
        DT_EMPTY = 0,
        DT_NULL = 1,
        DT_I2 = 2,
        DT_I4 = 3,
        DT_R4 = 4,
        DT_R8 = 5,
        DT_CY = 6,
        DT_DATE = 7,
        DT_BOOL = 11,
        DT_DECIMAL = 14,
        DT_I1 = 16,
        DT_UI1 = 17,
        DT_UI2 = 18,
        DT_UI4 = 19,
        DT_I8 = 20,
        DT_UI8 = 21,
        DT_FILETIME = 64,
        DT_GUID = 72,
        DT_BYTES = 128,
        DT_STR = 129,
        DT_WSTR = 130,
        DT_NUMERIC = 131,
        DT_DBDATE = 133,
        DT_DBTIME = 134,
        DT_DBTIMESTAMP = 135,
        DT_DBTIME2 = 145,
        DT_DBTIMESTAMPOFFSET = 146,
        DT_DBTIMESTAMP2 = 304,
        DT_IMAGE = 301,
        DT_TEXT = 302,
        DT_NTEXT = 303
    }

    /// <summary>
    /// A connection manager as components see it through their runtime connections.
    /// </summary>
    public interface IDTSConnectionManager100
    {
        string ID { get; }

        object InnerObject { get; }

        object AcquireConnection(object pTransaction);

        void ReleaseConnection(object pConnection);
    }
}
