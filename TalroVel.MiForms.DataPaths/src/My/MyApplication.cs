/*
 * Empty ApplicationBase subclass, hidden from editor browsing and marked as generated from the
 * MyTemplate template.
 */
namespace TalroVel.MiForms.DataPaths.My
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using Microsoft.VisualBasic.ApplicationServices;

    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "12.0.0.0")]
    internal class MyApplication : ApplicationBase
    {
    }
}
