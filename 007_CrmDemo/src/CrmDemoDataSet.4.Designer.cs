namespace CrmDemo {
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Xml.Schema;

    public partial class CrmDemoDataSet : global::Devart.Data.DB2.DB2DataSet {
        public delegate void CompanyRowChangeEventHandler(object sender, CompanyRowChangeEvent e);
        public delegate void Order_DetailsRowChangeEventHandler(object sender, Order_DetailsRowChangeEvent e);
        public delegate void OrdersRowChangeEventHandler(object sender, OrdersRowChangeEvent e);
        public delegate void Person_ContactRowChangeEventHandler(object sender, Person_ContactRowChangeEvent e);
        public delegate void Product_CategoriesRowChangeEventHandler(object sender, Product_CategoriesRowChangeEvent e);
        public delegate void ProductsRowChangeEventHandler(object sender, ProductsRowChangeEvent e);
        public partial class ProductsDataTable : Devart.Data.DB2.DB2DataTable, System.Collections.IEnumerable {
            [System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow NewProductsRow() {
                return ((ProductsRow)(this.NewRow()));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ProductsRow(builder);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(ProductsRow);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.w != null)) {
                    this.w(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.v != null)) {
                    this.v(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.z != null)) {
                    this.z(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.y != null)) {
                    this.y(this, new ProductsRowChangeEvent(((ProductsRow)(e.Row)), e.Action));
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void RemoveProductsRow(ProductsRow row) {
                this.Rows.Remove(row);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public static XmlSchemaComplexType GetTypedTableSchema(XmlSchemaSet xs) {
                XmlSchemaComplexType type = new XmlSchemaComplexType();
                XmlSchemaSequence sequence = new XmlSchemaSequence();
                CrmDemoDataSet ds = new CrmDemoDataSet();
                xs.Add(ds.GetSchemaSerializable());
                XmlSchemaAny any1 = new XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                XmlSchemaAny any2 = new XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                XmlSchemaAttribute attribute1 = new XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                XmlSchemaAttribute attribute2 = new XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "ProductsDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                return type;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override void CreateColumns() {
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeSelectCommand() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeInsertCommand() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeUpdateCommand() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeDeleteCommand() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeConnection() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeOwner() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeTableName() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeName() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeColumns() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeConstraints() {
                return false;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            private bool ShouldSerializeTableMapping() {
                return false;
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class ProductsRow : System.Data.DataRow {
            private ProductsDataTable tableProducts;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal ProductsRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableProducts = ((ProductsDataTable)(this.Table));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int ProductID {
                get {
                    return ((int)(this[this.tableProducts.ProductIDColumn]));
                }
                set {
                    this[this.tableProducts.ProductIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string ProductName {
                get {
                    return ((string)(this[this.tableProducts.ProductNameColumn]));
                }
                set {
                    this[this.tableProducts.ProductNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int CategoryID {
                get {
                    try {
                        return ((int)(this[this.tableProducts.CategoryIDColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.CategoryIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string UnitName {
                get {
                    try {
                        return ((string)(this[this.tableProducts.UnitNameColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.UnitNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public short UnitScale {
                get {
                    try {
                        return ((short)(this[this.tableProducts.UnitScaleColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.UnitScaleColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int InStock {
                get {
                    try {
                        return ((int)(this[this.tableProducts.InStockColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.InStockColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public decimal Price {
                get {
                    try {
                        return ((decimal)(this[this.tableProducts.PriceColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.PriceColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public decimal DiscontinuedPrice {
                get {
                    try {
                        return ((decimal)(this[this.tableProducts.DiscontinuedPriceColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProducts.DiscontinuedPriceColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public short Discontinued {
                get {
                    return ((short)(this[this.tableProducts.DiscontinuedColumn]));
                }
                set {
                    this[this.tableProducts.DiscontinuedColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public Product_CategoriesRow Product_CategoriesRow {
                get {
                    return ((Product_CategoriesRow)(this.GetParentRow(this.Table.ParentRelations["product_category"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["product_category"]);
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCategoryIDNull() {
                return this.IsNull(this.tableProducts.CategoryIDColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCategoryIDNull() {
                this[this.tableProducts.CategoryIDColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsUnitNameNull() {
                return this.IsNull(this.tableProducts.UnitNameColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetUnitNameNull() {
                this[this.tableProducts.UnitNameColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsUnitScaleNull() {
                return this.IsNull(this.tableProducts.UnitScaleColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetUnitScaleNull() {
                this[this.tableProducts.UnitScaleColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsInStockNull() {
                return this.IsNull(this.tableProducts.InStockColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetInStockNull() {
                this[this.tableProducts.InStockColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPriceNull() {
                return this.IsNull(this.tableProducts.PriceColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPriceNull() {
                this[this.tableProducts.PriceColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDiscontinuedPriceNull() {
                return this.IsNull(this.tableProducts.DiscontinuedPriceColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetDiscontinuedPriceNull() {
                this[this.tableProducts.DiscontinuedPriceColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRow[] GetOrder_DetailsRows() {
                return ((Order_DetailsRow[])(this.GetChildRows(this.Table.ChildRelations["orderdetails_product"])));
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class ProductsRowChangeEvent : EventArgs {
            private ProductsRow eventRow;
            private DataRowAction eventAction;
            [System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRowChangeEvent(ProductsRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow Row {
                get {
                    return this.eventRow;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}
