/*
 * Enumerates send page-or-book-to-phone-or-PC actions by fixed numeric codes, with Undefined as
 * zero.
 */
namespace TalroVel.MiForms.POD
{
    public enum PidgetType
    {
        Undefined = 0,
        Send_Page_To_Phone = 413,
        Send_Book_To_Phone = 414,
        Send_Page_To_PC = 1057,
        Send_Book_To_PC = 1058
    }
}
