using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("MiFormsAnotoPlugin")]
[assembly: AssemblyVersion("1.0.0.0")]
// The pen host creates the plug-in by its ProgID "MiFormsAnotoPlugin.DataCopy" (regasm /codebase).
[assembly: ComVisible(true)]
[assembly: Guid("3F2B8E61-4C7A-4B7E-9D61-2A5E0C6F1B11")]
