/*
 * Lets the user remove a bookmark and store format settings in the document open in the embedded
 * Word control. Each format button passes its control's text to SetDocumentVariable under one of
 * the names that CExWordMLFiller reads when it fills the template. A setting saved here therefore
 * changes how that filler writes dates and numbers.
 */
namespace WordDataSetTemplateEditor
{
	using System;

	/// <summary>
	/// The bookmark and format-setting buttons of frmWordControl.
	/// </summary>
	public partial class frmWordControl
	{
		private void btnDeleteBookmark_Click(object sender, System.EventArgs e)
		{
			if(this.listBookmarks.SelectedIndex >= 0 &&
				this.wordCtl.Application != null && 
				this.wordCtl.Application.Documents.Count > 0 && 
				this.wordCtl.Application.ActiveDocument != null)
			{
				object name = this.listBookmarks.SelectedItem.ToString();
				this.wordCtl.Application.ActiveDocument.Bookmarks.Item(ref name).Delete();
				this.LoadBookmarks();
			}
		}

		private void btnAddLanguage_Click(object sender, System.EventArgs e)
		{
			this.SetDocumentVariable(CExWordMLFiller.LanguageVariable, this.cboLanguages.Text);
		}

		private void btnAddDateTimeFormat_Click(object sender, System.EventArgs e)
		{
			this.SetDocumentVariable(CExWordMLFiller.DateTimeFormatVariable, this.cboDateTimeFormats.Text);
		}

		private void btnAddDecimalSeparator_Click(object sender, System.EventArgs e)
		{
			this.SetDocumentVariable(CExWordMLFiller.DecimalSeparatorVariable, this.cboDecimalSeparators.Text);
		}

		private void btnAddGroupSeparator_Click(object sender, System.EventArgs e)
		{
			this.SetDocumentVariable(CExWordMLFiller.GroupSeparatorVariable, this.cboGroupSeparators.Text);
		}

		private void btnAddDecimalDigitsNumber_Click(object sender, System.EventArgs e)
		{
			// The filler reads this value with int.Parse, so it has to be written as a whole
			// number.
			this.SetDocumentVariable(CExWordMLFiller.DecimalDigitsVariable, this.spinDecimalDigitsNumber.Value.ToString());
		}

		/// <summary>
		/// Stores a format setting in the active document, replacing an earlier value of it.
		/// </summary>
		private void SetDocumentVariable(string strName, string strValue)
		{
			// Empty text stores nothing and keeps any earlier value, and these checks also stop
			// the call when no document is open.
			if(strValue != string.Empty &&
				this.wordCtl.Application != null && 
				this.wordCtl.Application.Documents.Count > 0 && 
				this.wordCtl.Application.ActiveDocument != null)
			{
				// Every variable with this name is deleted first, so choosing "," twice as the
				// decimal separator leaves only one WMLDecimalSeparator variable.
				foreach(Word.Variable v in this.wordCtl.Application.ActiveDocument.Variables)
				{
					if(v.Name == strName)
					{
						v.Delete();
					}
				}
				object value = strValue;
				this.wordCtl.Application.ActiveDocument.Variables.Add(strName, ref value);
			}
		}
	}
}
