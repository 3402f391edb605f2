/*
 * Declares MyComputer, an empty Computer subclass marked as generated, hidden from editor
 * browsing, with a parameterless constructor the debugger does not step into.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.VisualBasic.Devices;

namespace TalroVel.MiForms.DataPaths.My
{
    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "12.0.0.0")]
    internal class MyComputer : Computer
    {
        [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
        public MyComputer()
        {
        }
    }
}
