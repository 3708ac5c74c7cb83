/*
 * Drives the Test program's main form, which the constructor shows and Dispose closes around each
 * test. The constructor reads ConnectionString first, so the Fixtures server is running and the
 * program's setting points at it before Form1 loads its orders. The show tests click a button,
 * take the newest matching temp file written since just before the click, and check it with
 * AssertFilledWithOrder10248.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WordDataSetTemplateEditor;
using Xunit;
using static Tests.Fixtures;

namespace Tests
{
	public class ProgramTests : IDisposable
	{
		readonly Test.Form1 form;

		public ProgramTests()
		{
			Assert.NotNull(ConnectionString);
			form = new Test.Form1();
			form.Show();
		}

		public void Dispose()
		{
			form.Close();
		}

		static void AssertFilledWithOrder10248(string file)
		{
			string text = File.ReadAllText(file);
			Assert.Contains(">Meadow Lane Foods<", text);
			Assert.Contains(">10248<", text);
			Assert.Contains(">04 Jul 1997<", text);
			// The detail rows, in order, each with its own values.
			Assert.Matches(new Regex(">Brook Lager<.*>14.00<.*>12<.*>168.00<.*>Grove Coffee<.*>Honey Biscuits<.*>10<.*>41.40<", RegexOptions.Singleline), text);
			// No merge field or mail-merge markup may remain once the template is filled.
			Assert.DoesNotContain("MERGEFIELD", text);
			Assert.DoesNotContain("mailMerge", text);
		}

		[Fact]
		public void StartsWithTheOrdersInTheCombo()
		{
			ComboBox orders = Get<ComboBox>(form, "cboOrders");
			Assert.Equal(new[] { "10248", "10249", "10250", "10251", "10252" }, orders.Items.Cast<object>().Select(orders.GetItemText).ToArray());
		}

		[Fact]
		public void TemplateEditorOpensOnTheSelectedOrdersTables()
		{
			// Index 2 is order 10250, which the editor's Order table must then hold.
			Get<ComboBox>(form, "cboOrders").SelectedIndex = 2;
			Click(form, "btnTemplateEditor");

			// Single fails if the button opened no editor or more than one. The finally closes the
			// editor even when a check fails.
			frmWordControl editor = Application.OpenForms.OfType<frmWordControl>().Single();
			try
			{
				Assert.Equal(new[] { "Company", "Order", "CustOrdersDetail", "AlphabeticalListOfProducts" }, Items(editor, "cboTables"));
				Assert.Equal(10250, Get<System.Data.DataSet>(editor, "dsData").Tables["Order"].Rows[0]["OrderID"]);
			}
			finally
			{
				editor.Close();
			}
		}

		[Fact]
		public void ShowXmlWritesTheOrderFilledIntoTheXmlTemplate()
		{
			// Going one second back keeps a file written just after this point from being missed
			// if its write time is rounded down.
			DateTime start = DateTime.Now.AddSeconds(-1);
			try
			{
				Click(form, "btnShow");
			}
			catch (Win32Exception)
			{
				// Mono's shell-open does not hand a document to the desktop's opener.
			}
			AssertFilledWithOrder10248(NewestTemp(".tmp.xml", start));
		}

		[Fact]
		public void ShowDocFillsACopyOfTheDocTemplateThroughWord()
		{
			DateTime start = DateTime.Now.AddSeconds(-1);
			Click(form, "btnShow_Doc");
			AssertFilledWithOrder10248(NewestTemp(".tmp.doc", start));
		}
	}
}
