using System;
using System.Drawing.Imaging;
using System.CodeDom.Compiler;
using TalroVel.MiForms.InkML;

namespace TalroVel.MiForms
{
	/// <summary>
	/// RecoGuess
	/// 
	/// This class holds the recognized guesses found in the XML tequired resources.
	/// </summary>
	public class RecoGuess : FormObject
	{
		internal RecoGuess() {}

		internal RecoGuess(string strGuess, double dConfidence)
		{
			_strGuess = strGuess;
			_dConfidence = dConfidence;
		}	// end constructor

		public string Guess{
			get{ return _strGuess;}
		}
		private double _dConfidence;
		public double Confidence {
			get{ return _dConfidence;}
		}
		
		private string _strGuess = "";
		

		/// <summary>
		/// WriteXMLAttributes
		/// 
		/// 
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
				// The attribute names here are upper case, matching what AddAttribute expects.
				xXMLWriter.WriteAttributeString("GUESS", _strGuess);
				// Confidence is written with two decimals through Culture, so 0.876 is stored as
				// "0.88" and a reload gives back the rounded value.
				xXMLWriter.WriteAttributeString("CONFIDENCE", Culture.DoubleToString(_dConfidence, "0.00") );

			return true;
		}
		
		/// <summary>
		/// BuildXML
		/// 
		/// 
		/// </summary>
		/// <param name="xXMLWriter"></param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// When the object is excluded from the XML, nothing is written and success is still
			// returned.
			if( false == _IncludeInXML )
				return true;

			
			bool bSuccess = true;
			xXMLWriter.WriteStartElement("RECO_GUESS");
			bSuccess = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );
			xXMLWriter.WriteEndElement();	// RECO_GUESS
			return bSuccess;

		}

		/// <summary>
		/// AddAttribute
		/// 
		/// Parses the Recoguess attributes and stores them in this instance.
		/// </summary>
		/// <param name="strName">String name that is associated with the string value below</param>
		/// <param name="strValue">String value that is associated with the string name above</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			bool bRetVal = true;
			
			if (!base.AddAttribute(ref strName, strValue))
			{
				// Attributes for Recognition Guess

				//.............................................................. Guess
				if ( strName == "GUESS" )
				{
					_strGuess = strValue;
				}	//	end if( strName == "GUESS"
	
				//.............................................................. Confidence
				else if ( strName == "CONFIDENCE" )
				{
					// Parsing goes through Culture so that the decimal separator matches the one
					// DoubleToString writes.
					_dConfidence = Culture.ConvertToDouble(strValue);
				}	//	end if( strName == "CONFIDENCE"
				else
				{
					bRetVal = false;
				}	//	end else	

			}	//	end if( !base.AddAttribute( strName, strValue ) )

			return bRetVal;
		}	// end AddAttribute()		

	}	// end class RecoGuess
}
