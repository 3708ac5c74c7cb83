// Stand-in for Microsoft Word's object model (the Word 2003 interop), which can't run here.
// Each document is held as a WordML (Word 2003 XML) XmlDocument, and only the members that
// frmWordControl and CWordDOCFiller call are here, with the interop's signatures.
namespace Word
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml;

	public enum WdSaveFormat
	{
		wdFormatDocument = 0,
		wdFormatXML = 11
	}

	public class Application
	{
		private Documents documents;
		private bool visible;

		public Application()
		{
			this.documents = new Documents();
		}

		public Documents Documents
		{
			get { return this.documents; }
		}

		public Document ActiveDocument
		{
			// With no document open this gives null, unlike Word, which raises an error. It also
			// gives the document opened last rather than the one that has focus.
			get { return this.documents.Count > 0 ? this.documents.Last : null; }
		}

		public Selection Selection
		{
			// This is always the last paragraph of the active document, not what the user has
			// selected.
			get { return new Selection(new Range(this.ActiveDocument.LastParagraph())); }
		}

		public bool Visible
		{
			get { return this.visible; }
			// Visible is only recorded, and no window is shown.
			set { this.visible = value; }
		}
	}

	public class Documents : IEnumerable
	{
		private ArrayList list = new ArrayList();
		private int created;

		public int Count
		{
			get { return this.list.Count; }
		}

		internal Document Last
		{
			get { return (Document)this.list[this.list.Count - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		/// <summary>Reads a WordML file whatever its extension.</summary>
		public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
			ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
			ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
			ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
			ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
		{
			string path = Path.GetFullPath((string)FileName);
			XmlDocument xml = new XmlDocument();
			xml.Load(path);
			// Only WordML files open here, while Word also opens its binary and other formats.
			if(xml.DocumentElement.LocalName != "wordDocument" || xml.DocumentElement.NamespaceURI != Document.W)
			{
				throw new Exception(path + " is not a WordML document.");
			}
			return this.Append(new Document(this, xml, Path.GetFileName(path), path));
		}

		public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml("<w:wordDocument xmlns:w=\"" + Document.W + "\" xmlns:aml=\"" + Document.AML + "\"><w:body><w:p/></w:body></w:wordDocument>");
			this.created++;
			return this.Append(new Document(this, xml, "Document" + this.created, null));
		}

		private Document Append(Document doc)
		{
			this.list.Add(doc);
			return doc;
		}

		internal void Remove(Document doc)
		{
			this.list.Remove(doc);
		}
	}

	public class Document
	{
		internal const string W = "http://schemas.microsoft.com/office/word/2003/wordml";
		internal const string AML = "http://schemas.microsoft.com/aml/2001/core";

		internal readonly XmlDocument WordML;
		private Documents owner;
		private string name;
		private string fullName;
		private int saveFormat = (int)WdSaveFormat.wdFormatXML;

		internal Document(Documents owner, XmlDocument xml, string name, string fullName)
		{
			this.owner = owner;
			this.WordML = xml;
			this.name = name;
			this.fullName = fullName;
		}

		public string FullName
		{
			get { return this.fullName != null ? this.fullName : this.name; }
		}

		public int SaveFormat
		{
			get { return this.saveFormat; }
		}

		public Bookmarks Bookmarks
		{
			get { return new Bookmarks(this); }
		}

		public MailMerge MailMerge
		{
			get { return new MailMerge(this); }
		}

		public Variables Variables
		{
			get { return new Variables(this); }
		}

		internal XmlElement LastParagraph()
		{
			XmlNodeList paragraphs = this.WordML.GetElementsByTagName("p", W);
			if(paragraphs.Count > 0)
			{
				return (XmlElement)paragraphs[paragraphs.Count - 1];
			}
			return (XmlElement)this.Body().AppendChild(this.Element("p"));
		}

		internal XmlElement Body()
		{
			return (XmlElement)this.WordML.GetElementsByTagName("body", W)[0];
		}

		internal XmlElement Element(string localName)
		{
			return this.WordML.CreateElement("w", localName, W);
		}

		internal XmlAttribute Attribute(string prefix, string localName, string ns, string value)
		{
			XmlAttribute a = this.WordML.CreateAttribute(prefix, localName, ns);
			a.Value = value;
			return a;
		}

		/// <summary>WordML is the stand-in's only format; the format asked for is only recorded.</summary>
		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments,
			ref object Password, ref object AddToRecentFiles, ref object WritePassword,
			ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
			ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
			ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding,
			ref object AddBiDiMarks)
		{
			this.saveFormat = FileFormat is WdSaveFormat ? (int)(WdSaveFormat)FileFormat : (int)WdSaveFormat.wdFormatDocument;
			this.fullName = Path.GetFullPath((string)FileName);
			this.name = Path.GetFileName(this.fullName);
			this.WordML.Save(this.fullName);
		}

		/// <summary>A document never saved goes to the user's documents folder under its own name.</summary>
		public void Save()
		{
			if(this.fullName == null)
			{
				this.fullName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this.name + ".xml");
				Directory.CreateDirectory(Path.GetDirectoryName(this.fullName));
			}
			this.WordML.Save(this.fullName);
		}

		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			// SaveChanges is ignored and changes are dropped without asking, unlike Word, which by
			// default prompts to save them.
			this.owner.Remove(this);
		}
	}

	public class Range
	{
		internal readonly XmlElement Paragraph;

		internal Range(XmlElement paragraph)
		{
			this.Paragraph = paragraph;
		}
	}

	public class Selection
	{
		private Range range;

		internal Selection(Range range)
		{
			this.range = range;
		}

		public Range Range
		{
			get { return this.range; }
		}
	}

	public class MailMerge
	{
		private Document doc;

		internal MailMerge(Document doc)
		{
			this.doc = doc;
		}

		public MailMergeFields Fields
		{
			get { return new MailMergeFields(this.doc); }
		}
	}

	public class MailMergeFields
	{
		private Document doc;

		internal MailMergeFields(Document doc)
		{
			this.doc = doc;
		}

		/// <summary>Writes a MERGEFIELD at the range, showing «Name».</summary>
		public MailMergeField Add(Range Range, string Name)
		{
			XmlElement field = this.doc.Element("fldSimple");
			field.Attributes.Append(this.doc.Attribute("w", "instr", Document.W, " MERGEFIELD " + Name + " "));
			XmlElement run = (XmlElement)field.AppendChild(this.doc.Element("r"));
			run.AppendChild(this.doc.Element("t")).InnerText = "\u00AB" + Name + "\u00BB";
			// The field is appended at the end of the paragraph, unlike Word, which puts the field
			// in place of the range.
			Range.Paragraph.AppendChild(field);
			return new MailMergeField();
		}
	}

	public class MailMergeField
	{
	}

	public class Bookmarks : IEnumerable
	{
		private Document doc;

		internal Bookmarks(Document doc)
		{
			this.doc = doc;
		}

		private ArrayList Starts()
		{
			ArrayList starts = new ArrayList();
			foreach(XmlElement a in this.doc.WordML.GetElementsByTagName("annotation", Document.AML))
			{
				if(a.GetAttribute("type", Document.W) == "Word.Bookmark.Start")
				{
					starts.Add(new Bookmark(this.doc, a));
				}
			}
			// Word lists bookmarks by name.
			starts.Sort(new BookmarkNameComparer());
			return starts;
		}

		public IEnumerator GetEnumerator()
		{
			return this.Starts().GetEnumerator();
		}

		public Bookmark Item(ref object Index)
		{
			Bookmark b = this.Find((string)Index);
			if(b == null)
			{
				throw new Exception("The requested member of the collection does not exist.");
			}
			return b;
		}

		public bool Exists(string Name)
		{
			return this.Find(Name) != null;
		}

		private Bookmark Find(string name)
		{
			foreach(Bookmark b in this.Starts())
			{
				if(b.Name == name)
				{
					return b;
				}
			}
			return null;
		}

		/// <summary>Puts the bookmark's start and end around the range's paragraph.</summary>
		public Bookmark Add(string Name, ref object Range)
		{
			// The whole paragraph is bookmarked, unlike Word, which bookmarks exactly the range
			// given.
			XmlElement p = ((Range)Range).Paragraph;
			int id = 0;
			foreach(XmlElement a in this.doc.WordML.GetElementsByTagName("annotation", Document.AML))
			{
				id = Math.Max(id, int.Parse(a.GetAttribute("id", Document.AML)) + 1);
			}
			XmlElement start = this.Annotation(id, "Word.Bookmark.Start");
			start.Attributes.Append(this.doc.Attribute("w", "name", Document.W, Name));
			XmlNode pPr = p.FirstChild != null && p.FirstChild.LocalName == "pPr" ? p.FirstChild : null;
			p.InsertAfter(start, pPr);
			p.AppendChild(this.Annotation(id, "Word.Bookmark.End"));
			return new Bookmark(this.doc, start);
		}

		private XmlElement Annotation(int id, string type)
		{
			XmlElement a = this.doc.WordML.CreateElement("aml", "annotation", Document.AML);
			a.Attributes.Append(this.doc.Attribute("aml", "id", Document.AML, id.ToString()));
			a.Attributes.Append(this.doc.Attribute("w", "type", Document.W, type));
			return a;
		}
	}

	internal class BookmarkNameComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return string.CompareOrdinal(((Bookmark)x).Name, ((Bookmark)y).Name);
		}
	}

	public class Bookmark
	{
		private Document doc;
		private XmlElement start;

		internal Bookmark(Document doc, XmlElement start)
		{
			this.doc = doc;
			this.start = start;
		}

		public string Name
		{
			get { return this.start.GetAttribute("name", Document.W); }
		}

		public void Delete()
		{
			string id = this.start.GetAttribute("id", Document.AML);
			ArrayList pair = new ArrayList();
			foreach(XmlElement a in this.doc.WordML.GetElementsByTagName("annotation", Document.AML))
			{
				if(a.GetAttribute("id", Document.AML) == id)
				{
					pair.Add(a);
				}
			}
			foreach(XmlElement a in pair)
			{
				a.ParentNode.RemoveChild(a);
			}
		}
	}

	/// <summary>The document's variables, kept in the WordML as w:docPr/w:docVars.</summary>
	public class Variables : IEnumerable
	{
		private Document doc;

		internal Variables(Document doc)
		{
			this.doc = doc;
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList vars = new ArrayList();
			foreach(XmlElement v in this.doc.WordML.GetElementsByTagName("docVar", Document.W))
			{
				vars.Add(new Variable(v));
			}
			return vars.GetEnumerator();
		}

		public Variable Add(string Name, ref object Value)
		{
			XmlNodeList lists = this.doc.WordML.GetElementsByTagName("docVars", Document.W);
			XmlElement docVars = lists.Count > 0 ? (XmlElement)lists[0] : null;
			if(docVars == null)
			{
				XmlNodeList props = this.doc.WordML.GetElementsByTagName("docPr", Document.W);
				XmlNode docPr = props.Count > 0 ? props[0] : this.doc.WordML.DocumentElement.InsertBefore(this.doc.Element("docPr"), this.doc.Body());
				docVars = (XmlElement)docPr.AppendChild(this.doc.Element("docVars"));
			}
			XmlElement v = (XmlElement)docVars.AppendChild(this.doc.Element("docVar"));
			v.Attributes.Append(this.doc.Attribute("w", "name", Document.W, Name));
			v.Attributes.Append(this.doc.Attribute("w", "val", Document.W, Convert.ToString(Value)));
			return new Variable(v);
		}
	}

	public class Variable
	{
		private XmlElement element;

		internal Variable(XmlElement element)
		{
			this.element = element;
		}

		public string Name
		{
			get { return this.element.GetAttribute("name", Document.W); }
		}

		public string Value
		{
			get { return this.element.GetAttribute("val", Document.W); }
		}

		public void Delete()
		{
			this.element.ParentNode.RemoveChild(this.element);
		}
	}
}
