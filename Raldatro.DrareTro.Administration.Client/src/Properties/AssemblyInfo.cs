using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AdminClient.Tests")]
