/*
 * Runs the Northwind data-access class against the server whose connection string Fixtures sets
 * up, and checks the rows its procedures and views return. Northwind keeps state between calls:
 * Company stores a company row and a query method's table is kept. GetSet and GetDataStructure
 * build their results from that state. The last test also points the class at an unreachable
 * address and at a server whose view was dropped, and expects SqlException with the connection
 * left closed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NorthwindDA;
using Xunit;

namespace Tests
{
	public class NorthwindTests
	{
		[Fact]
		public void ProceduresReturnRowsComputedFromTheirParameters()
		{
			Northwind northwind = Fixtures.Northwind();

			// Rows are compared by position, so the order the procedure returns is part of what is
			// checked.
			DataTable detail = northwind.CustOrdersDetail(10248);
			Assert.Equal(new[] { "Brook Lager", "Grove Coffee", "Honey Biscuits" }, new[] { detail.Rows[0]["ProductName"], detail.Rows[1]["ProductName"], detail.Rows[2]["ProductName"] });
			Assert.Equal(41.40m, detail.Rows[2]["ExtendedPrice"]);
			Assert.Equal(10, detail.Rows[2]["Discount"]);

			// The two dates bound which orders are returned, and the first two rows are checked by
			// position.
			DataTable sales = northwind.EmployeeSalesByCountry(new DateTime(1997, 9, 1), new DateTime(1997, 12, 31));
			Assert.Equal(new object[] { 10249, 10250 }, new[] { sales.Rows[0]["OrderID"], sales.Rows[1]["OrderID"] });
			Assert.Equal(3402.00m, sales.Rows[0]["SaleAmount"]);

			DataTable top = northwind.TenMostExpensiveProducts();
			Assert.Equal(10, top.Rows.Count);
			Assert.Equal(81.00m, top.Rows[0]["UnitPrice"]);
		}

		[Fact]
		public void ViewsAndGetOrderReadTheirRows()
		{
			Northwind northwind = Fixtures.Northwind();

			DataTable order = northwind.GetOrder(10251);
			// The returned table is named Order, so its merge fields are named Order plus the
			// column.
			Assert.Equal("Order", order.TableName);
			Assert.Single(order.Rows);
			Assert.Equal("Cedar Corner Shop", order.Rows[0]["CompanyName"]);
			Assert.Equal(new DateTime(1998, 2, 8), order.Rows[0]["OrderDate"]);

			// The discontinued product is left out.
			Assert.Equal(11, northwind.AlphabeticalListOfProducts().Rows.Count);
		}

		[Fact]
		public void GetSetPutsTheCompanyFirstAndTheLastQuerySecond()
		{
			Northwind northwind = Fixtures.Northwind();
			CompanyStructure company = new CompanyStructure();
			company.Name = "Meadow Lane Foods";
			company.IssueDate = new DateTime(2026, 12, 1);
			// Company must be called before GetSet so the company table is present. The query made
			// after it becomes the second table.
			northwind.Company(company);
			northwind.CustOrdersOrders("ACORN");

			DataSet set = northwind.GetSet();

			Assert.Equal(new[] { "Company", "CustOrdersOrders" }, new[] { set.Tables[0].TableName, set.Tables[1].TableName });
			Assert.Equal("Meadow Lane Foods", set.Tables[0].Rows[0]["Name"]);
			Assert.Equal(2, set.Tables[1].Rows.Count);

			// A second set after a new query takes the new table, beside the same company.
			northwind.CustOrderHist("ACORN");
			// GetSet rebuilds from the current state and replaces the earlier query's table
			// instead of adding a third.
			set = northwind.GetSet();
			Assert.Equal(new[] { "Company", "CustOrderHist" }, new[] { set.Tables[0].TableName, set.Tables[1].TableName });
		}

		[Fact]
		public void GetDataStructureNamesEachFieldByTableAndColumn()
		{
			Northwind northwind = Fixtures.Northwind();
			// With no company and no query, the structure is only the line break between an empty
			// header line and an empty second line.
			Assert.Equal(Environment.NewLine, northwind.GetDataStructure());
			northwind.Company(new CompanyStructure());
			northwind.CustOrderHist("ACORN");

			string[] lines = northwind.GetDataStructure().Split(new[] { Environment.NewLine }, StringSplitOptions.None);

			// Each name joins table and column, tab-separated, with the company fields first.
			Assert.Equal("CompanyName\tCompanySlogan\tCompanyAddress\tCompanyCity\tCompanyPhone\tCompanyFax\tCompanyEmail\tCompanyContactName\tCompanyIssueDate\tCustOrderHistProductName\tCustOrderHistTotal", lines[0]);
			// The second line holds one space per field, eleven in all, joined by tabs.
			Assert.Equal(" " + string.Concat(System.Linq.Enumerable.Repeat("\t ", 10)), lines[1]);
			// Reading the structure leaves the set at two tables.
			Assert.Equal(2, northwind.GetSet().Tables.Count);
		}

		[Fact]
		public void AnUnknownCustomerHasNoRowsAndAnUnreachableServerRaisesSqlException()
		{
			Northwind northwind = Fixtures.Northwind();
			// An unknown customer gives an empty table, not an exception.
			Assert.Empty(northwind.CustOrdersOrders("NONE").Rows);

			northwind.ConnectionString = "Data Source=127.0.0.1,1;User ID=northwind;Password=northwind;Connect Timeout=2";
			// Port 1 with a two-second timeout does not connect, and the failure surfaces as
			// SqlException.
			Assert.Throws<SqlException>(() => northwind.Invoices());

			// A query that fails on the server closes its connection all the same.
			SqlServer.TdsServer server = new SqlServer.TdsServer(0);
			server.Start();
			// Pooling is off, so each SqlConnection opens its own connection instead of reusing a
			// pooled one.
			northwind.ConnectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=northwind;Password=northwind;Pooling=false";
			using (SqlConnection cnn = new SqlConnection(northwind.ConnectionString))
			{
				cnn.Open();
				// Dropping the view makes the next Invoices query fail on the server instead of at
				// connect time.
				new SqlCommand("DROP VIEW Invoices", cnn).ExecuteNonQuery();
			}
			Assert.Throws<SqlException>(() => northwind.Invoices());
			// The private cnn field is read by reflection to confirm the failed query still closed
			// it.
			Assert.Equal(ConnectionState.Closed, Fixtures.Get<SqlConnection>(northwind, "cnn").State);
		}
	}
}
