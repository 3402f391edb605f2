/*
 * Enumerates two origin corners, bottom-left and top-left, with values starting at one.
 */
namespace TalroVel.MiForms.POD
{
    enum Origin
    {
        BOTTOM_LEFT = 1,
        TOP_LEFT = 2
    }
}
