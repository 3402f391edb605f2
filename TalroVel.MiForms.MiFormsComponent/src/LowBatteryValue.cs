/*
 * Three low-battery choices numbered from 1, so an unset default of 0 matches no member.
 */
namespace TalroVel.MiForms
{
    internal enum LowBatteryValue
    {
        Save = 1,
        Discard = 2,
        Nothing = 3
    } 
}
