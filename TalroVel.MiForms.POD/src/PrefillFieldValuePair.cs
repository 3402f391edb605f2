/*
 * One field name and its value, as passed to the prefill calls; both start as empty strings.
 */
namespace TalroVel.MiForms.POD
{
    public class PrefillFieldValuePair
    {
        private string _Field = "";
        public string Field
        {
            get { return _Field; }
            set { _Field = value; }
        }

        private string _Value = "";
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }
}
