using System.Runtime.CompilerServices;

// The client's jobs are tested behind the licence check, through its own classes.
[assembly: InternalsVisibleTo("TalroVel.Tests")]
