using System.Collections.Generic;

namespace TalroVel.MiForms.POD
{
    /// <summary>
    /// One pattern of the POD pattern queue with the names of its docks, oldest first.
    /// </summary>
    public class PatternDocks
    {
        private string _Pattern = "";
        public string Pattern
        {
            get { return _Pattern; }
            set { _Pattern = value; }
        }

        private List<string> _Docks = new List<string>();
        public List<string> Docks
        {
            get { return _Docks; }
            set { _Docks = value; }
        }
    }
}
