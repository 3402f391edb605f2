/*
 * Two device orientations, whose explicit values 0 and 1 stay fixed if the members are reordered.
 */
namespace TalroVel.MiForms.JSON
{
    public enum DeviceOrientation
    {
        Portrait = 0,
        Landscape = 1,
    }
}
