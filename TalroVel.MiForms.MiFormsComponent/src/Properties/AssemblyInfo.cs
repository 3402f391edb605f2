using System.Runtime.CompilerServices;

// The tests create the script host (EventDispatcher) directly: the component that creates it in the
// program cannot be created under Mono.
[assembly: InternalsVisibleTo("TalroVel.Tests")]
