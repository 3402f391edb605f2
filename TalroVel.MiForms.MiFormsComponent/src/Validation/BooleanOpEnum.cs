/*
 * And and Or operators for joining conditions, numbered 0 and 1.
 */
namespace TalroVel.MiForms.Validation
{
    public enum BooleanOpEnum
    {
        And = 0,
        Or = 1
    }
}
