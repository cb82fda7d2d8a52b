using System.Runtime.CompilerServices;

// The web client is internal; its tests call it directly.
[assembly: InternalsVisibleTo("Quicker.Tests")]
