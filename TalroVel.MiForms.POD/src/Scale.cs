/*
 * Enumerates four measurement scales valued one to four, with no zero member.
 */
namespace TalroVel.MiForms.POD
{
    enum Scale
    {
        SCALE_AD = 1,
        SCALE_MM = 2,
        SCALE_INCH = 3,
        SCALE_PT = 4
    }

}
