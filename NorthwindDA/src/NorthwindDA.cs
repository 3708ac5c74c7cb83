/*
 * Runs fixed queries against a SQL Server database and returns each result as a named DataTable,
 * calling either stored procedures or SELECT statements over named sources. Every query method
 * follows the same path: open a new connection from the current connection string, build the
 * command and its typed parameters, fill a fresh table, and close the connection in a finally
 * block. The latest query result is kept in dtData and the one-row company header built by Company
 * is kept in dtCompany. GetSet and GetDataStructure combine copies of those two tables, so they
 * reflect whichever query and Company call ran last. CompanyStructure carries the header values
 * that Company copies into its row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace NorthwindDA
{
  /// <summary>
  /// Holds state between calls: a query followed by GetSet or GetDataStructure depends on that
  /// query having stored its table in dtData first.
  /// </summary>
  public class Northwind
  {
    /// <summary>
    /// Result of the most recent query method, replaced by each one; null until the first query
    /// runs.
    /// </summary>
    private DataTable dtData;
    /// <summary>
    /// One-row header table built by Company; null until Company is called, in which case GetSet
    /// leaves it out.
    /// </summary>
    private DataTable dtCompany;
    /// <summary>
    /// Overwritten by every GetSet call, so a caller holding an earlier set keeps its own tables.
    /// </summary>
    private DataSet dsData;

    //Create a connection
    private SqlConnection cnn;
    //Get Connection String value from config AppSettings
    private string cnnString = ConfigurationSettings.AppSettings["ConnectionString"];


    public Northwind()
    {
    }

    /// <summary>
    /// Builds a new connection on each call from cnnString as it is at that moment, so a value
    /// assigned through ConnectionString applies to the next query. This runs before each query's
    /// try block, so a failure to open goes straight to the caller.
    /// </summary>
    private void OpenConnection()
    {
      cnn = new SqlConnection(cnnString);
      //Open connection
      cnn.Open();
    }
    /// <summary>
    /// Closes the connection made by the latest OpenConnection; each query calls it from its
    /// finally block, so the connection closes whether Fill succeeds or throws.
    /// </summary>
    private void CloseConnection()
    {
      //Close connection
      cnn.Close();
    }
    /// <summary>
    /// Replaces the value read from AppSettings; since OpenConnection reads the field on every
    /// call, setting it between queries switches databases for the later ones.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        return cnnString;
      }
      set
      {
        cnnString = value;
      }
    }




    /// <summary>
    /// Adds the company table before the data table, so Tables[0] is "Company" when both exist. If
    /// neither table has been built yet, the set named "Northwind" is returned with no tables.
    /// </summary>
    public DataSet GetSet()
    {
      dsData = new DataSet("Northwind");
      if( null != dtCompany)
      {
        // A DataTable can belong to only one DataSet, and the company table outlives each set, so
        // every set gets copies of the tables.
        dsData.Tables.Add(dtCompany.Copy());
      }
      if( null != dtData)
      {
        dsData.Tables.Add(dtData.Copy());
      }
      return dsData;
    }

    /// <summary>
    /// Returns two lines: a tab-separated header where each entry is a table name joined to a
    /// column name, and a second line with one blank field per column.
    /// </summary>
    public string GetDataStructure()
    {
      // The data set is built anew from the tables that exist at this point, so the header follows
      // the latest Company and query.
      dsData = GetSet();

      string DataStructure = String.Empty;
      string empty = String.Empty;

      foreach (DataTable dt in dsData.Tables)
      {
        for (int col = 0; col < dt.Columns.Count; col++)
        {
          // Only the very first column across all tables gets no leading tab. For Company's first
          // two columns this gives "CompanyName\tCompanySlogan" and, on the blank line, " \t ".
          if (DataStructure == String.Empty)
          {
            DataStructure = DataStructure + dt.TableName + dt.Columns[col].ColumnName;
            empty = empty + " ";
          }
          else
          {
            DataStructure = DataStructure + "\t" + dt.TableName + dt.Columns[col].ColumnName;
            empty = empty + "\t " ;
          }
        }
      }
      // With no tables, or tables without columns, the result is just the newline.
      return DataStructure + System.Environment.NewLine + empty;
    }


    /// <summary>
    /// Calls the bracketed stored procedure with no parameters; the filled table is named after the
    /// method and becomes dtData.
    /// </summary>
    public DataTable TenMostExpensiveProducts()
    {
      OpenConnection();
      //Create command
      SqlCommand cmd = new SqlCommand("[Ten Most Expensive Products]", cnn);
      cmd.CommandType = System.Data.CommandType.StoredProcedure;
      //Create DataAdapter
      SqlDataAdapter da = new SqlDataAdapter();
      da.SelectCommand = cmd;
      dtData = new DataTable("TenMostExpensiveProducts");
      try
      {
        da.Fill(dtData);
      }
      finally
      {
        CloseConnection();
      }
      return dtData;
    }

    /// <summary>
    /// Both dates go out as SqlDbType.DateTime, so values before 1753, such as DateTime.MinValue,
    /// fall outside that type's range and make the call fail.
    /// </summary>
    public DataTable EmployeeSalesByCountry(DateTime xStartDate , DateTime xEndDate)
    {
      OpenConnection();
      //Create command
      SqlCommand cmd = new SqlCommand("[Employee Sales by Country]", cnn);
      cmd.CommandType = System.Data.CommandType.StoredProcedure;

      //Create Param
      SqlParameter prm = new SqlParameter("@Beginning_Date", System.Data.SqlDbType.DateTime);
      prm.Value = xStartDate;
      cmd.Parameters.Add(prm);

      prm = new SqlParameter("@Ending_Date", System.Data.SqlDbType.DateTime);
      prm.Value = xEndDate;
      cmd.Parameters.Add(prm);
      
      //Create DataAdapter
      SqlDataAdapter da = new SqlDataAdapter();
      da.SelectCommand = cmd;
      dtData = new DataTable("EmployeeSalesByCountry");
      try
      {
        da.Fill(dtData);
      }
      finally
      {
        CloseConnection();
      }
      return dtData;
    }

    /// <summary>
    /// Same path as EmployeeSalesByCountry against another procedure, with the same date parameter
    /// names and types.
    /// </summary>
    public DataTable SalesByYear(DateTime xStartDate , DateTime xEndDate)
    {
      OpenConnection();
      //Create command
      SqlCommand cmd = new SqlCommand("[Sales by Year]", cnn);
      cmd.CommandType = System.Data.CommandType.StoredProcedure;

      //Create Param
      SqlParameter prm = new SqlParameter("@Beginning_Date", System.Data.SqlDbType.DateTime);
      prm.Value = xStartDate;
      cmd.Parameters.Add(prm);

      prm = new SqlParameter("@Ending_Date", System.Data.SqlDbType.DateTime);
      prm.Value = xEndDate;
      cmd.Parameters.Add(prm);

      //Create DataAdapter
      SqlDataAdapter da = new SqlDataAdapter();
      da.SelectCommand = cmd;
      dtData = new DataTable("SalesByYear");
      try
      {
        da.Fill(dtData);
      }
      finally
      {
        CloseConnection();
      }
      return dtData;
    }

    /// <summary>
    /// The order number is sent as an Int parameter; an ID with no details yields a table with
    /// columns but no rows.
    /// </summary>
    public DataTable CustOrdersDetail(int xOrderID)
    {
      OpenConnection();
      //Create command
      SqlCommand cmd = new SqlCommand("CustOrdersDetail", cnn);
      cmd.CommandType = System.Data.CommandType.StoredProcedure;

      //Create Param
      SqlParameter prm = new SqlParameter("@OrderID", System.Data.SqlDbType.Int);
      prm.Value = xOrderID;
      cmd.Parameters.Add(prm);

      //Create DataAdapter
      SqlDataAdapter da = new SqlDataAdapter();
      da.SelectCommand = cmd;
      dtData = new DataTable("CustOrdersDetail");
      try
      {
        da.Fill(dtData);
      }
      finally
      {
        CloseConnection();
      }
      return dtData;
    }

    /// <summary>
    /// The customer ID parameter is NChar with size 5, so at most five characters are sent.
    /// </summary>
    public DataTable CustOrdersOrders(string xCustomerID)
    {
      OpenConnection();
      //Create command
      SqlCommand cmd = new SqlCommand("CustOrdersOrders", cnn);
      cmd.CommandType = System.Data.CommandType.StoredProcedure;
      SqlParameter prm = new SqlParameter("@CustomerID", System.Data.SqlDbType.NChar,5);
      prm.Value = xCustomerID;
      cmd.Parameters.Add(prm);

      //Create DataAdapter
      SqlDataAdapter da = new SqlDataAdapter();
      da.SelectCommand = cmd;
      dtData = new DataTable("CustOrdersOrders");
      try
      {
        da.Fill(dtData);
      }
      finally
      {
        CloseConnection();
      }
      return dtData;
    }
    
    /// <summary>
    /// Same parameter setup as CustOrdersOrders, but calls a different procedure and names the
    /// table "CustOrderHist".
    /// </summary>
    public DataTable CustOrderHist(string xCustomerID)
    {
      OpenConnection();
      //Create command
      SqlCommand cmd = new SqlCommand("CustOrderHist", cnn);
      cmd.CommandType = System.Data.CommandType.StoredProcedure;

      //Create Param
      SqlParameter prm = new SqlParameter("@CustomerID", System.Data.SqlDbType.NChar,5);
      prm.Value = xCustomerID;
      cmd.Parameters.Add(prm);

      //Create DataAdapter
      SqlDataAdapter da = new SqlDataAdapter();
      da.SelectCommand = cmd;
      dtData = new DataTable("CustOrderHist");
      try
      {
        da.Fill(dtData);
      }
      finally
      {
        CloseConnection();
      }
      return dtData;
    }

      /// <summary>
      /// Both arguments are strings. The year is passed as four characters, for example "1997", and
      /// the category name as at most fifteen.
      /// </summary>
      public DataTable SalesByCategory(string xCategoryName, string xOrdYear)
      {
        OpenConnection();
          //Create command
        SqlCommand cmd = new SqlCommand("SalesByCategory", cnn);
        cmd.CommandType = System.Data.CommandType.StoredProcedure;


        //Create Params
        SqlParameter prm = new SqlParameter("@CategoryName", System.Data.SqlDbType.NChar, 15);
        prm.Value = xCategoryName;
        cmd.Parameters.Add(prm);
        // The same variable is reused for the second parameter; the first one is already in
        // cmd.Parameters, so reassigning the variable does not remove it.
        prm = new SqlParameter("@OrdYear", System.Data.SqlDbType.NChar, 4);
        prm.Value = xOrdYear;
        cmd.Parameters.Add(prm);

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("SalesByCategory");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }

      /// <summary>
      /// Builds the header table in memory without touching the database, replacing any earlier
      /// dtCompany. Call it before GetSet or GetDataStructure so the header is included.
      /// </summary>
      public DataTable Company(CompanyStructure company)
      {
        dtCompany = new DataTable("Company");
        dtCompany.Columns.Add(new DataColumn("Name", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("Slogan", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("Address", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("City", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("Phone", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("Fax", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("Email", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("ContactName", typeof(string)) );
        dtCompany.Columns.Add(new DataColumn("IssueDate", typeof(DateTime)) );

        // The indices 0 to 8 follow the order in which the columns were added above, so reordering
        // those Add calls would move values into the wrong columns.
        DataRow dr = dtCompany.NewRow();
        dr[0] = company.Name;
        dr[1] = company.Slogan;
        dr[2] = company.Address;
        dr[3] = company.City;
        dr[4] = company.Phone;
        dr[5] = company.Fax;
        dr[6] = company.Email;
        dr[7] = company.ContactName;
        dr[8] = company.IssueDate;
        // Exactly one row is added, so the header table always has a single row.
        dtCompany.Rows.Add(dr);
        return dtCompany;
      }

      /// <summary>
      /// Plain text SELECT with no parameters; the bracketed name allows spaces in the source name.
      /// </summary>
      public DataTable AlphabeticalListOfProducts()
      {
        OpenConnection();
          //Create command
        SqlCommand cmd = new SqlCommand("SELECT * FROM [Alphabetical list of products]", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("AlphabeticalListOfProducts");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// Same text-query path as AlphabeticalListOfProducts, reading a different named source.
      /// </summary>
      public DataTable CategorySalesFor1997()
      {
        OpenConnection();
          //Create command
        SqlCommand cmd = new SqlCommand("SELECT * FROM [Category Sales for 1997]", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("CategorySalesFor1997");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// Same text-query path, returning every row of the named source into a table named after the
      /// method.
      /// </summary>
      public DataTable CurrentProductList()
      {
        OpenConnection();
        //Create command
      	SqlCommand cmd = new SqlCommand("SELECT * FROM [Current Product List]", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("CurrentProductList");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// Same text-query path; the result replaces dtData like every other query.
      /// </summary>
      public DataTable CustomerAndSuppliersByCity()
      {
        OpenConnection();
        //Create command
      	SqlCommand cmd = new SqlCommand("SELECT * FROM [Customer and Suppliers by City]", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("CustomerAndSuppliersByCity");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// The source name has no spaces, so it is written without brackets.
      /// </summary>
      public DataTable Invoices()
      {
        OpenConnection();
      //Create command
      	SqlCommand cmd = new SqlCommand("SELECT * FROM Invoices", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("Invoices");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// Same text-query path as the methods above, over another bracketed source.
      /// </summary>
      public DataTable OrderDetailsExtended()
      {
        OpenConnection();
        //Create command
      	SqlCommand cmd = new SqlCommand("SELECT * FROM [Order Details Extended]", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("OrderDetailsExtended");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// Reads every row of the source that GetOrder filters by OrderID.
      /// </summary>
      public DataTable Orders_Qry()
      {
      OpenConnection();
      //Create command
      	SqlCommand cmd = new SqlCommand("SELECT * FROM [Orders Qry]", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("Orders_Qry");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
      /// <summary>
      /// Filters the same source through an Int parameter rather than by building the ID into the
      /// SQL text. The table is named "Order", unlike the other methods, so GetDataStructure
      /// prefixes columns with "Order"; an unknown ID yields an empty table.
      /// </summary>
      public DataTable GetOrder(int OrderID)
      {
      OpenConnection();
      //Create command
      	SqlCommand cmd = new SqlCommand("SELECT * FROM [Orders Qry] WHERE OrderID = @OrderID", cnn);
        cmd.CommandType = System.Data.CommandType.Text;

        //Create Param
        SqlParameter prm = new SqlParameter("@OrderID", System.Data.SqlDbType.Int);
        prm.Value = OrderID;
        cmd.Parameters.Add(prm);

        //Create DataAdapter
        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd;
        dtData = new DataTable("Order");
        try
        {
          da.Fill(dtData);
        }
        finally
        {
          CloseConnection();
        }
        return dtData;
      }
    }
  /// <summary>
  /// A value type, so Company receives its own copy of these fields.
  /// </summary>
  public struct CompanyStructure
  {
    public string Name;
    public string Slogan;
    public string Address;
    public string City;
    public string Phone;
    public string Fax;
    public string Email;
    public string ContactName;
    public DateTime IssueDate;
  }
}
