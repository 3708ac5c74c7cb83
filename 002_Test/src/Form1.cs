/*
 * A test form that reads company details from the application settings and the order list through
 * the Northwind data-access object when it loads. When a button is clicked, it builds a DataSet
 * from copies of four tables: company, the selected order, its details and the product list. That
 * DataSet is then passed to the template editor, used to fill the Order.xml template, or used to
 * fill a copy of Order.doc. Form1_Load must run before any button handler, because the handlers
 * rely on oNorthwind and dtCompany.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NorthwindDA;
using System.Diagnostics;
using System.Data;
using System.Xml;
using System.Configuration;
using System.IO;
using WordDataSetTemplateEditor;

namespace Test
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblOrder;
		private System.Windows.Forms.ComboBox cboOrders;
		/// <summary>
		/// Created in Form1_Load and used by every Read method for all queries.
		/// </summary>
		private Northwind oNorthwind;
		/// <summary>
		/// These hold the latest query results; each click copies them into a new DataSet.
		/// </summary>
		private System.Data.DataTable dtCompany;
		private System.Data.DataTable dtOrder;
		private System.Data.DataTable dtOrderDetails;
		private System.Data.DataTable dtProducts;
		private System.Windows.Forms.Button btnTemplateEditor;
		private System.Windows.Forms.Button btnShow;
		private System.Windows.Forms.Button btnShow_Doc;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Replaced by a new DataSet on every button click.
		/// </summary>
		private System.Data.DataSet dsData;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblOrder = new System.Windows.Forms.Label();
			this.cboOrders = new System.Windows.Forms.ComboBox();
			this.btnTemplateEditor = new System.Windows.Forms.Button();
			this.btnShow = new System.Windows.Forms.Button();
			this.btnShow_Doc = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblOrder
			// 
			this.lblOrder.Location = new System.Drawing.Point(8, 16);
			this.lblOrder.Name = "lblOrder";
			this.lblOrder.Size = new System.Drawing.Size(40, 23);
			this.lblOrder.TabIndex = 0;
			this.lblOrder.Text = "Order";
			// 
			// cboOrders
			// 
			this.cboOrders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboOrders.Location = new System.Drawing.Point(48, 14);
			this.cboOrders.Name = "cboOrders";
			this.cboOrders.Size = new System.Drawing.Size(121, 21);
			this.cboOrders.TabIndex = 1;
			// 
			// btnTemplateEditor
			// 
			this.btnTemplateEditor.Location = new System.Drawing.Point(8, 48);
			this.btnTemplateEditor.Name = "btnTemplateEditor";
			this.btnTemplateEditor.Size = new System.Drawing.Size(96, 23);
			this.btnTemplateEditor.TabIndex = 2;
			this.btnTemplateEditor.Text = "Template editor";
			this.btnTemplateEditor.Click += new System.EventHandler(this.btnTemplateEditor_Click);
			// 
			// btnShow
			// 
			this.btnShow.Location = new System.Drawing.Point(8, 88);
			this.btnShow.Name = "btnShow";
			this.btnShow.Size = new System.Drawing.Size(96, 23);
			this.btnShow.TabIndex = 3;
			this.btnShow.Text = "Show (XML)";
			this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
			// 
			// btnShow_Doc
			// 
			this.btnShow_Doc.Location = new System.Drawing.Point(8, 128);
			this.btnShow_Doc.Name = "btnShow_Doc";
			this.btnShow_Doc.Size = new System.Drawing.Size(96, 23);
			this.btnShow_Doc.TabIndex = 4;
			this.btnShow_Doc.Text = "Show (DOC)";
			this.btnShow_Doc.Click += new System.EventHandler(this.btnShow_Doc_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.btnShow_Doc);
			this.Controls.Add(this.btnShow);
			this.Controls.Add(this.btnTemplateEditor);
			this.Controls.Add(this.cboOrders);
			this.Controls.Add(this.lblOrder);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			oNorthwind = new Northwind();
			// The connection string comes from the appSettings key "ConnectionString" and must be
			// set before any query runs.
			oNorthwind.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
			ReadCompany();
			ReadOrders();
		}

		private void ReadOrders()
		{
			DataTable dt;
			dt = this.oNorthwind.Orders_Qry();
			// Display and value are both OrderID, so SelectedValue yields the order number that
			// ReadOrder and ReadOrderDetails parse.
			this.cboOrders.DisplayMember = "OrderID";
			this.cboOrders.ValueMember = "OrderID";
			this.cboOrders.DataSource = dt;
		}
		private void ReadCompany()
		{
			CompanyStructure oCompany;
			oCompany = new CompanyStructure();
			oCompany.Name = ConfigurationSettings.AppSettings["Name"];
			oCompany.Slogan = ConfigurationSettings.AppSettings["Slogan"];
			oCompany.Address = ConfigurationSettings.AppSettings["Address"];
			oCompany.City = ConfigurationSettings.AppSettings["City"];
			oCompany.Phone = ConfigurationSettings.AppSettings["Phone"];
			oCompany.Fax = ConfigurationSettings.AppSettings["Fax"];
			oCompany.Email = ConfigurationSettings.AppSettings["Email"];
			oCompany.ContactName = ConfigurationSettings.AppSettings["ContactName"];
			// DateTime.Parse throws if the IssueDate setting is missing or not a date, which
			// aborts the load before the orders are read.
			oCompany.IssueDate = DateTime.Parse(ConfigurationSettings.AppSettings["IssueDate"]);

			this.dtCompany = this.oNorthwind.Company(oCompany);
		}
		private void ReadOrder()
		{
			// SelectedIndex is -1 when the list is empty or nothing is selected; dtOrder then
			// keeps whatever it held before.
			if(this.cboOrders.SelectedIndex >= 0)
			{
				int lnOrderID;
				// SelectedValue is the OrderID value picked by ValueMember; it goes through its
				// string form to reach an int.
				lnOrderID = int.Parse(this.cboOrders.SelectedValue.ToString());
				this.dtOrder = this.oNorthwind.GetOrder(lnOrderID);
			}
		}
		private void ReadOrderDetails()
		{
			if(this.cboOrders.SelectedIndex >= 0)
			{
				int lnOrderID;
				lnOrderID = int.Parse(this.cboOrders.SelectedValue.ToString());
				this.dtOrderDetails = this.oNorthwind.CustOrdersDetail(lnOrderID);
			}
		}

		private void ReadProducts()
		{
			dtProducts = this.oNorthwind.AlphabeticalListOfProducts();
		}

		private void btnTemplateEditor_Click(object sender, System.EventArgs e)
		{
			// The tables are added as company, order, details, products. Copies are used because a
			// DataTable can belong to only one DataSet, and the fields are reused on later clicks.
			this.dsData = new DataSet();
			this.dsData.Tables.Add(this.dtCompany.Copy());
			// The order is queried again on each click, so the current combo selection is used.
			ReadOrder();
			this.dsData.Tables.Add(this.dtOrder.Copy());
			ReadOrderDetails();
			this.dsData.Tables.Add(this.dtOrderDetails.Copy());
			ReadProducts();
			this.dsData.Tables.Add(this.dtProducts.Copy());
			frmWordControl oEditor;
			// The editor receives the filled DataSet, and Show opens it without blocking this
			// form.
			oEditor = new frmWordControl(this.dsData);
			oEditor.Show();

		}

		private void btnShow_Click(object sender, System.EventArgs e)
		{
			this.dsData = new DataSet();
			this.dsData.Tables.Add(this.dtCompany.Copy());
			ReadOrder();
			this.dsData.Tables.Add(this.dtOrder.Copy());
			ReadOrderDetails();
			this.dsData.Tables.Add(this.dtOrderDetails.Copy());
			ReadProducts();
			this.dsData.Tables.Add(this.dtProducts.Copy());

			string lcXMLFileName;
			// The template is looked up in a Templates folder beside the executable.
			lcXMLFileName = Application.StartupPath + "\\Templates\\Order.xml";
			XmlDocument oXML = new XmlDocument();
			oXML.Load(lcXMLFileName);

			// The constructor can fail on its own, which sets OperationFailed before Transform is
			// ever called.
			CExWordMLFiller filler = new CExWordMLFiller(this.dsData, oXML.OuterXml);

			if (filler.OperationFailed == false)
			{
				filler.Transform();
				if (filler.OperationFailed )
				{
					// Each error gets its own message box, in list order.
					foreach( string lcError in filler.ErrorList) {
						MessageBox.Show(
							lcError,
							"Error",
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error
							);
					}

					return;
				}
				else
				{
					// Appending ".xml" makes Process.Start open the file with whichever program
					// handles .xml files; the empty temp file takes that name, so none is left.
					string lcFile = System.IO.Path.GetTempFileName();
					File.Move(lcFile, lcFile + ".xml");
					lcFile = lcFile + ".xml";
					// The filled WordML is written over the empty renamed temp file.
					filler.WordMLDocument.Save(lcFile);
					Process.Start(lcFile);
				}
			}
			else
			{
				// These are errors from the constructor, since Transform was not reached.
				foreach( string lcError in filler.ErrorList) {
					MessageBox.Show(
						lcError,
						"Error",
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error
						);
				}
			}
		}

		private void btnShow_Doc_Click(object sender, System.EventArgs e)
		{
			this.dsData = new DataSet();
			this.dsData.Tables.Add(this.dtCompany.Copy());
			ReadOrder();
			this.dsData.Tables.Add(this.dtOrder.Copy());
			ReadOrderDetails();
			this.dsData.Tables.Add(this.dtOrderDetails.Copy());
			ReadProducts();
			this.dsData.Tables.Add(this.dtProducts.Copy());

			string lcDOCFileName;
			lcDOCFileName = Application.StartupPath + "\\Templates\\Order.doc";
			string lcTempName;
			lcTempName = System.IO.Path.GetTempFileName();
			// The rename leaves an empty file at the .doc name, so the copy below must overwrite
			// it.
			File.Move(lcTempName, lcTempName + ".doc");
			lcTempName = lcTempName + ".doc";
			File.Copy(lcDOCFileName, lcTempName, true);

			// The filler works on the temp copy, which leaves the template in Templates unchanged.
			CWordDOCFiller oFiller = new CWordDOCFiller(this.dsData, lcTempName );

			if (oFiller.OperationFailed == false)
			{
				oFiller.Transform();
				if (oFiller.OperationFailed )
				{
					foreach( string lcError in oFiller.ErrorList) {
						MessageBox.Show(
							lcError,
							"Error",
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error
							);
					}

					return;
				}
			}
			else
			{
				// These are errors raised while constructing the filler; in this branch Transform
				// is never called.
				foreach( string lcError in oFiller.ErrorList) {
					MessageBox.Show(
						lcError,
						"Error",
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error
						);
				}
			}
		}


	}
}
