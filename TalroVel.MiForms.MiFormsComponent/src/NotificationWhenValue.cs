/*
 * Notification trigger points, with Undefined as 0 so an unset default value maps to it.
 */
namespace TalroVel.MiForms
{
    internal enum NotificationWhenValue
    {
        Undefined = 0,
        DataEntry = 1,
        StartSession = 2,
        FinishSession = 3,
        RecoError = 4,
        BusinessRuleError = 5
    }
}
