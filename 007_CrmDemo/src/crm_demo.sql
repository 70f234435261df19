-- The tables of the CRM demo (CrmDemoDataSet). Names are quoted as the data set's commands quote
-- them, so they keep their case. Runs on DB2 and, through the DB2 stand-in, on PostgreSQL.

CREATE TABLE "Company" (
  "CompanyID" INTEGER NOT NULL PRIMARY KEY,
  "CompanyName" VARCHAR(40) NOT NULL,
  "PrimaryContact" INTEGER,
  "Web" VARCHAR(50),
  "Email" VARCHAR(50),
  "AddressTitle" VARCHAR(50),
  "Address" VARCHAR(60),
  "City" VARCHAR(30),
  "Region" VARCHAR(20),
  "PostalCode" VARCHAR(15),
  "Country" VARCHAR(20),
  "Phone" VARCHAR(25),
  "Fax" VARCHAR(20)
);

CREATE TABLE "Person Contact" (
  "ContactID" INTEGER NOT NULL PRIMARY KEY,
  "Title" VARCHAR(5),
  "FirstName" VARCHAR(30),
  "MiddleName" VARCHAR(30),
  "LastName" VARCHAR(30),
  "CompanyID" INTEGER,
  "HomePhone" VARCHAR(25),
  "MobilePhone" VARCHAR(25),
  "AddressTitle" VARCHAR(50),
  "Address" VARCHAR(60),
  "City" VARCHAR(30),
  "Region" VARCHAR(20),
  "PostalCode" VARCHAR(15),
  "Country" VARCHAR(20),
  "Phone" VARCHAR(25),
  "Fax" VARCHAR(20)
);

CREATE TABLE "Orders" (
  "OrderID" INTEGER NOT NULL PRIMARY KEY,
  "CompanyID" INTEGER,
  "ContactID" INTEGER,
  "OrderDate" TIMESTAMP NOT NULL,
  "Freight" DECIMAL(15,4),
  "ShipDate" TIMESTAMP,
  "ShipCompanyID" INTEGER,
  "Discount" DECIMAL(15,4)
);

CREATE TABLE "Product_Categories" (
  "CategoryID" INTEGER NOT NULL PRIMARY KEY,
  "CategoryName" VARCHAR(40) NOT NULL,
  "ParentCategory" INTEGER
);

CREATE TABLE "Products" (
  "ProductID" INTEGER NOT NULL PRIMARY KEY,
  "ProductName" VARCHAR(50) NOT NULL,
  "CategoryID" INTEGER,
  "UnitName" VARCHAR(10),
  "UnitScale" SMALLINT,
  "InStock" INTEGER,
  "Price" DECIMAL(15,4),
  "DiscontinuedPrice" DECIMAL(15,4),
  "Discontinued" SMALLINT NOT NULL,
  CONSTRAINT "product_category" FOREIGN KEY ("CategoryID") REFERENCES "Product_Categories" ("CategoryID")
);

CREATE TABLE "Order_Details" (
  "OrderID" INTEGER NOT NULL,
  "ProductID" INTEGER NOT NULL,
  "Price" DECIMAL(15,4),
  "Quantity" INTEGER,
  PRIMARY KEY ("OrderID", "ProductID"),
  CONSTRAINT "orderdetails_product" FOREIGN KEY ("ProductID") REFERENCES "Products" ("ProductID")
);
