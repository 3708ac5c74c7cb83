/*
 * Hosts a Word document inside a form and lets the user build a mail-merge template from a data
 * structure. Field names come either from the columns of DataSet tables, chosen through the table
 * combo box, or from a tab-separated line of text. The flag bSourceFromText decides which of these
 * btnInsertField_Click uses, and whether each field name gets the table name as a prefix.
 * Bookmarks are numbered per table by counters in htTablesBookmarksIndexes, which the Load handler
 * creates and Close resets. Documents are loaded, created and saved through the embedded
 * WinWordControl, and Save picks WordML or .doc from the radio buttons.
 */
namespace WordDataSetTemplateEditor
{
	using System;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Globalization;
	using System.Reflection;
	using System.Windows.Forms;
	
	/// <summary>
	/// Summary description for frmWordControl.
	/// </summary>
	public partial class frmWordControl : System.Windows.Forms.Form
	{
		private System.Windows.Forms.OpenFileDialog ofd;
		private System.Windows.Forms.StatusBar sbMain;
		private System.Data.DataSet dsData;
		/// <summary>
		/// Maps each table name to the last bookmark number used for it. It is created only in the
		/// Load handler when a DataSet source is present, so for a text source it stays null.
		/// </summary>
		private System.Collections.Hashtable htTablesBookmarksIndexes;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.Button btnOpenFile;
	private System.Windows.Forms.ComboBox cboGroupSeparators;
	private System.Windows.Forms.Button btnAddGroupSeparator;
	private System.Windows.Forms.Label lblGroupSeparators;
	private System.Windows.Forms.ComboBox cboDecimalSeparators;
	private System.Windows.Forms.Button btnAddDecimalSeparator;
	private System.Windows.Forms.Label lblDecimalSeparators;
	private System.Windows.Forms.ComboBox cboDateTimeFormats;
	private System.Windows.Forms.Label lblDateTimeFormats;
	private System.Windows.Forms.Button btnAddDateTimeFormat;
	private System.Windows.Forms.Button btnAddLanguage;
	private System.Windows.Forms.ComboBox cboLanguages;
	private System.Windows.Forms.Label lblLanguages;
	private System.Windows.Forms.Button btnDeleteBookmark;
	private System.Windows.Forms.Button btnInsertBookmark;
	private System.Windows.Forms.ListBox listBookmarks;
	private System.Windows.Forms.Label lblFields;
	private System.Windows.Forms.ListBox listFields;
	private System.Windows.Forms.Label lblTableName;
	private System.Windows.Forms.ComboBox cboTables;
	private System.Windows.Forms.Button btnLoad;
	private System.Windows.Forms.Button btnInsertField;
	private System.Windows.Forms.Button btnClose;
	private System.Windows.Forms.Button btnSave;
	private System.Windows.Forms.Label lblBookmarks;
	private System.Windows.Forms.Splitter splitter1;
	private System.Windows.Forms.Button btnResetTextDataSource;
	/// <summary>
	/// True while listFields holds names taken from text (the constructor string or a text file)
	/// rather than table columns; it makes field insertion use names without a table prefix.
	/// </summary>
	private bool bSourceFromText;
	private System.Windows.Forms.Panel panel2;
	private WinWordControl.WinWordControl wordCtl;
		/// <summary>
		/// Path used by Save; while it is null, Save calls Word's own Save instead of SaveAs.
		/// </summary>
		private string templateFileName;


	private System.Windows.Forms.RadioButton rbDoc;
	private System.Windows.Forms.RadioButton rbXML;
	private System.Windows.Forms.Button btnAddDecimalDigitsNumber;
	private System.Windows.Forms.Label lblDecimalDigitsNumber;
	private System.Windows.Forms.NumericUpDown spinDecimalDigitsNumber;
	private System.Windows.Forms.Button btnNew;
	/// <summary>
	/// Tab-separated field names passed to the string constructor, read once in the Load handler.
	/// </summary>
	private string strDataStructure;
	private System.ComponentModel.Container components = null;

		public frmWordControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The data fields start empty here; the overloaded constructors chain to this one and
			// then set their own source.
			this.dsData = null;

			this.templateFileName = null;
			this.bSourceFromText = false;
			this.strDataStructure = null;

		}

         public frmWordControl(DataSet dsData) : this()
		{
			this.dsData = dsData;
        }

		public frmWordControl(DataTable dt) : this()
		{

			 // Wraps the single table in a new DataSet so the rest of the form handles one shape;
			 // Tables.Add throws if the table already belongs to another DataSet.
			 this.dsData = new DataSet();
             this.dsData.Tables.Add(dt);
        }

		public frmWordControl(DataView dv) : this()
		{

			// Only the view's underlying table is used, so its row filter and sort play no part;
			// the field list comes from the table's columns.
			this.dsData = new DataSet();
			this.dsData.Tables.Add(dv.Table);
        }

		public frmWordControl(string strDataStructure) : this()
		{
			// With a text source, dsData stays null and the table combo box gets no entries.
			this.bSourceFromText = true;
			this.strDataStructure = strDataStructure;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{

			// The hosted Word control is closed before the designer components are disposed.
			this.wordCtl.CloseControl();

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmWordControl));
			this.ofd = new System.Windows.Forms.OpenFileDialog();
			this.sbMain = new System.Windows.Forms.StatusBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.rbXML = new System.Windows.Forms.RadioButton();
			this.rbDoc = new System.Windows.Forms.RadioButton();
			this.btnResetTextDataSource = new System.Windows.Forms.Button();
			this.btnOpenFile = new System.Windows.Forms.Button();
			this.cboGroupSeparators = new System.Windows.Forms.ComboBox();
			this.btnAddGroupSeparator = new System.Windows.Forms.Button();
			this.lblGroupSeparators = new System.Windows.Forms.Label();
			this.cboDecimalSeparators = new System.Windows.Forms.ComboBox();
			this.btnAddDecimalSeparator = new System.Windows.Forms.Button();
			this.lblDecimalSeparators = new System.Windows.Forms.Label();
			this.cboDateTimeFormats = new System.Windows.Forms.ComboBox();
			this.lblDateTimeFormats = new System.Windows.Forms.Label();
			this.btnAddDateTimeFormat = new System.Windows.Forms.Button();
			this.btnAddLanguage = new System.Windows.Forms.Button();
			this.cboLanguages = new System.Windows.Forms.ComboBox();
			this.lblLanguages = new System.Windows.Forms.Label();
			this.btnDeleteBookmark = new System.Windows.Forms.Button();
			this.btnInsertBookmark = new System.Windows.Forms.Button();
			this.listBookmarks = new System.Windows.Forms.ListBox();
			this.lblFields = new System.Windows.Forms.Label();
			this.listFields = new System.Windows.Forms.ListBox();
			this.lblTableName = new System.Windows.Forms.Label();
			this.cboTables = new System.Windows.Forms.ComboBox();
			this.btnLoad = new System.Windows.Forms.Button();
			this.btnInsertField = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.lblBookmarks = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.wordCtl = new WinWordControl.WinWordControl();
			this.btnAddDecimalDigitsNumber = new System.Windows.Forms.Button();
			this.lblDecimalDigitsNumber = new System.Windows.Forms.Label();
			this.spinDecimalDigitsNumber = new System.Windows.Forms.NumericUpDown();
			this.btnNew = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spinDecimalDigitsNumber)).BeginInit();
			this.SuspendLayout();
			// 
			// ofd
			// 
			this.ofd.Filter = "Word documents (*.doc)|*.doc|Word ML documents (*.xml)|*.xml";
			// 
			// sbMain
			// 
			this.sbMain.Location = new System.Drawing.Point(0, 552);
			this.sbMain.Name = "sbMain";
			this.sbMain.Size = new System.Drawing.Size(736, 22);
			this.sbMain.TabIndex = 13;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnNew);
			this.panel1.Controls.Add(this.spinDecimalDigitsNumber);
			this.panel1.Controls.Add(this.btnAddDecimalDigitsNumber);
			this.panel1.Controls.Add(this.lblDecimalDigitsNumber);
			this.panel1.Controls.Add(this.rbXML);
			this.panel1.Controls.Add(this.rbDoc);
			this.panel1.Controls.Add(this.btnResetTextDataSource);
			this.panel1.Controls.Add(this.btnOpenFile);
			this.panel1.Controls.Add(this.cboGroupSeparators);
			this.panel1.Controls.Add(this.btnAddGroupSeparator);
			this.panel1.Controls.Add(this.lblGroupSeparators);
			this.panel1.Controls.Add(this.cboDecimalSeparators);
			this.panel1.Controls.Add(this.btnAddDecimalSeparator);
			this.panel1.Controls.Add(this.lblDecimalSeparators);
			this.panel1.Controls.Add(this.cboDateTimeFormats);
			this.panel1.Controls.Add(this.lblDateTimeFormats);
			this.panel1.Controls.Add(this.btnAddDateTimeFormat);
			this.panel1.Controls.Add(this.btnAddLanguage);
			this.panel1.Controls.Add(this.cboLanguages);
			this.panel1.Controls.Add(this.lblLanguages);
			this.panel1.Controls.Add(this.btnDeleteBookmark);
			this.panel1.Controls.Add(this.btnInsertBookmark);
			this.panel1.Controls.Add(this.listBookmarks);
			this.panel1.Controls.Add(this.lblFields);
			this.panel1.Controls.Add(this.listFields);
			this.panel1.Controls.Add(this.lblTableName);
			this.panel1.Controls.Add(this.cboTables);
			this.panel1.Controls.Add(this.btnLoad);
			this.panel1.Controls.Add(this.btnInsertField);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Controls.Add(this.btnSave);
			this.panel1.Controls.Add(this.lblBookmarks);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(248, 552);
			this.panel1.TabIndex = 32;
			// 
			// rbXML
			// 
			this.rbXML.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.rbXML.Location = new System.Drawing.Point(104, 528);
			this.rbXML.Name = "rbXML";
			this.rbXML.Size = new System.Drawing.Size(48, 16);
			this.rbXML.TabIndex = 60;
			this.rbXML.Text = "XML";
			// 
			// rbDoc
			// 
			this.rbDoc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.rbDoc.Location = new System.Drawing.Point(104, 504);
			this.rbDoc.Name = "rbDoc";
			this.rbDoc.Size = new System.Drawing.Size(48, 16);
			this.rbDoc.TabIndex = 59;
			this.rbDoc.Text = "DOC";
			// 
			// btnResetTextDataSource
			// 
			this.btnResetTextDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnResetTextDataSource.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnResetTextDataSource.Location = new System.Drawing.Point(224, 8);
			this.btnResetTextDataSource.Name = "btnResetTextDataSource";
			this.btnResetTextDataSource.Size = new System.Drawing.Size(20, 20);
			this.btnResetTextDataSource.TabIndex = 58;
			this.btnResetTextDataSource.Text = "x";
			this.btnResetTextDataSource.Click += new System.EventHandler(this.btnResetTextDataSource_Click);
			// 
			// btnOpenFile
			// 
			this.btnOpenFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenFile.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOpenFile.Location = new System.Drawing.Point(198, 8);
			this.btnOpenFile.Name = "btnOpenFile";
			this.btnOpenFile.Size = new System.Drawing.Size(20, 20);
			this.btnOpenFile.TabIndex = 57;
			this.btnOpenFile.Text = "...";
			this.btnOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// cboGroupSeparators
			// 
			this.cboGroupSeparators.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.cboGroupSeparators.Location = new System.Drawing.Point(64, 368);
			this.cboGroupSeparators.Name = "cboGroupSeparators";
			this.cboGroupSeparators.Size = new System.Drawing.Size(152, 21);
			this.cboGroupSeparators.TabIndex = 55;
			// 
			// btnAddGroupSeparator
			// 
			this.btnAddGroupSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddGroupSeparator.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddGroupSeparator.Location = new System.Drawing.Point(224, 368);
			this.btnAddGroupSeparator.Name = "btnAddGroupSeparator";
			this.btnAddGroupSeparator.Size = new System.Drawing.Size(21, 21);
			this.btnAddGroupSeparator.TabIndex = 56;
			this.btnAddGroupSeparator.Text = ">";
			this.btnAddGroupSeparator.Click += new System.EventHandler(this.btnAddGroupSeparator_Click);
			// 
			// lblGroupSeparators
			// 
			this.lblGroupSeparators.Location = new System.Drawing.Point(8, 368);
			this.lblGroupSeparators.Name = "lblGroupSeparators";
			this.lblGroupSeparators.Size = new System.Drawing.Size(64, 32);
			this.lblGroupSeparators.TabIndex = 54;
			this.lblGroupSeparators.Text = "Group separator";
			// 
			// cboDecimalSeparators
			// 
			this.cboDecimalSeparators.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.cboDecimalSeparators.Location = new System.Drawing.Point(64, 336);
			this.cboDecimalSeparators.Name = "cboDecimalSeparators";
			this.cboDecimalSeparators.Size = new System.Drawing.Size(152, 21);
			this.cboDecimalSeparators.TabIndex = 51;
			// 
			// btnAddDecimalSeparator
			// 
			this.btnAddDecimalSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddDecimalSeparator.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddDecimalSeparator.Location = new System.Drawing.Point(224, 336);
			this.btnAddDecimalSeparator.Name = "btnAddDecimalSeparator";
			this.btnAddDecimalSeparator.Size = new System.Drawing.Size(21, 21);
			this.btnAddDecimalSeparator.TabIndex = 52;
			this.btnAddDecimalSeparator.Text = ">";
			this.btnAddDecimalSeparator.Click += new System.EventHandler(this.btnAddDecimalSeparator_Click);
			// 
			// lblDecimalSeparators
			// 
			this.lblDecimalSeparators.Location = new System.Drawing.Point(8, 336);
			this.lblDecimalSeparators.Name = "lblDecimalSeparators";
			this.lblDecimalSeparators.Size = new System.Drawing.Size(64, 32);
			this.lblDecimalSeparators.TabIndex = 50;
			this.lblDecimalSeparators.Text = "Decimal separator";
			// 
			// cboDateTimeFormats
			// 
			this.cboDateTimeFormats.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.cboDateTimeFormats.Location = new System.Drawing.Point(64, 304);
			this.cboDateTimeFormats.Name = "cboDateTimeFormats";
			this.cboDateTimeFormats.Size = new System.Drawing.Size(152, 21);
			this.cboDateTimeFormats.TabIndex = 47;
			// 
			// lblDateTimeFormats
			// 
			this.lblDateTimeFormats.Location = new System.Drawing.Point(8, 304);
			this.lblDateTimeFormats.Name = "lblDateTimeFormats";
			this.lblDateTimeFormats.Size = new System.Drawing.Size(64, 24);
			this.lblDateTimeFormats.TabIndex = 49;
			this.lblDateTimeFormats.Text = "DateTime format";
			// 
			// btnAddDateTimeFormat
			// 
			this.btnAddDateTimeFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddDateTimeFormat.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddDateTimeFormat.Location = new System.Drawing.Point(224, 304);
			this.btnAddDateTimeFormat.Name = "btnAddDateTimeFormat";
			this.btnAddDateTimeFormat.Size = new System.Drawing.Size(21, 21);
			this.btnAddDateTimeFormat.TabIndex = 48;
			this.btnAddDateTimeFormat.Text = ">";
			this.btnAddDateTimeFormat.Click += new System.EventHandler(this.btnAddDateTimeFormat_Click);
			// 
			// btnAddLanguage
			// 
			this.btnAddLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddLanguage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddLanguage.Location = new System.Drawing.Point(224, 272);
			this.btnAddLanguage.Name = "btnAddLanguage";
			this.btnAddLanguage.Size = new System.Drawing.Size(21, 21);
			this.btnAddLanguage.TabIndex = 46;
			this.btnAddLanguage.Text = ">";
			this.btnAddLanguage.Click += new System.EventHandler(this.btnAddLanguage_Click);
			// 
			// cboLanguages
			// 
			this.cboLanguages.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.cboLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLanguages.Location = new System.Drawing.Point(64, 272);
			this.cboLanguages.Name = "cboLanguages";
			this.cboLanguages.Size = new System.Drawing.Size(152, 21);
			this.cboLanguages.TabIndex = 45;
			// 
			// lblLanguages
			// 
			this.lblLanguages.Location = new System.Drawing.Point(8, 280);
			this.lblLanguages.Name = "lblLanguages";
			this.lblLanguages.Size = new System.Drawing.Size(64, 16);
			this.lblLanguages.TabIndex = 44;
			this.lblLanguages.Text = "Language";
			// 
			// btnDeleteBookmark
			// 
			this.btnDeleteBookmark.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteBookmark.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDeleteBookmark.Location = new System.Drawing.Point(224, 192);
			this.btnDeleteBookmark.Name = "btnDeleteBookmark";
			this.btnDeleteBookmark.Size = new System.Drawing.Size(20, 20);
			this.btnDeleteBookmark.TabIndex = 43;
			this.btnDeleteBookmark.Text = "x";
			this.btnDeleteBookmark.Click += new System.EventHandler(this.btnDeleteBookmark_Click);
			// 
			// btnInsertBookmark
			// 
			this.btnInsertBookmark.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInsertBookmark.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnInsertBookmark.Location = new System.Drawing.Point(224, 168);
			this.btnInsertBookmark.Name = "btnInsertBookmark";
			this.btnInsertBookmark.Size = new System.Drawing.Size(20, 20);
			this.btnInsertBookmark.TabIndex = 42;
			this.btnInsertBookmark.Text = ">";
			this.btnInsertBookmark.Click += new System.EventHandler(this.btnInsertBookmark_Click);
			// 
			// listBookmarks
			// 
			this.listBookmarks.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.listBookmarks.Location = new System.Drawing.Point(8, 168);
			this.listBookmarks.Name = "listBookmarks";
			this.listBookmarks.Size = new System.Drawing.Size(208, 95);
			this.listBookmarks.TabIndex = 41;
			// 
			// lblFields
			// 
			this.lblFields.Location = new System.Drawing.Point(8, 32);
			this.lblFields.Name = "lblFields";
			this.lblFields.Size = new System.Drawing.Size(72, 16);
			this.lblFields.TabIndex = 40;
			this.lblFields.Text = "Fields";
			// 
			// listFields
			// 
			this.listFields.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.listFields.Location = new System.Drawing.Point(8, 48);
			this.listFields.Name = "listFields";
			this.listFields.Size = new System.Drawing.Size(208, 95);
			this.listFields.TabIndex = 39;
			this.listFields.DoubleClick += new System.EventHandler(this.listFields_DoubleClick);
			this.listFields.SelectedIndexChanged += new System.EventHandler(this.listFields_SelectedIndexChanged);
			// 
			// lblTableName
			// 
			this.lblTableName.Location = new System.Drawing.Point(8, 11);
			this.lblTableName.Name = "lblTableName";
			this.lblTableName.Size = new System.Drawing.Size(40, 21);
			this.lblTableName.TabIndex = 38;
			this.lblTableName.Text = "Table";
			// 
			// cboTables
			// 
			this.cboTables.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.cboTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTables.Location = new System.Drawing.Point(48, 8);
			this.cboTables.Name = "cboTables";
			this.cboTables.Size = new System.Drawing.Size(144, 21);
			this.cboTables.TabIndex = 37;
			this.cboTables.SelectedIndexChanged += new System.EventHandler(this.cboTables_SelectedIndexChanged);
			// 
			// btnLoad
			// 
			this.btnLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnLoad.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnLoad.Image = ((System.Drawing.Image)(resources.GetObject("btnLoad.Image")));
			this.btnLoad.Location = new System.Drawing.Point(32, 504);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(21, 21);
			this.btnLoad.TabIndex = 36;
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// btnInsertField
			// 
			this.btnInsertField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInsertField.Enabled = false;
			this.btnInsertField.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnInsertField.Location = new System.Drawing.Point(224, 48);
			this.btnInsertField.Name = "btnInsertField";
			this.btnInsertField.Size = new System.Drawing.Size(20, 20);
			this.btnInsertField.TabIndex = 35;
			this.btnInsertField.Text = ">";
			this.btnInsertField.Click += new System.EventHandler(this.btnInsertField_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
			this.btnClose.Location = new System.Drawing.Point(56, 504);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(21, 21);
			this.btnClose.TabIndex = 34;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
			this.btnSave.Location = new System.Drawing.Point(80, 504);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(21, 21);
			this.btnSave.TabIndex = 32;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// lblBookmarks
			// 
			this.lblBookmarks.Location = new System.Drawing.Point(8, 147);
			this.lblBookmarks.Name = "lblBookmarks";
			this.lblBookmarks.Size = new System.Drawing.Size(72, 16);
			this.lblBookmarks.TabIndex = 53;
			this.lblBookmarks.Text = "Bookmarks";
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.Color.Gray;
			this.splitter1.Location = new System.Drawing.Point(248, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 552);
			this.splitter1.TabIndex = 33;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.wordCtl);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(251, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(485, 552);
			this.panel2.TabIndex = 34;
			// 
			// wordCtl
			// 
			this.wordCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.wordCtl.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.wordCtl.Location = new System.Drawing.Point(8, 8);
			this.wordCtl.Name = "wordCtl";
			this.wordCtl.Size = new System.Drawing.Size(472, 536);
			this.wordCtl.TabIndex = 8;
			// 
			// btnAddDecimalDigitsNumber
			// 
			this.btnAddDecimalDigitsNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddDecimalDigitsNumber.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAddDecimalDigitsNumber.Location = new System.Drawing.Point(224, 400);
			this.btnAddDecimalDigitsNumber.Name = "btnAddDecimalDigitsNumber";
			this.btnAddDecimalDigitsNumber.Size = new System.Drawing.Size(21, 21);
			this.btnAddDecimalDigitsNumber.TabIndex = 63;
			this.btnAddDecimalDigitsNumber.Text = ">";
			this.btnAddDecimalDigitsNumber.Click += new System.EventHandler(this.btnAddDecimalDigitsNumber_Click);
			// 
			// lblDecimalDigitsNumber
			// 
			this.lblDecimalDigitsNumber.Location = new System.Drawing.Point(8, 400);
			this.lblDecimalDigitsNumber.Name = "lblDecimalDigitsNumber";
			this.lblDecimalDigitsNumber.Size = new System.Drawing.Size(64, 40);
			this.lblDecimalDigitsNumber.TabIndex = 61;
			this.lblDecimalDigitsNumber.Text = "Decimal dgits number";
			// 
			// spinDecimalDigitsNumber
			// 
			this.spinDecimalDigitsNumber.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.spinDecimalDigitsNumber.Location = new System.Drawing.Point(64, 400);
			this.spinDecimalDigitsNumber.Name = "spinDecimalDigitsNumber";
			this.spinDecimalDigitsNumber.Size = new System.Drawing.Size(152, 20);
			this.spinDecimalDigitsNumber.TabIndex = 64;
			// 
			// btnNew
			// 
			this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNew.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnNew.Image = ((System.Drawing.Image)(resources.GetObject("btnNew.Image")));
			this.btnNew.Location = new System.Drawing.Point(8, 504);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(21, 21);
			this.btnNew.TabIndex = 65;
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// frmWordControl
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(736, 574);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.sbMain);
			this.Name = "frmWordControl";
			this.Text = "WordML Templates Editor";
			this.Load += new System.EventHandler(this.frmWordControl_Load);
			this.Closed += new System.EventHandler(this.frmWordControl_Closed);
			this.Activated += new System.EventHandler(this.OnActivate);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.spinDecimalDigitsNumber)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		void OnActivate(object sender, EventArgs e)
		{
		}

		private void btnLoad_Click(object sender, System.EventArgs e)
		{
			// On OK the document is opened, its path becomes the save target, and the bookmark
			// list is refreshed from it.
			if(ofd.ShowDialog()==DialogResult.OK)
			{
				wordCtl.LoadDocument(ofd.FileName);

				this.sbMain.Text = this.ofd.FileName;
				this.templateFileName = this.ofd.FileName;

				this.LoadBookmarks();
			}		
		}

		
		private void LoadBookmarks()
		{
			// Without an open active document, the list is left as it was rather than cleared.
			if(this.wordCtl.Application != null && 
				this.wordCtl.Application.Documents.Count > 0 && 
				this.wordCtl.Application.ActiveDocument != null)
			{

				this.listBookmarks.Items.Clear();
				foreach(Word.Bookmark b in this.wordCtl.Application.ActiveDocument.Bookmarks)
				{
					this.listBookmarks.Items.Add(b.Name);
				}
			}

		}
		
		private void FillLanguageList()
		{
			this.cboLanguages.Items.Clear();

			// Lists culture names such as en-US, one for each specific culture known to the
			// runtime.
			foreach(System.Globalization.CultureInfo ci in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
			{
				this.cboLanguages.Items.Add(ci.Name);
			}
		}

		private void FillDateTimeFormatList()
		{
			this.cboDateTimeFormats.Items.Clear();

			// Fixed custom date patterns in .NET format syntax; the combo box keeps its default
			// editable style, so the user may type other patterns.
			this.cboDateTimeFormats.Items.Add("MM/dd/yyyy");

			this.cboDateTimeFormats.Items.Add("dd/MM/yyyy");

		    this.cboDateTimeFormats.Items.Add("MM/dd/yy");

			this.cboDateTimeFormats.Items.Add("dd/MM/yy");

			this.cboDateTimeFormats.Items.Add("yyyy-MM-dd");

			this.cboDateTimeFormats.Items.Add("dd MMM yyyy");

		}


		private void FillDecimalSeparatorList()
		{
			this.cboDecimalSeparators.Items.Clear();

			// Both dot and comma are offered for each separator; this list puts the dot first and
			// the group list puts the comma first.
			this.cboDecimalSeparators.Items.Add(".");

			this.cboDecimalSeparators.Items.Add(",");

		}

		private void FillGroupSeparatorList()
		{
			this.cboGroupSeparators.Items.Clear();

			this.cboGroupSeparators.Items.Add(",");

			this.cboGroupSeparators.Items.Add(".");

		}


		private void btnPreActivate_Click(object sender, System.EventArgs e)
		{
			wordCtl.PreActivate();	
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			// After the document closes, every table's counter returns to 0, so bookmark numbering
			// starts again from 1 for the next document.
			wordCtl.CloseControl();	
			this.listBookmarks.Items.Clear();
			if(this.dsData != null && this.htTablesBookmarksIndexes != null)
			{
				foreach(DataTable dt in this.dsData.Tables)
				{
					this.htTablesBookmarksIndexes[dt.TableName] = 0;
				}
			}
			// Field insertion stays off until the user selects a field again.
			this.btnInsertField.Enabled = false;
		}

		private void listFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnInsertField.Enabled = true;
		}


		private void btnInsertField_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, and both branches then do nothing.
			int nFieldIndex = this.listFields.SelectedIndex; 

			if(bSourceFromText)
			{
				if(nFieldIndex >= 0)
				{
					if(this.wordCtl.Application != null && 
						this.wordCtl.Application.Documents.Count > 0 && 
						this.wordCtl.Application.ActiveDocument != null)
					{

						// The merge field is added at the range of the current selection in the
						// active document.
						Word.Range range = this.wordCtl.Application.Selection.Range;
						string strFieldName = this.listFields.Items[nFieldIndex].ToString();
						// Blank names, such as the empty piece left by two adjacent tabs, are
						// skipped.
						if(strFieldName.Trim() != string.Empty)
						{
							this.wordCtl.Application.ActiveDocument.MailMerge.Fields.Add(range, strFieldName);
						}
					}
				}
			}
			else
			{
				int nTableIndex = this.cboTables.SelectedIndex; 
				if(nTableIndex >= 0 && nFieldIndex >= 0)
				{
					if(this.wordCtl.Application != null && 
						this.wordCtl.Application.Documents.Count > 0 && 
						this.wordCtl.Application.ActiveDocument != null)
					{
						Word.Range range = this.wordCtl.Application.Selection.Range;
						string strFieldName = this.listFields.Items[nFieldIndex].ToString();
						if(strFieldName.Trim() != string.Empty)
						{
							// Table fields are named as the table name followed directly by the
							// column name; for example, table Orders and column Id give the merge
							// field OrdersId.
							this.wordCtl.Application.ActiveDocument.MailMerge.Fields.Add(range,this.cboTables.Items[nTableIndex].ToString() + strFieldName);
						}
					}
				}
			}
		}



		private void frmWordControl_Load(object sender, System.EventArgs e)
		{

	
			// For a DataSet source, each table gets a combo entry and a counter of 0. Selecting
			// index 0 raises cboTables_SelectedIndexChanged, which fills the field list.
			if(!bSourceFromText)
			{
				if(dsData != null)
				{
					this.cboTables.Items.Clear();
					this.htTablesBookmarksIndexes = new Hashtable();

					foreach(DataTable dt in this.dsData.Tables)
					{
						this.cboTables.Items.Add(dt.TableName);

						// The check keeps Hashtable.Add from throwing if two tables report the
						// same name.
						if(!htTablesBookmarksIndexes.ContainsKey(dt.TableName))
						{
							this.htTablesBookmarksIndexes.Add(dt.TableName, 0);
						}
					}
					if(this.cboTables.Items.Count > 0)
					{
						this.cboTables.SelectedIndex = 0;
					}
				}
			}
			else
			{
				this.listFields.Items.Clear();
				if(this.strDataStructure != null && this.strDataStructure.Trim() != string.Empty)
				{
					// A string holding three tab-separated names yields three list entries, in the
					// same order.
					string[] s = strDataStructure.Split(new char[] {'\t'});
					for(int n = 0; n < s.Length; n++)
					{
						this.listFields.Items.Add(s[n]);
					}
				}

			}


			this.FillLanguageList();
			this.FillDateTimeFormatList();
			this.FillDecimalSeparatorList();
			this.FillGroupSeparatorList();

			// Save defaults to WordML.
			this.rbXML.Checked = true;


		}

		private void cboTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int nIndex = this.cboTables.SelectedIndex;

			if(nIndex>=0)
			{
				// Looks the table up by name in dsData. Choosing a table also switches the form
				// from a text source back to table fields.
				DataTable dt = this.dsData.Tables[this.cboTables.Items[nIndex].ToString()];
				PrepareTableInfo(dt);
				this.bSourceFromText = false;
			}
		}

		private void PrepareTableInfo(DataTable dt)
		{
			// A null table leaves the current field list in place.
			if(dt != null)
			{

				this.listFields.Items.Clear();
				foreach(DataColumn c in dt.Columns)
				{
					this.listFields.Items.Add(c.ColumnName);
				}
			}
	
		}

		private void btnInsertBookmark_Click(object sender, System.EventArgs e)
		{
			int nTableIndex = this.cboTables.SelectedIndex; 
			int nFieldIndex = this.listFields.SelectedIndex; 

			if(nTableIndex >= 0)
			{
				if(this.wordCtl.Application != null && 
					this.wordCtl.Application.Documents.Count > 0 && 
					this.wordCtl.Application.ActiveDocument != null)
				{
					string strTableName = this.cboTables.Items[nTableIndex].ToString();

					// The stored value is the last number used; a missing entry counts as 0, so a
					// table's first bookmark gets 1.
					object index = this.htTablesBookmarksIndexes[strTableName];
					int nBookmarkIndex = 0;
					if(index != null)
					{
						nBookmarkIndex  = Int32.Parse(index.ToString());
					}

					nBookmarkIndex++;
					// A loaded or reopened document may already hold bookmarks of this table, so
					// the counter skips the numbers that the document uses.
					while(this.wordCtl.Application.ActiveDocument.Bookmarks.Exists(strTableName + "WMLRepeat" + nBookmarkIndex.ToString()))
					{
						nBookmarkIndex++;
					}
					this.htTablesBookmarksIndexes[strTableName] = nBookmarkIndex;
					object r = this.wordCtl.Application.Selection.Range;
					// Bookmark names take the form table name + "WMLRepeat" + counter, e.g. the
					// second bookmark inserted for table "Orders" is "Orders" + "WMLRepeat" + "2".
					// The counter is kept per table in memory.
					this.wordCtl.Application.ActiveDocument.Bookmarks.Add(strTableName + "WMLRepeat" + nBookmarkIndex.ToString(), ref r);

					// Refreshes the list so the new bookmark shows.
					this.LoadBookmarks();
				}
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(this.wordCtl.Application != null && 
				this.wordCtl.Application.Documents.Count > 0 && 
				this.wordCtl.Application.ActiveDocument != null)
			{


				// With a known path, SaveAs writes the format chosen by the radio buttons. Without
				// one, Word's Save runs and the path and format are read back from the document.
				if(this.templateFileName != null && this.templateFileName.Trim() != string.Empty)
				{

					object o = Missing.Value;

					Word.WdSaveFormat f;
					if(this.rbXML.Checked)
					{
						f = Word.WdSaveFormat.wdFormatXML;
						// The extension is swapped to match the format; for example, report.doc
						// saved as XML becomes report.xml, and any other extension is kept as it
						// is.
						if(this.templateFileName.EndsWith(".doc"))
						{
							this.templateFileName = this.templateFileName.Substring(0, this.templateFileName.LastIndexOf(".doc"))+".xml";
						}
					}
					else
					{
						f = Word.WdSaveFormat.wdFormatDocument;
						if(this.templateFileName.EndsWith(".xml"))
						{
							this.templateFileName = this.templateFileName.Substring(0, this.templateFileName.LastIndexOf(".xml"))+".doc";
						}
					}
					object format = f;
					object fileName = this.templateFileName;

					try
					{
						this.wordCtl.Application.ActiveDocument.SaveAs(ref fileName, 
							ref format, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o, 
							ref o
							);
						this.sbMain.Text = this.templateFileName;
					}
					catch(Exception ee)
					{
						// Shows one message box for the exception and one more for each inner
						// exception in its chain.
						for(Exception ex = ee; ex!= null; ex = ex.InnerException)
						{

							MessageBox.Show(ex.Message, "Save error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

					}
				}

				else
				{
					try
					{
						this.wordCtl.Application.ActiveDocument.Save();
						// Adopts the path Word saved to, so later saves go through SaveAs, and
						// sets the radio buttons to match the format Word used.
						this.templateFileName = this.wordCtl.Application.ActiveDocument.FullName;
						this.sbMain.Text = this.templateFileName;
						if(this.wordCtl.Application.ActiveDocument.SaveFormat == (int)Word.WdSaveFormat.wdFormatXML)
						{
							this.rbXML.Checked = true;
						}
						else
						{
							this.rbDoc.Checked = true;
						}
					}
					catch(Exception ee)
					{
						for(Exception ex = ee; ex!= null; ex = ex.InnerException)
						{
							MessageBox.Show(ex.Message, "Save error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}

		}

		private void btnOpenFile_Click(object sender, System.EventArgs e)
		{
			// A local dialog, separate from the ofd field that is used for documents.
			System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog(); 

			ofd.Title = "Select text data source";
			ofd.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			DialogResult r = ofd.ShowDialog();
			if(r == DialogResult.OK)
			{
				this.listFields.Items.Clear();
				// Only the first line is read; its tab-separated values become the field names, so
				// a header with three columns gives three fields.
				System.IO.StreamReader sr = new StreamReader(ofd.FileName);
				string s = sr.ReadLine();
				sr.Close();
				// An empty first line leaves the field list cleared and the source flag unchanged.
				if(s != null && s.Trim() != string.Empty)
				{
					string[] ss = s.Split(new char[] {'\t'});
					for(int n = 0; n < ss.Length; n++)
					{
						this.listFields.Items.Add(ss[n]);
					}
					this.bSourceFromText = true;
				}
			}

		}

		private void btnResetTextDataSource_Click(object sender, System.EventArgs e)
		{
			// Clears only text-derived fields; the list stays empty until a different table is
			// selected in the combo box.
			if(this.bSourceFromText)
			{
				this.listFields.Items.Clear();
				this.bSourceFromText = false;
			}
		}


		private void listFields_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking a field inserts it the same way the insert button does.
			this.btnInsertField_Click(sender,e );
		}

		private void frmWordControl_Closed(object sender, System.EventArgs e)
		{
			// Releases the hosted Word control once the form has closed.
			wordCtl.Dispose();
		}

		private void btnNew_Click(object sender, System.EventArgs e)
		{
			// An empty path is passed to LoadDocument to start a blank document. The template file
			// name is forgotten, so the next Save names the new document itself; the bookmark
			// counters are left as they were.
			this.wordCtl.LoadDocument(string.Empty);	
			this.sbMain.Text = string.Empty;
			this.templateFileName = null;
			this.LoadBookmarks();
		}

	}
}
