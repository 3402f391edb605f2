/*
 * Value kinds that a comparison can treat its operands as, numbered 0 to 6.
 */
namespace TalroVel.MiForms.Validation
{
    public enum ComparisonContextEnum
    {
        String = 0,
        Numeric = 1,
        Date = 2,
        Ink = 3,
        Image = 4,
        Recording = 5,
        FileAttachment = 6
    }
}
