-- Stand-in for SQL Server's Northwind sample database, in SQLite's dialect: a few made-up rows,
-- the views that NorthwindDA reads and, in Procedures, the bodies of the procedures it calls.
-- Dates are stored as 'yyyy-MM-dd HH:mm:ss' text.

CREATE TABLE Categories (CategoryID int PRIMARY KEY, CategoryName nvarchar(15), Description ntext);
INSERT INTO Categories VALUES (1, 'Beverages', 'Soft drinks, coffees, teas');
INSERT INTO Categories VALUES (2, 'Condiments', 'Sauces, relishes and spreads');
INSERT INTO Categories VALUES (3, 'Confections', 'Desserts, candies and sweet breads');

CREATE TABLE Suppliers (SupplierID int PRIMARY KEY, CompanyName nvarchar(40), ContactName nvarchar(30),
  Address nvarchar(60), City nvarchar(15), Country nvarchar(15), Phone nvarchar(24));
INSERT INTO Suppliers VALUES (1, 'Harbour Drinks Ltd.', 'Ada Brook', '4 Quay Lane', 'Bristol', 'UK', '0117 555 0101');
INSERT INTO Suppliers VALUES (2, 'Valley Pantry', 'Ben Ortiz', '18 Mill Road', 'Lyon', 'France', '04 55 01 02');

CREATE TABLE Products (ProductID int PRIMARY KEY, ProductName nvarchar(40), SupplierID int, CategoryID int,
  QuantityPerUnit nvarchar(20), UnitPrice money, UnitsInStock smallint, UnitsOnOrder smallint,
  ReorderLevel smallint, Discontinued bit);
INSERT INTO Products VALUES (1, 'Amber Tea', 1, 1, '10 boxes x 20 bags', 18.00, 39, 0, 10, 0);
INSERT INTO Products VALUES (2, 'Brook Lager', 1, 1, '24 - 12 oz bottles', 14.00, 17, 40, 25, 0);
INSERT INTO Products VALUES (3, 'Citrus Syrup', 2, 2, '12 - 550 ml bottles', 10.00, 13, 70, 25, 0);
INSERT INTO Products VALUES (4, 'Dune Spice Mix', 2, 2, '48 - 6 oz jars', 22.00, 53, 0, 0, 0);
INSERT INTO Products VALUES (5, 'Ember Hot Sauce', 2, 2, '36 boxes', 21.35, 0, 0, 0, 1);
INSERT INTO Products VALUES (6, 'Fig Preserve', 2, 2, '12 - 8 oz jars', 25.00, 120, 0, 25, 0);
INSERT INTO Products VALUES (7, 'Grove Coffee', 1, 1, '16 - 500 g tins', 46.00, 17, 0, 0, 0);
INSERT INTO Products VALUES (8, 'Honey Biscuits', 2, 3, '10 boxes x 12 pieces', 9.20, 29, 0, 10, 0);
INSERT INTO Products VALUES (9, 'Iced Cocoa', 1, 1, '12 - 355 ml cans', 4.50, 20, 0, 0, 0);
INSERT INTO Products VALUES (10, 'Juniper Tonic', 1, 1, '24 - 0.5 l bottles', 7.75, 125, 0, 25, 0);
INSERT INTO Products VALUES (11, 'Kettle Toffee', 2, 3, '24 - 250 g bags', 81.00, 40, 0, 0, 0);
INSERT INTO Products VALUES (12, 'Lemon Tart', 2, 3, '10 - 4 oz boxes', 31.23, 15, 0, 5, 0);

CREATE TABLE Customers (CustomerID nchar(5) PRIMARY KEY, CompanyName nvarchar(40), ContactName nvarchar(30),
  Address nvarchar(60), City nvarchar(15), Region nvarchar(15), PostalCode nvarchar(10), Country nvarchar(15),
  Phone nvarchar(24));
INSERT INTO Customers VALUES ('ACORN', 'Acorn Traders', 'Clara Wend', '12 Oak Street', 'Bristol', NULL, 'BS1 4DJ', 'UK', '0117 555 0199');
INSERT INTO Customers VALUES ('BLUEB', 'Bluebell Market', 'Dan Frey', '7 Rue Verte', 'Lyon', NULL, '69002', 'France', '04 55 09 09');
INSERT INTO Customers VALUES ('CEDAR', 'Cedar Corner Shop', 'Eva Lind', '3 Pine Road', 'Portland', 'OR', '97201', 'USA', '(503) 555-0133');

CREATE TABLE Employees (EmployeeID int PRIMARY KEY, LastName nvarchar(20), FirstName nvarchar(10),
  Title nvarchar(30), Country nvarchar(15));
INSERT INTO Employees VALUES (1, 'Marsh', 'Nina', 'Sales Representative', 'USA');
INSERT INTO Employees VALUES (2, 'Okafor', 'Paul', 'Sales Manager', 'UK');

CREATE TABLE Shippers (ShipperID int PRIMARY KEY, CompanyName nvarchar(40), Phone nvarchar(24));
INSERT INTO Shippers VALUES (1, 'Swift Parcel', '(503) 555-0184');
INSERT INTO Shippers VALUES (2, 'Harbour Freight', '0117 555 0142');

CREATE TABLE Orders (OrderID int PRIMARY KEY, CustomerID nchar(5), EmployeeID int, OrderDate datetime,
  RequiredDate datetime, ShippedDate datetime, ShipVia int, Freight money, ShipName nvarchar(40),
  ShipAddress nvarchar(60), ShipCity nvarchar(15), ShipRegion nvarchar(15), ShipPostalCode nvarchar(10),
  ShipCountry nvarchar(15));
INSERT INTO Orders VALUES (10248, 'ACORN', 2, '1997-07-04 00:00:00', '1997-08-01 00:00:00', '1997-07-16 00:00:00', 1, 32.38, 'Acorn Traders', '12 Oak Street', 'Bristol', NULL, 'BS1 4DJ', 'UK');
INSERT INTO Orders VALUES (10249, 'BLUEB', 1, '1997-09-05 00:00:00', '1997-10-16 00:00:00', '1997-09-10 00:00:00', 2, 11.61, 'Bluebell Market', '7 Rue Verte', 'Lyon', NULL, '69002', 'France');
INSERT INTO Orders VALUES (10250, 'ACORN', 1, '1997-12-08 00:00:00', '1998-01-05 00:00:00', '1997-12-12 00:00:00', 2, 65.83, 'Acorn Traders', '12 Oak Street', 'Bristol', NULL, 'BS1 4DJ', 'UK');
INSERT INTO Orders VALUES (10251, 'CEDAR', 2, '1998-02-08 00:00:00', '1998-03-08 00:00:00', '1998-02-15 00:00:00', 1, 41.34, 'Cedar Corner Shop', '3 Pine Road', 'Portland', 'OR', '97201', 'USA');
INSERT INTO Orders VALUES (10252, 'BLUEB', 2, '1998-04-09 00:00:00', '1998-05-07 00:00:00', NULL, 1, 51.30, 'Bluebell Market', '7 Rue Verte', 'Lyon', NULL, '69002', 'France');

CREATE TABLE "Order Details" (OrderID int, ProductID int, UnitPrice money, Quantity smallint, Discount real,
  PRIMARY KEY (OrderID, ProductID));
INSERT INTO "Order Details" VALUES (10248, 2, 14.00, 12, 0);
INSERT INTO "Order Details" VALUES (10248, 7, 46.00, 10, 0);
INSERT INTO "Order Details" VALUES (10248, 8, 9.20, 5, 0.1);
INSERT INTO "Order Details" VALUES (10249, 1, 18.00, 9, 0);
INSERT INTO "Order Details" VALUES (10249, 11, 81.00, 40, 0);
INSERT INTO "Order Details" VALUES (10250, 3, 10.00, 10, 0);
INSERT INTO "Order Details" VALUES (10250, 12, 31.23, 35, 0.15);
INSERT INTO "Order Details" VALUES (10251, 4, 22.00, 6, 0.05);
INSERT INTO "Order Details" VALUES (10251, 6, 25.00, 15, 0.05);
INSERT INTO "Order Details" VALUES (10252, 9, 4.50, 40, 0);
INSERT INTO "Order Details" VALUES (10252, 10, 7.75, 20, 0.25);

CREATE VIEW "Order Details Extended" AS
  SELECT d.OrderID, d.ProductID, p.ProductName, d.UnitPrice, d.Quantity, d.Discount,
    ROUND(d.UnitPrice * d.Quantity * (1 - d.Discount), 2) AS ExtendedPrice
  FROM "Order Details" d JOIN Products p ON p.ProductID = d.ProductID;

CREATE VIEW "Order Subtotals" AS
  SELECT OrderID, SUM(ExtendedPrice) AS Subtotal FROM "Order Details Extended" GROUP BY OrderID;

CREATE VIEW "Alphabetical list of products" AS
  SELECT p.*, c.CategoryName FROM Products p JOIN Categories c ON c.CategoryID = p.CategoryID
  WHERE p.Discontinued = 0 ORDER BY p.ProductName;

CREATE VIEW "Category Sales for 1997" AS
  SELECT c.CategoryName, SUM(e.ExtendedPrice) AS CategorySales
  FROM "Order Details Extended" e JOIN Orders o ON o.OrderID = e.OrderID
  JOIN Products p ON p.ProductID = e.ProductID JOIN Categories c ON c.CategoryID = p.CategoryID
  WHERE o.ShippedDate BETWEEN '1997-01-01' AND '1997-12-31 23:59:59' GROUP BY c.CategoryName;

CREATE VIEW "Current Product List" AS
  SELECT ProductID, ProductName FROM Products WHERE Discontinued = 0 ORDER BY ProductName;

CREATE VIEW "Customer and Suppliers by City" AS
  SELECT City, CompanyName, ContactName, 'Customers' AS Relationship FROM Customers
  UNION SELECT City, CompanyName, ContactName, 'Suppliers' FROM Suppliers ORDER BY City, CompanyName;

CREATE VIEW "Orders Qry" AS
  SELECT o.*, c.CompanyName, c.Address, c.City, c.Region, c.PostalCode, c.Country
  FROM Orders o JOIN Customers c ON c.CustomerID = o.CustomerID;

CREATE VIEW Invoices AS
  SELECT o.ShipName, o.ShipAddress, o.ShipCity, o.ShipRegion, o.ShipPostalCode, o.ShipCountry, o.CustomerID,
    c.CompanyName AS CustomerName, c.Address, c.City, c.Region, c.PostalCode, c.Country,
    m.FirstName || ' ' || m.LastName AS Salesperson, o.OrderID, o.OrderDate, o.RequiredDate, o.ShippedDate,
    s.CompanyName AS ShipperName, e.ProductID, e.ProductName, e.UnitPrice, e.Quantity, e.Discount,
    e.ExtendedPrice, o.Freight
  FROM Orders o JOIN Customers c ON c.CustomerID = o.CustomerID JOIN Employees m ON m.EmployeeID = o.EmployeeID
  JOIN Shippers s ON s.ShipperID = o.ShipVia JOIN "Order Details Extended" e ON e.OrderID = o.OrderID;

CREATE TABLE Procedures (Name text PRIMARY KEY, Body text);
INSERT INTO Procedures VALUES ('Ten Most Expensive Products',
  'SELECT ProductName AS TenMostExpensiveProducts, UnitPrice FROM Products ORDER BY UnitPrice DESC LIMIT 10');
INSERT INTO Procedures VALUES ('Employee Sales by Country',
  'SELECT m.Country, m.LastName, m.FirstName, o.ShippedDate, o.OrderID, s.Subtotal AS SaleAmount
   FROM Employees m JOIN Orders o ON o.EmployeeID = m.EmployeeID JOIN "Order Subtotals" s ON s.OrderID = o.OrderID
   WHERE o.ShippedDate BETWEEN @Beginning_Date AND @Ending_Date ORDER BY m.Country, m.LastName, o.OrderID');
INSERT INTO Procedures VALUES ('Sales by Year',
  'SELECT o.ShippedDate, o.OrderID, s.Subtotal, strftime(''%Y'', o.ShippedDate) AS Year
   FROM Orders o JOIN "Order Subtotals" s ON s.OrderID = o.OrderID
   WHERE o.ShippedDate BETWEEN @Beginning_Date AND @Ending_Date ORDER BY o.ShippedDate');
INSERT INTO Procedures VALUES ('CustOrdersDetail',
  'SELECT ProductName, ROUND(UnitPrice, 2) AS UnitPrice, Quantity, CAST(Discount * 100 AS int) AS Discount,
     ExtendedPrice FROM "Order Details Extended" WHERE OrderID = @OrderID ORDER BY ProductName');
INSERT INTO Procedures VALUES ('CustOrdersOrders',
  'SELECT OrderID, OrderDate, RequiredDate, ShippedDate FROM Orders WHERE CustomerID = @CustomerID ORDER BY OrderID');
INSERT INTO Procedures VALUES ('CustOrderHist',
  'SELECT e.ProductName, SUM(e.Quantity) AS Total FROM "Order Details Extended" e JOIN Orders o ON o.OrderID = e.OrderID
   WHERE o.CustomerID = @CustomerID GROUP BY e.ProductName ORDER BY e.ProductName');
INSERT INTO Procedures VALUES ('SalesByCategory',
  'SELECT e.ProductName, ROUND(SUM(e.ExtendedPrice), 0) AS TotalPurchase
   FROM "Order Details Extended" e JOIN Orders o ON o.OrderID = e.OrderID
   JOIN Products p ON p.ProductID = e.ProductID JOIN Categories c ON c.CategoryID = p.CategoryID
   WHERE c.CategoryName = @CategoryName
     AND strftime(''%Y'', o.OrderDate) = CASE WHEN @OrdYear IN (''1996'', ''1997'', ''1998'') THEN @OrdYear ELSE ''1998'' END
   GROUP BY e.ProductName ORDER BY e.ProductName');
