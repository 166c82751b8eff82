using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Quarevia.Tests")]
