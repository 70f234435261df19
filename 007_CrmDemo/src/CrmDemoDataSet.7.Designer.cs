/*
 * The typed rows of the tables Company, Orders, Person Contact, Order_Details and Product_Categories
 * and their row change events (the Products row and event are in their own part).
 */
namespace CrmDemo {
    using System;
    using System.Data;
    
    
    public partial class CrmDemoDataSet : global::Devart.Data.DB2.DB2DataSet {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class CompanyRow : System.Data.DataRow {
            private CompanyDataTable tableCompany;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal CompanyRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableCompany = ((CompanyDataTable)(this.Table));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int CompanyID {
                get {
                    return ((int)(this[this.tableCompany.CompanyIDColumn]));
                }
                set {
                    this[this.tableCompany.CompanyIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string CompanyName {
                get {
                    return ((string)(this[this.tableCompany.CompanyNameColumn]));
                }
                set {
                    this[this.tableCompany.CompanyNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int PrimaryContact {
                get {
                    try {
                        return ((int)(this[this.tableCompany.PrimaryContactColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.PrimaryContactColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Web {
                get {
                    try {
                        return ((string)(this[this.tableCompany.WebColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.WebColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Email {
                get {
                    try {
                        return ((string)(this[this.tableCompany.EmailColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.EmailColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string AddressTitle {
                get {
                    try {
                        return ((string)(this[this.tableCompany.AddressTitleColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.AddressTitleColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Address {
                get {
                    try {
                        return ((string)(this[this.tableCompany.AddressColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.AddressColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string City {
                get {
                    try {
                        return ((string)(this[this.tableCompany.CityColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.CityColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Region {
                get {
                    try {
                        return ((string)(this[this.tableCompany.RegionColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.RegionColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string PostalCode {
                get {
                    try {
                        return ((string)(this[this.tableCompany.PostalCodeColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.PostalCodeColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Country {
                get {
                    try {
                        return ((string)(this[this.tableCompany.CountryColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.CountryColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Phone {
                get {
                    try {
                        return ((string)(this[this.tableCompany.PhoneColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.PhoneColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Fax {
                get {
                    try {
                        return ((string)(this[this.tableCompany.FaxColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCompany.FaxColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPrimaryContactNull() {
                return this.IsNull(this.tableCompany.PrimaryContactColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPrimaryContactNull() {
                this[this.tableCompany.PrimaryContactColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsWebNull() {
                return this.IsNull(this.tableCompany.WebColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetWebNull() {
                this[this.tableCompany.WebColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsEmailNull() {
                return this.IsNull(this.tableCompany.EmailColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetEmailNull() {
                this[this.tableCompany.EmailColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsAddressTitleNull() {
                return this.IsNull(this.tableCompany.AddressTitleColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetAddressTitleNull() {
                this[this.tableCompany.AddressTitleColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsAddressNull() {
                return this.IsNull(this.tableCompany.AddressColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetAddressNull() {
                this[this.tableCompany.AddressColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCityNull() {
                return this.IsNull(this.tableCompany.CityColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCityNull() {
                this[this.tableCompany.CityColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsRegionNull() {
                return this.IsNull(this.tableCompany.RegionColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetRegionNull() {
                this[this.tableCompany.RegionColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPostalCodeNull() {
                return this.IsNull(this.tableCompany.PostalCodeColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPostalCodeNull() {
                this[this.tableCompany.PostalCodeColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCountryNull() {
                return this.IsNull(this.tableCompany.CountryColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCountryNull() {
                this[this.tableCompany.CountryColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPhoneNull() {
                return this.IsNull(this.tableCompany.PhoneColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPhoneNull() {
                this[this.tableCompany.PhoneColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsFaxNull() {
                return this.IsNull(this.tableCompany.FaxColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetFaxNull() {
                this[this.tableCompany.FaxColumn] = System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class Person_ContactRow : System.Data.DataRow {
            private Person_ContactDataTable tablePerson_Contact;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal Person_ContactRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tablePerson_Contact = ((Person_ContactDataTable)(this.Table));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int ContactID {
                get {
                    return ((int)(this[this.tablePerson_Contact.ContactIDColumn]));
                }
                set {
                    this[this.tablePerson_Contact.ContactIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Title {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.TitleColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.TitleColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string FirstName {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.FirstNameColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.FirstNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string MiddleName {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.MiddleNameColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.MiddleNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string LastName {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.LastNameColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.LastNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int CompanyID {
                get {
                    try {
                        return ((int)(this[this.tablePerson_Contact.CompanyIDColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.CompanyIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string HomePhone {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.HomePhoneColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.HomePhoneColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string MobilePhone {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.MobilePhoneColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.MobilePhoneColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string AddressTitle {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.AddressTitleColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.AddressTitleColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Address {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.AddressColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.AddressColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string City {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.CityColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.CityColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Region {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.RegionColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.RegionColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string PostalCode {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.PostalCodeColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.PostalCodeColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Country {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.CountryColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.CountryColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Phone {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.PhoneColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.PhoneColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string Fax {
                get {
                    try {
                        return ((string)(this[this.tablePerson_Contact.FaxColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePerson_Contact.FaxColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsTitleNull() {
                return this.IsNull(this.tablePerson_Contact.TitleColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetTitleNull() {
                this[this.tablePerson_Contact.TitleColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsFirstNameNull() {
                return this.IsNull(this.tablePerson_Contact.FirstNameColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetFirstNameNull() {
                this[this.tablePerson_Contact.FirstNameColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsMiddleNameNull() {
                return this.IsNull(this.tablePerson_Contact.MiddleNameColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetMiddleNameNull() {
                this[this.tablePerson_Contact.MiddleNameColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsLastNameNull() {
                return this.IsNull(this.tablePerson_Contact.LastNameColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetLastNameNull() {
                this[this.tablePerson_Contact.LastNameColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCompanyIDNull() {
                return this.IsNull(this.tablePerson_Contact.CompanyIDColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCompanyIDNull() {
                this[this.tablePerson_Contact.CompanyIDColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsHomePhoneNull() {
                return this.IsNull(this.tablePerson_Contact.HomePhoneColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetHomePhoneNull() {
                this[this.tablePerson_Contact.HomePhoneColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsMobilePhoneNull() {
                return this.IsNull(this.tablePerson_Contact.MobilePhoneColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetMobilePhoneNull() {
                this[this.tablePerson_Contact.MobilePhoneColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsAddressTitleNull() {
                return this.IsNull(this.tablePerson_Contact.AddressTitleColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetAddressTitleNull() {
                this[this.tablePerson_Contact.AddressTitleColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsAddressNull() {
                return this.IsNull(this.tablePerson_Contact.AddressColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetAddressNull() {
                this[this.tablePerson_Contact.AddressColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCityNull() {
                return this.IsNull(this.tablePerson_Contact.CityColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCityNull() {
                this[this.tablePerson_Contact.CityColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsRegionNull() {
                return this.IsNull(this.tablePerson_Contact.RegionColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetRegionNull() {
                this[this.tablePerson_Contact.RegionColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPostalCodeNull() {
                return this.IsNull(this.tablePerson_Contact.PostalCodeColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPostalCodeNull() {
                this[this.tablePerson_Contact.PostalCodeColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCountryNull() {
                return this.IsNull(this.tablePerson_Contact.CountryColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCountryNull() {
                this[this.tablePerson_Contact.CountryColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPhoneNull() {
                return this.IsNull(this.tablePerson_Contact.PhoneColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPhoneNull() {
                this[this.tablePerson_Contact.PhoneColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsFaxNull() {
                return this.IsNull(this.tablePerson_Contact.FaxColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetFaxNull() {
                this[this.tablePerson_Contact.FaxColumn] = System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class OrdersRow : System.Data.DataRow {
            private OrdersDataTable tableOrders;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal OrdersRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableOrders = ((OrdersDataTable)(this.Table));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int OrderID {
                get {
                    return ((int)(this[this.tableOrders.OrderIDColumn]));
                }
                set {
                    this[this.tableOrders.OrderIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int CompanyID {
                get {
                    try {
                        return ((int)(this[this.tableOrders.CompanyIDColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrders.CompanyIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int ContactID {
                get {
                    try {
                        return ((int)(this[this.tableOrders.ContactIDColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrders.ContactIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public global::System.DateTime OrderDate {
                get {
                    return ((global::System.DateTime)(this[this.tableOrders.OrderDateColumn]));
                }
                set {
                    this[this.tableOrders.OrderDateColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public decimal Freight {
                get {
                    try {
                        return ((decimal)(this[this.tableOrders.FreightColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrders.FreightColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public global::System.DateTime ShipDate {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableOrders.ShipDateColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrders.ShipDateColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int ShipCompanyID {
                get {
                    try {
                        return ((int)(this[this.tableOrders.ShipCompanyIDColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrders.ShipCompanyIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public decimal Discount {
                get {
                    try {
                        return ((decimal)(this[this.tableOrders.DiscountColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrders.DiscountColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsCompanyIDNull() {
                return this.IsNull(this.tableOrders.CompanyIDColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetCompanyIDNull() {
                this[this.tableOrders.CompanyIDColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsContactIDNull() {
                return this.IsNull(this.tableOrders.ContactIDColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetContactIDNull() {
                this[this.tableOrders.ContactIDColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsFreightNull() {
                return this.IsNull(this.tableOrders.FreightColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetFreightNull() {
                this[this.tableOrders.FreightColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsShipDateNull() {
                return this.IsNull(this.tableOrders.ShipDateColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetShipDateNull() {
                this[this.tableOrders.ShipDateColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsShipCompanyIDNull() {
                return this.IsNull(this.tableOrders.ShipCompanyIDColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetShipCompanyIDNull() {
                this[this.tableOrders.ShipCompanyIDColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDiscountNull() {
                return this.IsNull(this.tableOrders.DiscountColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetDiscountNull() {
                this[this.tableOrders.DiscountColumn] = System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class Product_CategoriesRow : System.Data.DataRow {
            private Product_CategoriesDataTable tableProduct_Categories;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal Product_CategoriesRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableProduct_Categories = ((Product_CategoriesDataTable)(this.Table));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int CategoryID {
                get {
                    return ((int)(this[this.tableProduct_Categories.CategoryIDColumn]));
                }
                set {
                    this[this.tableProduct_Categories.CategoryIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public string CategoryName {
                get {
                    return ((string)(this[this.tableProduct_Categories.CategoryNameColumn]));
                }
                set {
                    this[this.tableProduct_Categories.CategoryNameColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int ParentCategory {
                get {
                    try {
                        return ((int)(this[this.tableProduct_Categories.ParentCategoryColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableProduct_Categories.ParentCategoryColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsParentCategoryNull() {
                return this.IsNull(this.tableProduct_Categories.ParentCategoryColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetParentCategoryNull() {
                this[this.tableProduct_Categories.ParentCategoryColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow[] GetProductsRows() {
                return ((ProductsRow[])(this.GetChildRows(this.Table.ChildRelations["product_category"])));
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class Order_DetailsRow : System.Data.DataRow {
            private Order_DetailsDataTable tableOrder_Details;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal Order_DetailsRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableOrder_Details = ((Order_DetailsDataTable)(this.Table));
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int OrderID {
                get {
                    return ((int)(this[this.tableOrder_Details.OrderIDColumn]));
                }
                set {
                    this[this.tableOrder_Details.OrderIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int ProductID {
                get {
                    return ((int)(this[this.tableOrder_Details.ProductIDColumn]));
                }
                set {
                    this[this.tableOrder_Details.ProductIDColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public decimal Price {
                get {
                    try {
                        return ((decimal)(this[this.tableOrder_Details.PriceColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrder_Details.PriceColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public int Quantity {
                get {
                    try {
                        return ((int)(this[this.tableOrder_Details.QuantityColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOrder_Details.QuantityColumn] = value;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public ProductsRow ProductsRow {
                get {
                    return ((ProductsRow)(this.GetParentRow(this.Table.ParentRelations["orderdetails_product"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["orderdetails_product"]);
                }
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPriceNull() {
                return this.IsNull(this.tableOrder_Details.PriceColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetPriceNull() {
                this[this.tableOrder_Details.PriceColumn] = System.Convert.DBNull;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsQuantityNull() {
                return this.IsNull(this.tableOrder_Details.QuantityColumn);
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public void SetQuantityNull() {
                this[this.tableOrder_Details.QuantityColumn] = System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class CompanyRowChangeEvent : EventArgs {
            private CompanyRow eventRow;
            private DataRowAction eventAction;
            [System.Diagnostics.DebuggerNonUserCode()]
            public CompanyRowChangeEvent(CompanyRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public CompanyRow Row {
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
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class Person_ContactRowChangeEvent : EventArgs {
            private Person_ContactRow eventRow;
            private DataRowAction eventAction;
            [System.Diagnostics.DebuggerNonUserCode()]
            public Person_ContactRowChangeEvent(Person_ContactRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public Person_ContactRow Row {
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
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class OrdersRowChangeEvent : EventArgs {
            private OrdersRow eventRow;
            private DataRowAction eventAction;
            [System.Diagnostics.DebuggerNonUserCode()]
            public OrdersRowChangeEvent(OrdersRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public OrdersRow Row {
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
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class Product_CategoriesRowChangeEvent : EventArgs {
            private Product_CategoriesRow eventRow;
            private DataRowAction eventAction;
            [System.Diagnostics.DebuggerNonUserCode()]
            public Product_CategoriesRowChangeEvent(Product_CategoriesRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public Product_CategoriesRow Row {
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
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Devart.Common.DataSetGenerator.TypedDataSetGenerator", "5.0.724.0")]
        public class Order_DetailsRowChangeEvent : EventArgs {
            private Order_DetailsRow eventRow;
            private DataRowAction eventAction;
            [System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRowChangeEvent(Order_DetailsRow row, DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            public Order_DetailsRow Row {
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
