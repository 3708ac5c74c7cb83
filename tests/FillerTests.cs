/*
 * Checks the two fillers that merge a DataSet into a template: CExWordMLFiller works on
 * WordprocessingML text and CWordDOCFiller on a .doc path. Each filler is built from the data and
 * the template and run with Transform. It is then judged by OperationFailed, by ErrorList and, for
 * the XML filler, by the resulting WordMLDocument.
 */
using System;
using System.Data;
using System.IO;
using WordDataSetTemplateEditor;
using Xunit;

namespace Tests
{
	public class FillerTests
	{
		/// <summary>
		/// These opening tags declare the w and aml prefixes, so each test template only appends
		/// body content and closing tags.
		/// </summary>
		const string Head = "<w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml' xmlns:aml='http://schemas.microsoft.com/aml/2001/core'><w:body>";

		[Fact]
		public void RepeatsABookmarkedParagraphPerRowAndFillsComplexFields()
		{
			DataSet set = new DataSet();
			DataTable lines = set.Tables.Add("Line");
			lines.Columns.Add("Name");
			lines.Columns.Add("Price", typeof(decimal));
			lines.Rows.Add("first", 1.5m);
			lines.Rows.Add("second", 2.25m);
			// The LineWMLRepeat1 bookmark spans the second paragraph and marks it to repeat for
			// each row of Line. Its first field is a complex field whose instruction is split over
			// two instrText runs. Its italic formatting sits between the separate and end marks
			// and is kept in the output.
			string template = Head
				+ "<w:p><w:fldSimple w:instr=' MERGEFIELD Missing '><w:r><w:t>«Missing»</w:t></w:r></w:fldSimple></w:p>"
				+ "<w:p><aml:annotation aml:id='3' w:type='Word.Bookmark.Start' w:name='LineWMLRepeat1'/>"
				+ "<w:r><w:fldChar w:fldCharType='begin'/></w:r><w:r><w:instrText> MERGEFIELD </w:instrText></w:r><w:r><w:instrText>LineName </w:instrText></w:r>"
				+ "<w:r><w:fldChar w:fldCharType='separate'/></w:r><w:r><w:rPr><w:i/></w:rPr><w:t>«LineName»</w:t></w:r><w:r><w:fldChar w:fldCharType='end'/></w:r>"
				+ "<w:r><w:t>=</w:t></w:r><w:fldSimple w:instr=' MERGEFIELD LinePrice '><w:r><w:t>«LinePrice»</w:t></w:r></w:fldSimple>"
				+ "<aml:annotation aml:id='3' w:type='Word.Bookmark.End'/></w:p><w:p><w:r><w:t>end</w:t></w:r></w:p></w:body></w:wordDocument>";

			CExWordMLFiller filler = new CExWordMLFiller(set, template);
			filler.Transform();

			Assert.False(filler.OperationFailed);
			string xml = filler.WordMLDocument.OuterXml;
			// Without format settings the values are written as they are; a field with no data ends empty.
			Assert.Contains("<w:body><w:p><w:r><w:t></w:t></w:r></w:p>"
				+ "<w:p><w:r><w:rPr><w:i /></w:rPr><w:t>first</w:t></w:r><w:r><w:t>=</w:t></w:r><w:r><w:t>1.5</w:t></w:r></w:p>"
				+ "<w:p><w:r><w:rPr><w:i /></w:rPr><w:t>second</w:t></w:r><w:r><w:t>=</w:t></w:r><w:r><w:t>2.25</w:t></w:r></w:p>"
				+ "<w:p><w:r><w:t>end</w:t></w:r></w:p>", xml);
			// The bookmark start and end annotations are removed along with the field markup.
			Assert.DoesNotContain("annotation", xml);
		}

		[Fact]
		public void TextThatIsNotWordMLFails()
		{
			// Both unclosed markup and well-formed XML without the Word root fail, each with
			// exactly one error.
			foreach (string text in new[] { "<w:wordDocument", "<html/>" })
			{
				CExWordMLFiller filler = new CExWordMLFiller(new DataSet(), text);
				filler.Transform();
				Assert.True(filler.OperationFailed);
				Assert.Single(filler.ErrorList);
			}
		}

		[Fact]
		public void DocFillerReportsAMissingDocument()
		{
			CWordDOCFiller filler = new CWordDOCFiller(new DataSet(), Path.Combine(Path.GetTempPath(), "missing.doc"));
			filler.Transform();
			Assert.True(filler.OperationFailed);
			// The error message names the missing file.
			Assert.Contains("missing.doc", (string)filler.ErrorList[0]);
		}
	}
}
