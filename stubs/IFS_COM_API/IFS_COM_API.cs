// Stand-in for IFS_COM_API, the XFDL forms engine's COM interop that 017's WorkplaceFormsExporter fills forms with. The engine is not rebuilt: initializing it fails as on a machine without it, so the exporter reports a failed result.
using System;
using System.Runtime.InteropServices;

namespace IFS_COM_API
{
	public interface DTK
	{
		void IFSInitialize(string theApplicationName, string theVersion, string theAPIVersion);
	}

	public interface IFormNodeP
	{
		IFormNodeP DereferenceEx(string theScheme, string theReference, int theReferenceCode, int theOperation, IFormNodeP theCharStart);
		void EncloseFile(string theFile, string theMimeType, string theDataGroup, string theEnclosureName);
		void SetLiteralByRef(string theReference, int theOperation, string theLiteral);
		void WriteForm(string theFilename, IFormNodeP theTriggerItem, int theFlags);
		void Destroy();
	}

	public interface XFDL
	{
		IFormNodeP ReadForm(string theFilename, int theFlags);
	}

	public class DTKClass : DTK
	{
		/// <summary>The forms engine is not installed here: fails as COM does for an unregistered class.</summary>
		public void IFSInitialize(string theApplicationName, string theVersion, string theAPIVersion)
		{
			throw new COMException("The XFDL forms engine is not installed (class not registered).", unchecked((int)0x80040154));
		}
	}

	public class XFDLClass : XFDL
	{
		public IFormNodeP ReadForm(string theFilename, int theFlags)
		{
			throw new COMException("The XFDL forms engine is not installed (class not registered).", unchecked((int)0x80040154));
		}
	}
}
