/*
 * The scope configuration stored in the scope config table: for each synced table the names of its
 * tracking table, triggers and procedures and the columns it was provisioned with, kept as XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
    /// <summary>
    /// Holds one scope's synced tables and converts them to and from the XML kept in the scope
    /// config table. The scope name is not written into the XML, so FromXml must be given it
    /// separately.
    /// </summary>
    public class SyncProviderScopeConfiguration
    {
        /// <summary>
        /// The list is read-only as a field but mutable through AdapterConfigurations; nothing
        /// stops the same table from being added twice.
        /// </summary>
        private readonly List<SyncProviderAdapterConfiguration> adapterConfigurations = new List<SyncProviderAdapterConfiguration>();

        public SyncProviderScopeConfiguration(string scopeName)
        {
            ScopeName = scopeName;
        }

        public string ScopeName { get; private set; }

        public List<SyncProviderAdapterConfiguration> AdapterConfigurations
        {
            get { return adapterConfigurations; }
        }

        /// <summary>
        /// Produces a root element with one Adapter element per table, each carrying its name
        /// attributes and one Col element per column. The XML declaration is left out and numbers
        /// use the invariant culture, so FromXml can parse them back.
        /// </summary>
        public string ToXml()
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("SyncProviderScopeConfiguration");
                foreach (SyncProviderAdapterConfiguration adapter in adapterConfigurations)
                {
                    writer.WriteStartElement("Adapter");
                    // A name property that was never set is still written, as an empty attribute,
                    // and FromXml reads it back as an empty string rather than null.
                    foreach (KeyValuePair<string, string> pair in adapter.GetNames())
                        writer.WriteAttributeString(pair.Key, pair.Value);
                    foreach (DbSyncColumnDescription column in adapter.Columns)
                    {
                        writer.WriteStartElement("Col");
                        writer.WriteAttributeString("Name", column.UnquotedName);
                        writer.WriteAttributeString("Type", column.Type);
                        // A null Size is stored as an empty string, so after a round trip through
                        // FromXml it is empty, not null.
                        writer.WriteAttributeString("Size", column.Size ?? string.Empty);
                        writer.WriteAttributeString("Precision", column.Precision.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("Scale", column.Scale.ToString(CultureInfo.InvariantCulture));
                        // Flags are written as "true" or "false". FromXml checks for exactly
                        // "true", so any other text reads back as false.
                        writer.WriteAttributeString("PK", column.IsPrimaryKey ? "true" : "false");
                        writer.WriteAttributeString("Null", column.IsNullable ? "true" : "false");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            // The text is read only after the using block, because disposing the writer is what
            // flushes the last output into the StringWriter.
            return text.ToString();
        }

        public static SyncProviderScopeConfiguration FromXml(string scopeName, string xml)
        {
            SyncProviderScopeConfiguration configuration = new SyncProviderScopeConfiguration(scopeName);
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            // Only Adapter elements directly under the root are read, and only Col elements
            // directly under each Adapter.
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Adapter"))
            {
                SyncProviderAdapterConfiguration adapter = new SyncProviderAdapterConfiguration();
                adapter.SetNames(element);
                foreach (XmlElement col in element.SelectNodes("Col"))
                {
                    DbSyncColumnDescription column = new DbSyncColumnDescription(col.GetAttribute("Name"), col.GetAttribute("Type"));
                    column.Size = col.GetAttribute("Size");
                    // A missing or empty Precision or Scale attribute gives an empty string here,
                    // which makes int.Parse throw a FormatException.
                    column.Precision = int.Parse(col.GetAttribute("Precision"), CultureInfo.InvariantCulture);
                    column.Scale = int.Parse(col.GetAttribute("Scale"), CultureInfo.InvariantCulture);
                    column.IsPrimaryKey = col.GetAttribute("PK") == "true";
                    column.IsNullable = col.GetAttribute("Null") == "true";
                    adapter.Columns.Add(column);
                }
                configuration.AdapterConfigurations.Add(adapter);
            }
            return configuration;
        }
    }

    /// <summary>
    /// One synced table of a scope; object names are full (schema-qualified and quoted).
    /// </summary>
    public class SyncProviderAdapterConfiguration
    {
        private readonly List<DbSyncColumnDescription> columns = new List<DbSyncColumnDescription>();

        public string TableName { get; set; }
        public string TrackingTableName { get; set; }
        public string InsertTriggerName { get; set; }
        public string UpdateTriggerName { get; set; }
        public string DeleteTriggerName { get; set; }
        public string SelectChangesProcedureName { get; set; }
        public string SelectRowProcedureName { get; set; }
        public string InsertProcedureName { get; set; }
        public string UpdateProcedureName { get; set; }
        public string DeleteProcedureName { get; set; }
        public string InsertMetadataProcedureName { get; set; }
        public string UpdateMetadataProcedureName { get; set; }
        public string DeleteMetadataProcedureName { get; set; }
        public string SelectMetadataProcedureName { get; set; }

        public List<DbSyncColumnDescription> Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Returns the nine procedure names in a fixed order; the trigger and tracking table names
        /// are not included.
        /// </summary>
        public IEnumerable<string> ProcedureNames
        {
            get
            {
                return new[] { SelectChangesProcedureName, SelectRowProcedureName, InsertProcedureName, UpdateProcedureName,
                    DeleteProcedureName, InsertMetadataProcedureName, UpdateMetadataProcedureName, DeleteMetadataProcedureName,
                    SelectMetadataProcedureName };
            }
        }

        /// <summary>
        /// Reflects over the public string properties of this class: the table name, the tracking
        /// table name, three trigger names and nine procedure names, 14 in all. Columns and
        /// ProcedureNames are not strings, so they are skipped. Any new string property
        /// automatically becomes an XML attribute with the property's name.
        /// </summary>
        internal Dictionary<string, string> GetNames()
        {
            Dictionary<string, string> names = new Dictionary<string, string>();
            foreach (var property in typeof(SyncProviderAdapterConfiguration).GetProperties())
                if (property.PropertyType == typeof(string))
                    names.Add(property.Name, (string)property.GetValue(this, null));
            return names;
        }

        /// <summary>
        /// Reads the same attributes by property name. A missing attribute gives an empty string,
        /// so an XML document written before a property existed still loads.
        /// </summary>
        internal void SetNames(XmlElement element)
        {
            foreach (var property in typeof(SyncProviderAdapterConfiguration).GetProperties())
                if (property.PropertyType == typeof(string))
                    property.SetValue(this, element.GetAttribute(property.Name), null);
        }
    }
}
