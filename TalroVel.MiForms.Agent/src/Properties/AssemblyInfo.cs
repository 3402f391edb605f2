using System.Runtime.CompilerServices;

// The tests run the worker and the window's handlers directly.
[assembly: InternalsVisibleTo("TalroVel.Tests")]
