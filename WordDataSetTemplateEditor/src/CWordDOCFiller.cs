/*
 * Passes an existing file through a temporary WordML copy so that CExWordMLFiller, which only
 * works on WordML text, can fill documents in Word's other formats. The constructor records a
 * missing file as a failure, and that failure makes Transform return at once. Otherwise Transform
 * opens the file in a new Word instance and saves it as XML to a temporary path. It then fills
 * that text, writes the result back to the same path, and has Word save it under the original
 * name. Failures from Word, the file system or the filler all go to the same flag and error list,
 * which callers read after Transform.
 */
namespace WordDataSetTemplateEditor
{
	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using System.Reflection;
	using System.Xml;

	/// <summary>
	/// Fills a Word document through Word: Word saves it as WordML, CExWordMLFiller fills that,
	/// and Word saves the result over the document in its own format and stays open on it.
	/// </summary>
	public class CWordDOCFiller
	{
		private DataSet dsData;
		private string strFileName;
		private bool bOperationFailed;
		private ArrayList alErrors;

		public CWordDOCFiller(DataSet dsData, string strFileName)
		{
			this.dsData = dsData;
			this.strFileName = strFileName;
			this.alErrors = new ArrayList();
			if(!File.Exists(strFileName))
			{
				this.bOperationFailed = true;
				this.alErrors.Add("The document " + strFileName + " does not exist.");
			}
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

		public void Transform()
		{
			if(this.bOperationFailed)
			{
				return;
			}
			object o = Missing.Value;
			object fileName = this.strFileName;
			// GetTempFileName creates an empty file with a unique name, and moving it keeps that
			// name with an .xml ending for Word to save into.
			string tempName = Path.GetTempFileName();
			File.Move(tempName, tempName + ".xml");
			object xmlFileName = tempName + ".xml";
			try
			{
				Word.Application app = new Word.Application();
				Word.Document doc = app.Documents.Open(ref fileName, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o);
				object format = Word.WdSaveFormat.wdFormatXML;
				doc.SaveAs(ref xmlFileName, ref format, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o);
				doc.Close(ref o, ref o, ref o);

				XmlDocument xml = new XmlDocument();
				xml.Load((string)xmlFileName);
				CExWordMLFiller filler = new CExWordMLFiller(this.dsData, xml.OuterXml);
				filler.Transform();
				if(filler.OperationFailed)
				{
					this.bOperationFailed = true;
					// The filler's messages are copied here so that callers see them through this
					// object's ErrorList.
					this.alErrors.AddRange(filler.ErrorList);
					return;
				}
				filler.WordMLDocument.Save((string)xmlFileName);

				doc = app.Documents.Open(ref xmlFileName, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o);
				format = Word.WdSaveFormat.wdFormatDocument;
				doc.SaveAs(ref fileName, ref format, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o, ref o);
				File.Delete((string)xmlFileName);
				app.Visible = true;
			}
			catch(Exception e)
			{
				this.bOperationFailed = true;
				this.alErrors.Add(e.Message);
			}
		}
	}
}
