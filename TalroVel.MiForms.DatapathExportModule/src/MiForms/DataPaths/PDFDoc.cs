using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using iTextSharp.text.pdf;
using iTextSharp.text;

namespace TalroVel.MiForms.DataPaths
{
	/// <summary>
	/// Exposes an object useful for constructing a PDF image of a form.
	/// </summary>
	public class PDFDoc
	{
		#region Constructor, Destructor and inner class definitions
		// data
		internal PdfContentByte ContentByte {get {return _xcb;}}
		internal Form Form {get {return _xform;}}
		private string _strBlankPDF="";
		private string ExtractBlankPDF(Form xform,string attachmentID)
		{
			FileStream fs=null;
			BinaryWriter bw=null;
			try{
				foreach (AttachmentData ad in xform.Attachments){
					if (ad.ID==attachmentID){
						// The temp file is filled with the attachment bytes; CleanupBlankPDF
						// deletes it once the document is closed or construction fails.
						_strBlankPDF=Path.GetTempFileName();
						fs=new FileStream(_strBlankPDF,FileMode.Create);
						bw=new BinaryWriter(fs);
						bw.Write(ad.BinaryData);
						bw.Close();fs.Close();fs=null;
						return _strBlankPDF;
					}
				}
			}
			catch(Exception e)
			{
				// Closing the stream first releases the file so CleanupBlankPDF can delete it.
				if (fs!=null) fs.Close();
				CleanupBlankPDF();
				throw new Exception(DataPathExportModule.rm.GetString("Could not create blank PDF:")+e.Message);
			}
			// An empty result means no attachment had the given ID; the constructors turn that
			// into the "Could not locate blank PDF." error.
			return "";
		}
		private void CleanupBlankPDF()
		{
			if (_strBlankPDF!=string.Empty && System.IO.File.Exists(_strBlankPDF))
			{
				try
				{
					System.IO.File.Delete(_strBlankPDF);
				}
				catch{}
			}
		}
		/// <summary>
		/// The output goes to the caller's stream; the blank PDF is copied to a temp file first
		/// because the reader is opened from a path.
		/// </summary>
		public PDFDoc(Form xform,string strAttachmentID,Stream outStream)
		{
			_xform=xform;

			try{ _strBlankPDF=ExtractBlankPDF(_xform,strAttachmentID);}
			catch(Exception e2){throw new Exception(e2.Message);}
			if (string.IsNullOrEmpty(_strBlankPDF))
			{
				throw new Exception(DataPathExportModule.rm.GetString("Could not locate blank PDF."));
			}

			// open the blank PDF
			try
			{
				_xreader = new PdfReader(_strBlankPDF);
				_bReaderIsOpen=true;
				_xdest = new Document();

				// Get the first page size of the source document and set the target the same
				_xreader.GetPageSize(1);
				// The output starts with the first blank page's size including rotation;
				// CreatePage resets the size for every page it adds.
				_xdest = new Document(_xreader.GetPageSizeWithRotation(1));
			}
			catch(Exception e1)
			{
				CleanupBlankPDF();
				throw new Exception(string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."),e1.Message));
			}

			// create the export PDF
			try
			{
				_xwriter = PdfWriter.GetInstance(_xdest,outStream);
				_xdest.AddTitle(_xform.Name);
				_xdest.AddSubject(_xform.GetSessionDescriptor());
				_xdest.AddCreationDate();

				// The document must be opened before DirectContent is read, because the content
				// byte is used to draw on its pages.
				_xdest.Open();
				_xwriter.Open();
				_bWriterIsOpen=true;

				_xcb = _xwriter.DirectContent;
			}
			catch (Exception e2)
			{
				Close();		// clean up
				throw new Exception(string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."),e2));
			}
		}
		/// <summary>
		/// Same steps as the stream constructor, except the output is a new file at strOutputfile,
		/// created or overwritten.
		/// </summary>
		public PDFDoc(Form xform,string strAttachmentID,string strOutputfile)
		{
			_xform=xform;

			try{ _strBlankPDF=ExtractBlankPDF(_xform,strAttachmentID);}
			catch(Exception e2){throw new Exception(e2.Message);}
			if (string.IsNullOrEmpty(_strBlankPDF))
			{
				throw new Exception(DataPathExportModule.rm.GetString("Could not locate blank PDF."));
			}

			// open the blank PDF
			try
			{
				_xreader = new PdfReader(_strBlankPDF);
				_bReaderIsOpen=true;
				_xdest = new Document();

				// Get the first page size of the source document and set the target the same
				_xreader.GetPageSize(1);
				_xdest = new Document(_xreader.GetPageSizeWithRotation(1));
			}
			catch(Exception e1)
			{
				CleanupBlankPDF();
				throw new Exception(string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."),e1.Message));
			}

			// create the export PDF
			try
			{
				_xwriter = PdfWriter.GetInstance(_xdest,new FileStream(strOutputfile,FileMode.Create));
				_xdest.AddTitle(_xform.Name);
				_xdest.AddSubject(_xform.GetSessionDescriptor());
				_xdest.AddCreationDate();

				_xdest.Open();
				_xwriter.Open();
				_bWriterIsOpen=true;

				_xcb = _xwriter.DirectContent;
			}
			catch (Exception e2)
			{
				Close();		// clean up
				throw new Exception(string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."),e2));
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Close both PDF files of the current document.
		/// </summary>
		public void Close()
		{
			try
			{
				// Each Close is guarded by its flag, so Close can be called from a constructor
				// that failed partway through.
				if (_bReaderIsOpen) _xreader.Close();
			}
			catch {throw;}
			
			try
			{
				if (_bWriterIsOpen) _xdest.Close();
			}
			catch{CleanupBlankPDF();throw;}
			// The temp blank PDF is deleted only after the reader has let go of it.
			CleanupBlankPDF();
		}

		#endregion

		#region Internal Methods
		/// <summary>
		/// Adds a new page holding the given page of the blank PDF.
		/// </summary>
		internal void CreatePage(int nSourcePage)
		{
			// nSourcePage comes in zero-based; for example 0 reads reader page 1.
			nSourcePage++;	// page number is base1 in the PDF reader
			_xdest.SetPageSize(_xreader.GetPageSizeWithRotation(nSourcePage));
			_xdest.NewPage();
			PdfImportedPage xpage = _xwriter.GetImportedPage(_xreader,nSourcePage);
			int nRotation = _xreader.GetPageRotation(nSourcePage);
			// A page rotated 90 or 270 degrees is drawn turned by a quarter turn and moved up by
			// the rotated height, so it lands inside the page; any other rotation is copied
			// unchanged at the origin.
			if(nRotation == 90 || nRotation == 270) _xcb.AddTemplate(xpage,0,-1f,1f,0,0,_xreader.GetPageSizeWithRotation(nSourcePage).Height);
			else _xcb.AddTemplate(xpage,1f,0,0,1f,0,0);
		}

		/// <summary>
		/// Renders a specified MiForms page to a specified blank PDF page using a specified rendersetting.
		/// </summary>
		public void AddPage(RenderSettings xrs,int nSourcePDFPage,int nFormPage)
		{
			// this uses a much more elegant method (from datapath perspective) than rendering to EMF then trying
			// to reconstitute it.

			// create a new renderer object
			var xpdf = new PDFExporter();

			xpdf.BuildVectorPDFPage(this,xrs,nSourcePDFPage,nFormPage);
		}
		#endregion
		#region Class Private Fields
		// object references
		private Document	 _xdest;			// the document being created
		private PdfReader	 _xreader;			// the blank PDF Reader object
		private PdfWriter	_xwriter;			
		private PdfContentByte _xcb;
		private Form _xform;
		private bool _bReaderIsOpen;
		private bool _bWriterIsOpen;
		#endregion
	}
}
