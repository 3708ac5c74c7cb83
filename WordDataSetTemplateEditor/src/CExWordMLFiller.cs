namespace WordDataSetTemplateEditor
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Globalization;
	using System.Xml;

	/// <summary>
	/// Fills a WordML template made with frmWordControl from a DataSet. A merge field named table
	/// name + column name gets that column's value from the table's first row; the paragraphs or
	/// table rows inside a bookmark named table name + "WMLRepeat" + n are repeated once per row of
	/// that table. The format settings that the editor stores as document variables shape how
	/// dates and numbers are written.
	/// </summary>
	public class CExWordMLFiller
	{
		internal const string LanguageVariable = "WMLLanguage";
		internal const string DateTimeFormatVariable = "WMLDateTimeFormat";
		internal const string DecimalSeparatorVariable = "WMLDecimalSeparator";
		internal const string GroupSeparatorVariable = "WMLGroupSeparator";
		internal const string DecimalDigitsVariable = "WMLDecimalDigitsNumber";

		private const string W = "http://schemas.microsoft.com/office/word/2003/wordml";
		private const string AML = "http://schemas.microsoft.com/aml/2001/core";

		private DataSet dsData;
		private XmlDocument xmlDocument;
		private XmlNamespaceManager nsManager;
		private bool bOperationFailed;
		private ArrayList alErrors;
		private CultureInfo ciLanguage;
		private string strDateTimeFormat;
		private NumberFormatInfo nfiNumbers;

		public CExWordMLFiller(DataSet dsData, string strWordML)
		{
			this.dsData = dsData;
			this.alErrors = new ArrayList();
			this.xmlDocument = new XmlDocument();
			try
			{
				this.xmlDocument.LoadXml(strWordML);
			}
			catch(XmlException e)
			{
				this.Fail("The template is not XML: " + e.Message);
				return;
			}
			if(this.xmlDocument.DocumentElement.LocalName != "wordDocument" || this.xmlDocument.DocumentElement.NamespaceURI != W)
			{
				this.Fail("The template is not a WordML document.");
				return;
			}
			this.nsManager = new XmlNamespaceManager(this.xmlDocument.NameTable);
			this.nsManager.AddNamespace("w", W);
			this.nsManager.AddNamespace("aml", AML);
		}

		public bool OperationFailed
		{
			get { return this.bOperationFailed; }
		}

		/// <summary>The reasons for a failure, as strings.</summary>
		public ArrayList ErrorList
		{
			get { return this.alErrors; }
		}

		public XmlDocument WordMLDocument
		{
			get { return this.xmlDocument; }
		}

		private void Fail(string strError)
		{
			this.bOperationFailed = true;
			this.alErrors.Add(strError);
		}

		public void Transform()
		{
			if(this.bOperationFailed)
			{
				return;
			}
			try
			{
				this.ReadFormatSettings();
				foreach(XmlElement start in this.Select(this.xmlDocument, "//aml:annotation[@w:type='Word.Bookmark.Start']"))
				{
					string strName = start.GetAttribute("name", W);
					int nAt = strName.IndexOf("WMLRepeat");
					if(nAt > 0)
					{
						this.Repeat(start, this.dsData.Tables[strName.Substring(0, nAt)]);
					}
				}
				this.FillFields(this.xmlDocument.DocumentElement, null);
				// Without its data source settings the result opens as a plain document.
				foreach(XmlNode mailMerge in this.Select(this.xmlDocument, "//w:docPr/w:mailMerge"))
				{
					mailMerge.ParentNode.RemoveChild(mailMerge);
				}
			}
			catch(Exception e)
			{
				this.Fail(e.Message);
			}
		}

		private void ReadFormatSettings()
		{
			Hashtable htSettings = new Hashtable();
			foreach(XmlElement v in this.xmlDocument.SelectNodes("//w:docVars/w:docVar", this.nsManager))
			{
				htSettings[v.GetAttribute("name", W)] = v.GetAttribute("val", W);
			}
			this.ciLanguage = htSettings[LanguageVariable] != null ? new CultureInfo((string)htSettings[LanguageVariable]) : CultureInfo.CurrentCulture;
			this.strDateTimeFormat = (string)htSettings[DateTimeFormatVariable];
			if(htSettings[DecimalSeparatorVariable] != null || htSettings[GroupSeparatorVariable] != null || htSettings[DecimalDigitsVariable] != null)
			{
				this.nfiNumbers = (NumberFormatInfo)this.ciLanguage.NumberFormat.Clone();
				if(htSettings[DecimalSeparatorVariable] != null)
				{
					this.nfiNumbers.NumberDecimalSeparator = (string)htSettings[DecimalSeparatorVariable];
				}
				if(htSettings[GroupSeparatorVariable] != null)
				{
					this.nfiNumbers.NumberGroupSeparator = (string)htSettings[GroupSeparatorVariable];
				}
				if(htSettings[DecimalDigitsVariable] != null)
				{
					this.nfiNumbers.NumberDecimalDigits = int.Parse((string)htSettings[DecimalDigitsVariable]);
				}
			}
		}

		/// <summary>
		/// Repeats the paragraphs or table rows that the bookmark spans once per row of the table,
		/// each copy filled from its row, and drops the bookmark. A bookmark inside one paragraph
		/// repeats that paragraph, or its table row when the paragraph lies in a table.
		/// </summary>
		private void Repeat(XmlElement start, DataTable dt)
		{
			XmlNode end = this.xmlDocument.SelectSingleNode("//aml:annotation[@w:type='Word.Bookmark.End'][@aml:id='" + start.GetAttribute("id", AML) + "']", this.nsManager);
			if(end == null)
			{
				return;
			}
			ArrayList alStartAncestors = new ArrayList();
			for(XmlNode n = start.ParentNode; n != null; n = n.ParentNode)
			{
				alStartAncestors.Add(n);
			}
			XmlNode common = end.ParentNode;
			while(!alStartAncestors.Contains(common))
			{
				common = common.ParentNode;
			}
			ArrayList alBlocks = new ArrayList();
			XmlNode paragraph = Ancestor(common, "p");
			XmlNode row = Ancestor(paragraph != null ? paragraph : common, "tr");
			if(row != null && (paragraph != null || common == row))
			{
				alBlocks.Add(row);
			}
			else if(paragraph != null)
			{
				alBlocks.Add(paragraph);
			}
			else
			{
				for(XmlNode n = Child(common, start); n != Child(common, end).NextSibling; n = n.NextSibling)
				{
					alBlocks.Add(n);
				}
			}
			start.ParentNode.RemoveChild(start);
			end.ParentNode.RemoveChild(end);

			XmlNode first = (XmlNode)alBlocks[0];
			if(dt != null)
			{
				foreach(DataRow dr in dt.Rows)
				{
					foreach(XmlNode block in alBlocks)
					{
						XmlNode copy = first.ParentNode.InsertBefore(block.CloneNode(true), first);
						this.FillFields(copy, dr);
					}
				}
			}
			foreach(XmlNode block in alBlocks)
			{
				block.ParentNode.RemoveChild(block);
			}
		}

		private static XmlNode Ancestor(XmlNode n, string strLocalName)
		{
			for(; n != null; n = n.ParentNode)
			{
				if(n.LocalName == strLocalName && n.NamespaceURI == W)
				{
					return n;
				}
			}
			return null;
		}

		private static XmlNode Child(XmlNode parent, XmlNode descendant)
		{
			while(descendant.ParentNode != parent)
			{
				descendant = descendant.ParentNode;
			}
			return descendant;
		}

		/// <summary>
		/// Replaces each MERGEFIELD in the scope, simple or complex, by a run holding its value.
		/// </summary>
		private void FillFields(XmlNode scope, DataRow drRepeat)
		{
			foreach(XmlElement field in this.Select(scope, "descendant-or-self::w:fldSimple"))
			{
				string strName = MergeFieldName(field.GetAttribute("instr", W));
				if(strName != null)
				{
					field.ParentNode.ReplaceChild(this.ValueRun(field.SelectSingleNode(".//w:rPr", this.nsManager), strName, drRepeat), field);
				}
			}
			foreach(XmlElement begin in this.Select(scope, ".//w:r[w:fldChar/@w:fldCharType='begin']"))
			{
				// The field runs from its begin to the end at the same depth; its instruction text
				// lies before the separate and its shown result after it.
				ArrayList alRuns = new ArrayList();
				string strInstruction = string.Empty;
				XmlNode rPr = null;
				bool bResult = false;
				int nDepth = 0;
				for(XmlNode n = begin; n != null; n = n.NextSibling)
				{
					alRuns.Add(n);
					string strType = this.Text(n, "w:fldChar/@w:fldCharType");
					nDepth += strType == "begin" ? 1 : strType == "end" ? -1 : 0;
					if(nDepth == 1 && strType == "separate")
					{
						bResult = true;
					}
					else if(nDepth == 1 && !bResult)
					{
						strInstruction += this.Text(n, "w:instrText");
					}
					else if(nDepth == 1 && rPr == null)
					{
						rPr = n.SelectSingleNode("w:rPr", this.nsManager);
					}
					if(nDepth == 0)
					{
						string strName = MergeFieldName(strInstruction);
						if(strName != null)
						{
							n.ParentNode.InsertBefore(this.ValueRun(rPr != null ? rPr : begin.SelectSingleNode("w:rPr", this.nsManager), strName, drRepeat), begin);
							foreach(XmlNode run in alRuns)
							{
								run.ParentNode.RemoveChild(run);
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>The nodes found, taken out of the document's live list before it is changed.</summary>
		private ArrayList Select(XmlNode scope, string strXPath)
		{
			ArrayList alNodes = new ArrayList();
			foreach(XmlNode n in scope.SelectNodes(strXPath, this.nsManager))
			{
				alNodes.Add(n);
			}
			return alNodes;
		}

		private string Text(XmlNode scope, string strXPath)
		{
			XmlNode n = scope.SelectSingleNode(strXPath, this.nsManager);
			return n != null ? n.InnerText : null;
		}

		private static string MergeFieldName(string strInstruction)
		{
			string[] astrWords = strInstruction.Trim().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			if(astrWords.Length > 1 && string.Compare(astrWords[0], "MERGEFIELD", true) == 0)
			{
				return astrWords[1].Trim('"');
			}
			return null;
		}

		private XmlElement ValueRun(XmlNode rPr, string strFieldName, DataRow drRepeat)
		{
			XmlElement run = this.xmlDocument.CreateElement("w", "r", W);
			if(rPr != null)
			{
				run.AppendChild(rPr.CloneNode(true));
			}
			run.AppendChild(this.xmlDocument.CreateElement("w", "t", W)).InnerText = this.Value(strFieldName, drRepeat);
			return run;
		}

		/// <summary>
		/// A field of the repeated table takes the current row; any other field takes its table's
		/// first row. A field with no data is empty.
		/// </summary>
		private string Value(string strFieldName, DataRow drRepeat)
		{
			if(drRepeat != null)
			{
				foreach(DataColumn c in drRepeat.Table.Columns)
				{
					if(drRepeat.Table.TableName + c.ColumnName == strFieldName)
					{
						return this.Format(drRepeat[c]);
					}
				}
			}
			foreach(DataTable dt in this.dsData.Tables)
			{
				foreach(DataColumn c in dt.Columns)
				{
					if(dt.TableName + c.ColumnName == strFieldName && dt.Rows.Count > 0)
					{
						return this.Format(dt.Rows[0][c]);
					}
				}
			}
			return string.Empty;
		}

		private string Format(object value)
		{
			if(value is DateTime && this.strDateTimeFormat != null)
			{
				return ((DateTime)value).ToString(this.strDateTimeFormat, this.ciLanguage);
			}
			if((value is decimal || value is double || value is float) && this.nfiNumbers != null)
			{
				return ((IFormattable)value).ToString("N", this.nfiNumbers);
			}
			return Convert.ToString(value, this.ciLanguage);
		}
	}
}
