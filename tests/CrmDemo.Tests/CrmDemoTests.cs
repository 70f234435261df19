/*
 * Runs the demo program's Fill and Update against the demo tables, which the CrmDemoDb fixture
 * recreates once for the class, so all three tests share one database. Each test works in its own
 * key range (101, 201, 301), so rows one test writes do not show up in another test's lookups by
 * ID. Every test takes a data set from CrmDemoDb.NewDataSet and closes its table connections in
 * finally, so a failed assertion does not leave them open.
 */
using System;
using System.Data;
using Xunit;

namespace CrmDemo.Tests
{
    public class CrmDemoTests : IClassFixture<CrmDemoDb>
    {
        [Fact]
        public void FillReadsEveryTable()
        {
            // Parents go in before the rows that name them: the company before its contact and
            // order, the category before its product, and the order and product before their
            // detail row.
            CrmDemoDb.Execute("INSERT INTO \"Company\" (\"CompanyID\", \"CompanyName\") VALUES (@p0, @p1)", 101, "Fill Ltd");
            CrmDemoDb.Execute("INSERT INTO \"Person Contact\" (\"ContactID\", \"LastName\", \"CompanyID\") VALUES (@p0, @p1, @p2)", 101, "Smith", 101);
            CrmDemoDb.Execute("INSERT INTO \"Orders\" (\"OrderID\", \"CompanyID\", \"OrderDate\") VALUES (@p0, @p1, @p2)", 101, 101, new DateTime(2024, 5, 1));
            CrmDemoDb.Execute("INSERT INTO \"Product_Categories\" (\"CategoryID\", \"CategoryName\") VALUES (@p0, @p1)", 101, "Tools");
            CrmDemoDb.Execute("INSERT INTO \"Products\" (\"ProductID\", \"ProductName\", \"CategoryID\", \"Discontinued\") VALUES (@p0, @p1, @p2, @p3)", 101, "Hammer", 101, (short)0);
            CrmDemoDb.Execute("INSERT INTO \"Order_Details\" (\"OrderID\", \"ProductID\", \"Quantity\") VALUES (@p0, @p1, @p2)", 101, 101, 3);

            CrmDemoDataSet dataSet = CrmDemoDb.NewDataSet();
            try
            {
                Program.Fill(dataSet);
                Assert.Equal("Fill Ltd", dataSet.Company.FindByCompanyID(101).CompanyName);
                Assert.Equal("Smith", dataSet.Person_Contact.FindByContactID(101).LastName);
                Assert.Equal(new DateTime(2024, 5, 1), dataSet.Orders.FindByOrderID(101).OrderDate);
                // ShipDate is not in the INSERT above, so it reads back as null.
                Assert.True(dataSet.Orders.FindByOrderID(101).IsShipDateNull());
                Assert.Equal("Tools", dataSet.Product_Categories.FindByCategoryID(101).CategoryName);
                // Reaching the category through the product's parent row checks that both tables
                // were filled and that their rows are linked.
                Assert.Equal("Tools", dataSet.Products.FindByProductID(101).Product_CategoriesRow.CategoryName);
                Assert.Equal(3, dataSet.Order_Details.FindByOrderIDProductID(101, 101).Quantity);
                Assert.Equal("Hammer", dataSet.Order_Details.FindByOrderIDProductID(101, 101).ProductsRow.ProductName);
            }
            finally
            {
                CrmDemoDb.Close(dataSet);
            }
        }

        [Fact]
        public void UpdateWritesInsertedChangedAndDeletedRowsBack()
        {
            CrmDemoDataSet dataSet = CrmDemoDb.NewDataSet();
            try
            {
                Program.Fill(dataSet);
                CrmDemoDataSet.CompanyRow company = dataSet.Company.AddCompanyRow(201, "New Co", 0, "new.example.org", null, null, null, "Oslo", null, null, "Norway", null, null);
                // PrimaryContact is cleared to null after the add, so the new company names no
                // contact.
                company.SetPrimaryContactNull();
                dataSet.Person_Contact.AddPerson_ContactRow(201, "Ms", "Ann", null, "Lee", 201, null, null, null, null, null, null, null, null, null, null);
                dataSet.Orders.AddOrdersRow(201, 201, 201, new DateTime(2024, 6, 1), 12.5m, new DateTime(2024, 6, 3), 201, 0m);
                dataSet.Orders.AddOrdersRow(202, 201, 201, new DateTime(2024, 6, 2), 1m, new DateTime(2024, 6, 4), 201, 0m);
                CrmDemoDataSet.Product_CategoriesRow category = dataSet.Product_Categories.AddProduct_CategoriesRow(201, "Paint", 0);
                category.SetParentCategoryNull();
                // The product is given the category row itself, not its ID, so it is linked to the
                // row added just above.
                CrmDemoDataSet.ProductsRow product = dataSet.Products.AddProductsRow(201, "Blue paint", category, "l", 1, 10, 9.99m, 8m, 0);
                CrmDemoDataSet.ProductsRow other = dataSet.Products.AddProductsRow(202, "Red paint", category, "l", 1, 5, 7.5m, 6m, 0);
                dataSet.Order_Details.AddOrder_DetailsRow(201, product, 9.99m, 2);
                dataSet.Order_Details.AddOrder_DetailsRow(201, other, 7.5m, 1);
                // 9 rows were added: 1 company, 1 contact, 2 orders, 1 category, 2 products and 2
                // order details, and Update must report that count.
                Assert.Equal(9, Program.Update(dataSet));

                company.CompanyName = "Renamed Co";
                company.SetWebNull();
                product.Price = 11m;
                dataSet.Order_Details.FindByOrderIDProductID(201, 202).Delete();
                dataSet.Orders.FindByOrderID(202).Delete();
                // 4 changes: the company counts once though two of its columns changed, then the
                // product's price, the deleted detail row and the deleted order.
                Assert.Equal(4, Program.Update(dataSet));
            }
            finally
            {
                CrmDemoDb.Close(dataSet);
            }

            // A fresh data set filled from the database, so the asserts below see what Update
            // wrote, not rows still held in memory.
            CrmDemoDataSet read = CrmDemoDb.NewDataSet();
            try
            {
                Program.Fill(read);
                CrmDemoDataSet.CompanyRow company = read.Company.FindByCompanyID(201);
                Assert.Equal("Renamed Co", company.CompanyName);
                Assert.True(company.IsWebNull());
                Assert.Equal(12.5m, read.Orders.FindByOrderID(201).Freight);
                Assert.Equal("Ann", read.Person_Contact.FindByContactID(201).FirstName);
                CrmDemoDataSet.ProductsRow product = read.Products.FindByProductID(201);
                Assert.Equal(11m, product.Price);
                Assert.Equal("Paint", product.Product_CategoriesRow.CategoryName);
                Assert.Equal(2, read.Product_Categories.FindByCategoryID(201).GetProductsRows().Length);
                // Product 201 keeps only its detail of quantity 2; the detail deleted above
                // belonged to product 202.
                Assert.Equal(2, Assert.Single(product.GetOrder_DetailsRows()).Quantity);
                Assert.Null(read.Order_Details.FindByOrderIDProductID(201, 202));
                Assert.Null(read.Orders.FindByOrderID(202));
            }
            finally
            {
                CrmDemoDb.Close(read);
            }
        }

        [Fact]
        public void UpdateOfARowChangedMeanwhileIsRefused()
        {
            CrmDemoDb.Execute("INSERT INTO \"Company\" (\"CompanyID\", \"CompanyName\", \"City\") VALUES (@p0, @p1, @p2)", 301, "Stale Ltd", "Rome");
            CrmDemoDataSet dataSet = CrmDemoDb.NewDataSet();
            try
            {
                Program.Fill(dataSet);
                // The database row now differs from what Fill read, so the data set's original
                // values no longer match it.
                CrmDemoDb.Execute("UPDATE \"Company\" SET \"City\" = @p0 WHERE \"CompanyID\" = @p1", "Milan", 301);
                dataSet.Company.FindByCompanyID(301).CompanyName = "Overwritten Ltd";
                // The test expects the rename to be refused with DBConcurrencyException, the
                // exception ADO.NET raises when an update command affects no row.
                Assert.Throws<DBConcurrencyException>(() => Program.Update(dataSet));
            }
            finally
            {
                CrmDemoDb.Close(dataSet);
            }
        }
    }
}
