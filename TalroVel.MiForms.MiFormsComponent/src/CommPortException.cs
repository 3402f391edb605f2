/*
 * Wraps a communications error in an exception. The three-argument constructor stores an error
 * category and a details string alongside the message, and callers read them back through
 * CommErrorType and CommDetails. The other public constructors leave the category at Unspecified
 * and the details empty. GetObjectData writes both values and the protected constructor restores
 * them, so they survive serialization.
 */
using System;

namespace TalroVel.MiForms
{
/// <summary>
/// Exception stuff
/// </summary>
    [Serializable()]
    public class CommPortException : System.ApplicationException
    {
        /// <summary> Custom exception types for GPS/communications errors
        /// </summary>
	    public enum CommErrorTypeEnum
        {
		    Unspecified, 
		    PortNotFound, 
		    UnspecifiedPortOpenError, 
		    BadQueueSettings, 
		    BadCommSettings, 
		    BadTimeoutSettings
	    };

	    private CommErrorTypeEnum _nCommErrorType;
	    private string _strCommDetails = "";

	    public CommPortException():base()
	    {
	    }
	    protected CommPortException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
	    {
		    // The category is read back as an int and cast to the enum; these key strings must
		    // match the ones in GetObjectData exactly, or GetValue throws.
		    _nCommErrorType = (CommErrorTypeEnum)info.GetValue("_nCommErrorType", typeof(int));
		    _strCommDetails = (string)info.GetValue("_strCommDetails", typeof(string));
	    }

	    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
	    {
		    base.GetObjectData(info, context);
		    info.AddValue("_nCommErrorType", _nCommErrorType);
		    info.AddValue("_strCommDetails", _strCommDetails);
	    }
    	


	    public CommPortException(string desc):base(desc)
	    {
	    }
	    /// <summary>
	    /// Wraps a caught exception as the inner exception under a fixed message, leaving the
	    /// category Unspecified.
	    /// </summary>
	    public CommPortException(System.Exception e):base("Receive Thread Exception", e)
	    {
	    }

	    public CommErrorTypeEnum CommErrorType
	    {
		    get
		    {
			    return _nCommErrorType;
		    }
	    }

	    public string CommDetails
	    {
		    get
		    {
			    return _strCommDetails;
		    }
	    }

	    public CommPortException(string desc, CommErrorTypeEnum errorType, string commDetails):base(desc)
	    {
		    _nCommErrorType = errorType;
		    _strCommDetails = commDetails;
	    }

    }
}
