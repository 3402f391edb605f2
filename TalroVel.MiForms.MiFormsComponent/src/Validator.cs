using System;
using System.Collections;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Holds a form's current validation errors and data path export results, each kept once per
	/// ID. Both are written as children of the form (VALIDATION_ERROR, EXPORT_RESULT).
	/// </summary>
	[Serializable]
	public class Validator : MarshalByRefObject
	{
		private ArrayList m_xValidationErrors = new ArrayList();
		private ArrayList m_xExportResults = new ArrayList();

		internal Validator()
		{
		}

		public ArrayList ValidationErrors
		{
			get { return ArrayList.ReadOnly(m_xValidationErrors); }
		}

		public ArrayList ExportResults
		{
			get { return ArrayList.ReadOnly(m_xExportResults); }
		}

		/// <summary>
		/// Adds the error, replacing one with the same ID. Returns false when an identical error
		/// was already there, so a repeated result is not reported as a change.
		/// </summary>
		public bool AddError(ValidationError xError)
		{
			int nIndex = IndexOf(m_xValidationErrors, xError.ID);
			if (nIndex < 0)
			{
				m_xValidationErrors.Add(xError);
				return true;
			}

			ValidationError xOld = (ValidationError)m_xValidationErrors[nIndex];
			m_xValidationErrors[nIndex] = xError;
			return xOld.Critical != xError.Critical || xOld.DescriptionShort != xError.DescriptionShort
				|| xOld.Description != xError.Description;
		}

		/// <summary>
		/// Returns false when there was no error with this ID.
		/// </summary>
		public bool RemoveFromValidationErrors(string strID)
		{
			int nIndex = IndexOf(m_xValidationErrors, strID);
			if (nIndex < 0)
				return false;
			m_xValidationErrors.RemoveAt(nIndex);
			return true;
		}

		/// <summary>
		/// Adds the result, replacing an earlier one with the same ID.
		/// </summary>
		public void AddExportResult(ExportResult xResult)
		{
			int nIndex = IndexOf(m_xExportResults, xResult.ID);
			if (nIndex < 0)
				m_xExportResults.Add(xResult);
			else
				m_xExportResults[nIndex] = xResult;
		}

		public bool RemoveFromExportResults(string strID)
		{
			int nIndex = IndexOf(m_xExportResults, strID);
			if (nIndex < 0)
				return false;
			m_xExportResults.RemoveAt(nIndex);
			return true;
		}

		private static int IndexOf(ArrayList aList, string strID)
		{
			for (int i = 0; i < aList.Count; i++)
			{
				string strItemID = (aList[i] is ValidationError) ? ((ValidationError)aList[i]).ID : ((ExportResult)aList[i]).ID;
				if (strItemID == strID)
					return i;
			}
			return -1;
		}
	}
}
