using System;
using System.Collections;


namespace TalroVel.MiForms.DataPaths
{
	public partial class DataPathExportModule
	{
		/// <summary>
		/// Runs one data path: raises BeforeDataPathRun (a cancel skips the path and returns null),
		/// impersonates the path's user when one is named, hands the path to the exporter of its type
		/// and records the result on the form's validator under the path's name before raising
		/// AfterDataPathRun. Types without an exporter here (Teleform, Extension, SendToServer,
		/// MiFormsExport, SQL) return null.
		/// </summary>
		private ExportResult ExportDataPath(LoadedForm xLoadedForm, DataPath xDataPath)
		{
			BeforeDataPathRunEventArgs xBeforeArgs = new BeforeDataPathRunEventArgs();
			xBeforeArgs._DataPath = xDataPath;
			if (BeforeDataPathRun != null)
				BeforeDataPathRun(this, xBeforeArgs);
			if (xBeforeArgs.Cancel)
				return null;

			Form xForm = xLoadedForm.Form;
			bool bImpersonating = false;
			ExportResult xResult = null;
			try
			{
				bImpersonating = !string.IsNullOrEmpty(xDataPath.ImpersonationUsername)
					&& startImpersonation(xDataPath.ImpersonationUsername, xDataPath.ImpersonationDomain, xDataPath.ImpersonationPassword);
				switch (xDataPath.Type)
				{
					case DataPathType.ODBC: xResult = new ODBCExporter().ExportODBC(xForm, (ODBCDataPath)xDataPath); break;
					case DataPathType.CSV: xResult = new CSVExporter().ExportCSV(xForm, (CSVDataPath)xDataPath); break;
					case DataPathType.XML: xResult = new XMLExporter().ExportXML(xForm, (XMLDataPath)xDataPath); break;
					case DataPathType.Image: xResult = new ImageExporter().ExportImages(xForm, (ImageDataPath)xDataPath); break;
					case DataPathType.InkML: xResult = new InkMLExporter().ExportInkML(xForm, (InkMLDataPath)xDataPath); break;
					case DataPathType.OutlookTask: xResult = new OutlookExporter().ExportTask(xForm, xDataPath); break;
					case DataPathType.OutlookMail: xResult = new OutlookExporter().ExportEmail(xForm, xDataPath); break;
					case DataPathType.OutlookContact: xResult = new OutlookExporter().ExportContact(xForm, xDataPath); break;
					case DataPathType.OutlookAppointment: xResult = new OutlookExporter().ExportAppointment(xForm, xDataPath); break;
					case DataPathType.MSJet: xResult = new MSJetExporter().ExportMSJet(xForm, (MSJetDataPath)xDataPath); break;
					case DataPathType.PDF: xResult = new PDFExporter().ExportPDF(xForm, (PDFDataPath)xDataPath); break;
					case DataPathType.XPath: xResult = new XPathExporter().ExportXPathXML(xForm, (XPathDataPath)xDataPath); break;
					case DataPathType.CDISC:
						CDISCODMExporter xCDISC = new CDISCODMExporter();
						xCDISC.Form = xForm;
						xCDISC.CDISCData_Path = (CDISC_ODMDataPath)xDataPath;
						xResult = xCDISC.Export();
						break;
					case DataPathType.WorkplaceForms:
						WorkplaceFormsExporter xWPF = new WorkplaceFormsExporter();
						xWPF.Form = xForm;
						xResult = xWPF.Export((WorkplaceFormsDataPath)xDataPath);
						break;
					default:
						return null;
				}
			}
			catch (Exception ex)
			{
				if (Logger != null)
					Logger.Error("Data path " + xDataPath.Name + " failed", ex);
				xResult = new ExportResult();
				xResult.Success = false;
				xResult.DataPathName = xDataPath.Name;
				xResult.ResultMessage = ex.Message;
				xResult.Timestamp = DateTime.Now;
			}
			finally
			{
				if (bImpersonating)
					stopImpersonation();
			}

			// The client matches results to its data paths by ID and reports DescriptionShort.
			xResult.ID = xDataPath.Name;
			if (string.IsNullOrEmpty(xResult.DescriptionShort))
				xResult.DescriptionShort = xResult.ResultMessage;
			if (xResult.Success)
				xDataPath.Complete = true;
			xForm.Validator.AddExportResult(xResult);

			if (AfterDataPathRun != null)
			{
				AfterDataPathRunEventArgs xAfterArgs = new AfterDataPathRunEventArgs();
				xAfterArgs._DataPath = xDataPath;
				xAfterArgs._ExportResult = xResult;
				AfterDataPathRun(this, xAfterArgs);
			}
			return xResult;
		}
	}
}
