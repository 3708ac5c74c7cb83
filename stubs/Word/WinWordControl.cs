// Stand-in for WinWordControl, the user control that embeds Microsoft Word in a form, which
// can't run here. It starts the Word stand-in and shows the active document's paragraphs as text.
namespace WinWordControl
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Xml;

	public class WinWordControl : UserControl
	{
		private Word.Application application;

		/// <summary>Null until LoadDocument starts Word.</summary>
		public Word.Application Application
		{
			get { return this.application; }
		}

		/// <summary>Opens the file, or a new document when the path is empty, in place of the open one.</summary>
		public void LoadDocument(string t_filename)
		{
			if(this.application == null)
			{
				this.application = new Word.Application();
			}
			this.CloseDocuments();
			object missing = Missing.Value;
			object fileName = t_filename;
			Word.Document doc = t_filename == string.Empty
				? this.application.Documents.Add(ref missing, ref missing, ref missing, ref missing)
				: this.application.Documents.Open(ref fileName, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
			doc.WordML.NodeInserted += new XmlNodeChangedEventHandler(this.OnDocumentChanged);
			doc.WordML.NodeRemoved += new XmlNodeChangedEventHandler(this.OnDocumentChanged);
			this.Invalidate();
		}

		public void CloseControl()
		{
			if(this.application != null)
			{
				this.CloseDocuments();
				this.application = null;
				this.Invalidate();
			}
		}

		public void PreActivate()
		{
			this.Invalidate();
		}

		private void CloseDocuments()
		{
			object missing = Missing.Value;
			while(this.application.Documents.Count > 0)
			{
				this.application.ActiveDocument.Close(ref missing, ref missing, ref missing);
			}
		}

		private void OnDocumentChanged(object sender, XmlNodeChangedEventArgs e)
		{
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(this.application != null && this.application.ActiveDocument != null)
			{
				float y = 4;
				foreach(XmlNode p in this.application.ActiveDocument.WordML.GetElementsByTagName("p", Word.Document.W))
				{
					e.Graphics.DrawString(p.InnerText, this.Font, Brushes.Black, 4, y);
					y += this.Font.Height;
				}
			}
		}
	}
}
