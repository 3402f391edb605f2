/*
 * Carries the outcome of a date/time check as four settable flags: whether the value is valid,
 * whether the input is incomplete, and whether the field expects a date part and a time part.
 */
using System;

namespace TalroVel.MiForms
{
    /// <summary>
    /// The flags start false and have internal setters, so code in the same assembly fills them in.
    /// </summary>
    class DateTimeValidationEventArgs : System.EventArgs
    {
        private bool _bValidDateTime;
        private bool _bIncompleteInput;

        private bool _bFieldExpectsDate;
        private bool _bFieldExpectsTime;

        internal bool ValidDateTime
        {
            set { _bValidDateTime = value; }
            get { return _bValidDateTime; }
        }

        internal bool IncompleteInput
        {
            set { _bIncompleteInput = value; }
            get { return _bIncompleteInput; }
        }

        internal bool FieldExpectsDate
        {
            set { _bFieldExpectsDate = value; }
            get { return _bFieldExpectsDate; }
        }

        internal bool FieldExpectsTime
        {
            set { _bFieldExpectsTime = value; }
            get { return _bFieldExpectsTime; }
        }
    }
}
