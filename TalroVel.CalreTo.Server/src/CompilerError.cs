/*
 * One compiler diagnostic as a data contract, with line, column, error number, text and a warning
 * flag.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	[DataContract, Serializable]
	public sealed class CompilerError
	{
		/// <summary>
		/// Initializers run only through normal construction, and DataContractSerializer skips
		/// constructors, so a payload without ErrorNumber or ErrorText leaves those fields null,
		/// not "".
		/// </summary>
		private int _Column = 0;
		private string _ErrorNumber = "";
		private int _Line = 0;
		private string _ErrorText = "";
		private bool _IsWarning = false;

		[DataMember]
		public int Column
		{
			get
			{
				return _Column;
			}
			set
			{
				_Column = value;
			}
		}

		[DataMember]
		public string ErrorNumber
		{
			get
			{
				return _ErrorNumber;
			}
			set
			{
				_ErrorNumber = value;
			}
		}

		[DataMember]
		public int Line
		{
			get
			{
				return _Line;
			}
			set
			{
				_Line = value;
			}
		}

		[DataMember]
		public string ErrorText
		{
			get
			{
				return _ErrorText;
			}
			set
			{
				_ErrorText = value;
			}
		}

		[DataMember]
		public bool IsWarning
		{
			get
			{
				return _IsWarning;
			}
			set
			{
				_IsWarning = value;
			}
		}
	}
}
