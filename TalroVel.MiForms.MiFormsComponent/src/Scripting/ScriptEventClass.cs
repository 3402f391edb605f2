/*
 * Form, page and control event classes numbered 1 to 3, so 0 matches none.
 */
namespace TalroVel.MiForms.Scripting
{
    internal enum ScriptEventClass
    {
        Form = 1,
        Page = 2,
        Control = 3
    }
}
