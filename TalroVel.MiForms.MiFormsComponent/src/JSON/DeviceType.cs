/*
 * Tablet and phone device kinds, with explicit values so reordering never changes their numbers.
 */
namespace TalroVel.MiForms.JSON
{
    public enum DeviceType
    {
        Tablet = 0,
        Phone = 1
    }
}
