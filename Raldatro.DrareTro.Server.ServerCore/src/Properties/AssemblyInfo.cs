using System.Reflection;

// The server's version, the one it answers to jabber:iq:version (the admin client requires 3.0.0.0 or later).
[assembly: AssemblyFileVersion("4.0.0.0")]
