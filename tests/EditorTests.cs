/*
 * Drives the template editor form through its private controls, which the Fixtures helpers read
 * and click by reflection, and checks what the form lists, inserts and saves. Each test opens a
 * frmWordControl with Open, which builds a two-table DataSet when given null and otherwise hands
 * the given DataSet or tab-separated field string to the form's constructor. The form is kept in
 * the editor field so Dispose can close it after the test. Document and SavedText reach the Word
 * document inside the form's wordCtl control and save it to a temp file so its text can be
 * searched.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using WordDataSetTemplateEditor;
using Xunit;
using static Tests.Fixtures;

namespace Tests
{
	public class EditorTests : IDisposable
	{
		/// <summary>
		/// Open sets this and Dispose closes it. A test that opens a second editor must close the
		/// first itself, because only the latest one is kept here.
		/// </summary>
		frmWordControl editor;

		frmWordControl Open(object source)
		{
			DataSet set = new DataSet();
			set.Tables.Add("Company").Columns.Add("Name");
			set.Tables.Add("Order").Columns.Add("OrderID", typeof(int));
			set.Tables["Order"].Columns.Add("OrderDate", typeof(DateTime));
			// Activator.CreateInstance picks the constructor overload from the runtime type of the
			// argument. The same call therefore reaches either the DataSet constructor or the
			// string constructor, which a plain new with an object-typed argument could not do.
			editor = (frmWordControl)Activator.CreateInstance(typeof(frmWordControl), source ?? set);
			editor.Show();
			return editor;
		}

		Word.Document Document
		{
			get { return Get<WinWordControl.WinWordControl>(editor, "wordCtl").Application.ActiveDocument; }
		}

		string SavedText()
		{
			// SaveAs takes every argument by ref as object, so the path and Missing.Value are held
			// in object variables. Missing.Value leaves each optional setting at Word's default.
			object path = Path.GetTempFileName(), o = Missing.Value;
			Document.SaveAs(ref path, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o);
			return File.ReadAllText((string)path);
		}

		public void Dispose()
		{
			editor.Close();
		}

		[Fact]
		public void OpensOnADataSetOrOnADataStructure()
		{
			Open(null);
			// With null, Open's own DataSet is used. The table combo lists both tables in order,
			// and the field list shows the columns of the first table, Company.
			Assert.Equal(new[] { "Company", "Order" }, Items(editor, "cboTables"));
			Assert.Equal(new[] { "Name" }, Items(editor, "listFields"));
			editor.Close();

			// A tab-separated string gives one field per piece. The empty piece between the two
			// tabs stays as an empty field instead of being dropped.
			Open("A\tB\t\tC");
			Assert.Equal(new[] { "A", "B", "", "C" }, Items(editor, "listFields"));
		}

		[Fact]
		public void LoadsSavesInTheChosenFormatAndCloses()
		{
			string template = TemplateCopy(".xml");
			DataSet set = new DataSet();
			set.Tables.Add("CustOrdersDetail");
			Open(set);
			// The answer is armed before the click because the click blocks in the modal dialog
			// until the timer fills it in.
			AnswerFileDialog(template);
			Click(editor, "btnLoad");
			Assert.Equal(template, Get<StatusBar>(editor, "sbMain").Text);
			// A loaded template's repeat bookmark keeps its number; the next one takes a new number.
			Click(editor, "btnInsertBookmark");
			Assert.Equal(new[] { "CustOrdersDetailWMLRepeat1", "CustOrdersDetailWMLRepeat2" }, Items(editor, "listBookmarks"));

			// With the .doc format chosen, Save writes beside the template with the extension
			// changed, as the next lines check.
			Get<RadioButton>(editor, "rbDoc").Checked = true;
			Click(editor, "btnSave");
			string doc = Path.ChangeExtension(template, ".doc");
			Assert.Equal(doc, Get<StatusBar>(editor, "sbMain").Text);
			Assert.Contains("CustOrdersDetailWMLRepeat1", File.ReadAllText(doc));

			// A new document is saved under a name of its own, never over the loaded template.
			Click(editor, "btnNew");
			Assert.Empty(Items(editor, "listBookmarks"));
			Click(editor, "btnSave");
			// The new document's file is deleted at once; its path is still read from the status
			// bar on the next line.
			File.Delete(Get<StatusBar>(editor, "sbMain").Text);
			Assert.NotEqual(doc, Get<StatusBar>(editor, "sbMain").Text);
			Assert.Contains("CustOrdersDetailWMLRepeat1", File.ReadAllText(doc));

			// Closing clears the bookmark list and drops the Word application. A later New starts
			// Word again with a single document.
			Click(editor, "btnClose");
			Assert.Empty(Items(editor, "listBookmarks"));
			Assert.Null(Get<WinWordControl.WinWordControl>(editor, "wordCtl").Application);

			Click(editor, "btnNew");
			Assert.Equal(1, Get<WinWordControl.WinWordControl>(editor, "wordCtl").Application.Documents.Count);
		}

		[Fact]
		public void InsertsFieldsNamedByTableAndColumnOrByColumnAlone()
		{
			Open(null);
			Click(editor, "btnNew");
			Get<ComboBox>(editor, "cboTables").SelectedIndex = 1;
			Get<ListBox>(editor, "listFields").SelectedItem = "OrderDate";
			Click(editor, "btnInsertField");
			// The field name joins the table name and column name with no separator. The trailing
			// space keeps a longer name from matching.
			Assert.Contains("MERGEFIELD OrderOrderDate ", SavedText());
			editor.Close();

			Open("X\tY");
			Click(editor, "btnNew");
			Get<ListBox>(editor, "listFields").SelectedIndex = 1;
			Click(editor, "btnInsertField");
			// A field string has no tables, so the field is named by the column alone.
			Assert.Contains("MERGEFIELD Y ", SavedText());
		}

		[Fact]
		public void NumbersRepeatBookmarksPerTableAndDeletesTheSelectedOne()
		{
			Open(null);
			Click(editor, "btnNew");
			Get<ComboBox>(editor, "cboTables").SelectedIndex = 1;
			// Two inserts on the Order table are numbered 1 and 2.
			Click(editor, "btnInsertBookmark");
			Click(editor, "btnInsertBookmark");
			Assert.Equal(new[] { "OrderWMLRepeat1", "OrderWMLRepeat2" }, Items(editor, "listBookmarks"));

			Get<ListBox>(editor, "listBookmarks").SelectedIndex = 0;
			Click(editor, "btnDeleteBookmark");
			Assert.Equal(new[] { "OrderWMLRepeat2" }, Items(editor, "listBookmarks"));
			// Deleting the bookmark removes it from the document as well as from the list.
			Assert.DoesNotContain("OrderWMLRepeat1", SavedText());
		}

		[Fact]
		public void ReadsFieldsFromATextFileHeaderAndResetsThem()
		{
			string header = Path.GetTempFileName();
			// Only the first line is read as the header; the second line's values do not become
			// fields.
			File.WriteAllText(header, "Alpha\tBeta\nrow\tvalues\n");
			Open(null);
			AnswerFileDialog(header);
			Click(editor, "btnOpenFile");
			Assert.Equal(new[] { "Alpha", "Beta" }, Items(editor, "listFields"));

			// Resetting leaves the field list empty instead of going back to the DataSet's
			// columns.
			Click(editor, "btnResetTextDataSource");
			Assert.Empty(Items(editor, "listFields"));
		}

		[Fact]
		public void StoresEachFormatSettingOnceAsADocumentVariable()
		{
			string template = TemplateCopy(".xml");
			Open(null);
			AnswerFileDialog(template);
			Click(editor, "btnLoad");
			Get<ComboBox>(editor, "cboLanguages").SelectedItem = "de-DE";
			Get<ComboBox>(editor, "cboDecimalSeparators").Text = ",";
			Get<ComboBox>(editor, "cboGroupSeparators").Text = ".";
			Get<NumericUpDown>(editor, "spinDecimalDigitsNumber").Value = 3;
			Get<ComboBox>(editor, "cboDateTimeFormats").Text = "yyyy-MM-dd";
			// Each add button stores the setting from its own control.
			foreach (string button in new[] { "btnAddLanguage", "btnAddDateTimeFormat", "btnAddDecimalSeparator", "btnAddGroupSeparator", "btnAddDecimalDigitsNumber" })
			{
				Click(editor, button);
			}
			Click(editor, "btnSave");

			XmlDocument saved = new XmlDocument();
			saved.Load(template);
			XmlNamespaceManager ns = new XmlNamespaceManager(saved.NameTable);
			ns.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
			// The saved file is WordprocessingML, so the document variables are read back as
			// w:docVar elements. A count of five means each setting is stored exactly once.
			Assert.Equal(5, saved.SelectNodes("//w:docVar", ns).Count);
			Assert.Equal("de-DE", saved.SelectSingleNode("//w:docVar[@w:name='WMLLanguage']/@w:val", ns).Value);
			Assert.Equal("yyyy-MM-dd", saved.SelectSingleNode("//w:docVar[@w:name='WMLDateTimeFormat']/@w:val", ns).Value);
			Assert.Equal(",", saved.SelectSingleNode("//w:docVar[@w:name='WMLDecimalSeparator']/@w:val", ns).Value);
			Assert.Equal(".", saved.SelectSingleNode("//w:docVar[@w:name='WMLGroupSeparator']/@w:val", ns).Value);
			Assert.Equal("3", saved.SelectSingleNode("//w:docVar[@w:name='WMLDecimalDigitsNumber']/@w:val", ns).Value);
		}
	}
}
