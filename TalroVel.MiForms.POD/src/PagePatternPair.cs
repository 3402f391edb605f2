/*
 * Pairs a page number with a pattern string, as sent in arrays by UploadPADFile; Pattern defaults
 * to empty.
 */
namespace TalroVel.MiForms.POD
{
    public class PagePatternPair
    {
        private int _Page;
        public int Page
        {
            get { return _Page; }
            set { _Page = value; }
        }

        private string _Pattern = "";
        public string Pattern
        {
            get { return _Pattern; }
            set { _Pattern = value; }
        }
    }
}
