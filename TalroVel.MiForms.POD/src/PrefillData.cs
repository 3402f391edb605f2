/*
 * Holds the prefill values, page patterns and form identity for a document as a plain settable
 * container with no logic of its own. Both lists start empty rather than null, so callers can add
 * to them at once.
 */
using System.Collections.Generic;

namespace TalroVel.MiForms.POD
{
    public class PrefillData
    {
        private List<PrefillFieldValuePair> _FieldValues = new List<PrefillFieldValuePair>();
        public List<PrefillFieldValuePair> FieldValues
        {
            get {return _FieldValues;}
            set { _FieldValues = value; }
        }

        private List<PagePatternPair> _Patterns = new List<PagePatternPair>();
        public List<PagePatternPair> Patterns
        {
            get {return _Patterns;}
            set { _Patterns = value; }
        }

        private string _FormID = "";
        public string FormID
        {
            get { return _FormID; }
            set { _FormID = value;}
        }

        private int _FormRevision = 0;
        public int FormRevision
        {
            get { return _FormRevision; }
            set { _FormRevision = value; }
        }

        /// <summary>
        /// -1 is the starting value, kept until a previous session ID is set.
        /// </summary>
        private int _PreviousSessionID = -1;
        public int PreviousSessionID
        {
            get { return _PreviousSessionID; }
            set { _PreviousSessionID = value; }
        }

        /// <summary>
        /// Ink merging is allowed unless a caller turns it off.
        /// </summary>
        private bool _AllowPODInkMerging = true;
        public bool AllowPODInkMerging
        {
            get { return _AllowPODInkMerging; }
            set { _AllowPODInkMerging = value; }
        }
    }
}
